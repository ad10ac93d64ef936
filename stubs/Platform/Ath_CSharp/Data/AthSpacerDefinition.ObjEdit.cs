// Stands in for the platform's spacer definition ("KLOTZ"), kept in the type's attributes.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthSpacerDefinition : DefinitionObject
    {
        public AthSpacerDefinition()
            : base("KLOTZ")
        {
        }

        public bool DetermineOnScreen { get; set; }
        public FormType FormType { get; set; } = FormType.Surface;
        public LayerHatchType HatchType { get; set; }
        public LayerHatchType LayerType { get; set; }
        public GeometryView View { get; set; } = GeometryView.Perspective;

        protected internal override void ReadFrom(DataItem gen)
        {
            base.ReadFrom(gen);
            DetermineOnScreen = Attributes.Read(gen, "SCREEN", DetermineOnScreen);
            FormType = Attributes.Read(gen, "FORM", FormType);
            HatchType = Attributes.Read(gen, "IS_HATCH", HatchType);
            LayerType = Attributes.Read(gen, "IS_LAY", LayerType);
            View = Attributes.Read(gen, "VIEW", View);
        }

        protected internal override void WriteTo(DataItem gen)
        {
            base.WriteTo(gen);
            gen.set("SCREEN", DetermineOnScreen ? 1 : 0);
            gen.set("FORM", (int)FormType);
            gen.set("IS_HATCH", (int)HatchType);
            gen.set("IS_LAY", (int)LayerType);
            gen.set("VIEW", (int)View);
        }
    }
}
