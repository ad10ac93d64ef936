// Stands in for the platform's insulation definition ("DM"), kept in the type's attributes.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthInsulationDefinition : DefinitionObject
    {
        public AthInsulationDefinition()
            : base("DM")
        {
        }

        public ConstructionType ConstructionType { get; set; }
        public bool IsIsle { get; set; }
        public FormType FormType { get; set; } = FormType.Fill;
        public LayerHatchType HatchType { get; set; }
        public double WidthFactor { get; set; } = 1.0;
        public bool DividingLines { get; set; }
        public LayerHatchType LayerType { get; set; }

        protected internal override void ReadFrom(DataItem gen)
        {
            base.ReadFrom(gen);
            ConstructionType = Attributes.Read(gen, "CONS_TYPE", ConstructionType);
            IsIsle = Attributes.Read(gen, "ISLE", IsIsle);
            FormType = Attributes.Read(gen, "FORM", FormType);
            HatchType = Attributes.Read(gen, "IS_HATCH", HatchType);
            WidthFactor = Attributes.Read(gen, "WFAC", WidthFactor);
            DividingLines = Attributes.Read(gen, "DIVLINES", DividingLines);
            LayerType = Attributes.Read(gen, "IS_LAY", LayerType);
        }

        protected internal override void WriteTo(DataItem gen)
        {
            base.WriteTo(gen);
            gen.set("CONS_TYPE", (int)ConstructionType);
            gen.set("ISLE", IsIsle ? 1 : 0);
            gen.set("FORM", (int)FormType);
            gen.set("IS_HATCH", (int)HatchType);
            gen.set("WFAC", WidthFactor);
            gen.set("DIVLINES", DividingLines ? 1 : 0);
            gen.set("IS_LAY", (int)LayerType);
        }
    }
}
