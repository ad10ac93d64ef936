// Stands in for the platform's seal definition ("SILIKON"), kept in the type's attributes.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthSealDefinition : DefinitionObject
    {
        public AthSealDefinition()
            : base("SILIKON")
        {
        }

        public bool DetermineOnScreen { get; set; }
        public bool Cons { get; set; }
        public string VariantType { get; set; } = "1";
        public bool Hatch { get; set; }
        public bool Hatch2 { get; set; }
        public LayerHatchType HatchType { get; set; }
        public LayerHatchType HatchType2 { get; set; }
        public LayerHatchType LayerType { get; set; }

        protected internal override void ReadFrom(DataItem gen)
        {
            base.ReadFrom(gen);
            DetermineOnScreen = Attributes.Read(gen, "SCREEN", DetermineOnScreen);
            Cons = Attributes.Read(gen, "CONS", Cons);
            VariantType = Attributes.Read(gen, "VAR", VariantType);
            Hatch = Attributes.Read(gen, "HATCH", Hatch);
            Hatch2 = Attributes.Read(gen, "HATCH2", Hatch2);
            HatchType = Attributes.Read(gen, "IS_HATCH", HatchType);
            HatchType2 = Attributes.Read(gen, "IS_HATCH2", HatchType2);
            LayerType = Attributes.Read(gen, "IS_LAY", LayerType);
        }

        protected internal override void WriteTo(DataItem gen)
        {
            base.WriteTo(gen);
            gen.set("SCREEN", DetermineOnScreen ? 1 : 0);
            gen.set("CONS", Cons ? 1 : 0);
            gen.set("VAR", VariantType);
            gen.set("HATCH", Hatch ? 1 : 0);
            gen.set("HATCH2", Hatch2 ? 1 : 0);
            gen.set("IS_HATCH", (int)HatchType);
            gen.set("IS_HATCH2", (int)HatchType2);
            gen.set("IS_LAY", (int)LayerType);
        }
    }
}
