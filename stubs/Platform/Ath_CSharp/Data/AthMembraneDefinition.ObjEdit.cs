// Stands in for the platform's membrane definition ("FOLIE"), kept in the type's attributes.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthMembraneDefinition : DefinitionObject
    {
        public AthMembraneDefinition()
            : base("FOLIE")
        {
        }

        public MembraneType MembraneType { get; set; }
        public FormType FormType { get; set; } = FormType.Fill;
        public LayerHatchType HatchType { get; set; }
        public LayerHatchType LayerType { get; set; }

        /// <summary>A layer (rather than a foil) has no fillet radius.</summary>
        public bool IsLayer => MembraneType == MembraneType.Layer;

        protected internal override void ReadFrom(DataItem gen)
        {
            base.ReadFrom(gen);
            MembraneType = Attributes.Read(gen, "FO_TYPE", MembraneType);
            FormType = Attributes.Read(gen, "FORM", FormType);
            HatchType = Attributes.Read(gen, "IS_HATCH", HatchType);
            LayerType = Attributes.Read(gen, "IS_LAY", LayerType);
        }

        protected internal override void WriteTo(DataItem gen)
        {
            base.WriteTo(gen);
            gen.set("FO_TYPE", (int)MembraneType);
            gen.set("FORM", (int)FormType);
            gen.set("IS_HATCH", (int)HatchType);
            gen.set("IS_LAY", (int)LayerType);
        }
    }
}
