// Stands in for the platform's leader definition ("LDR"): layer, arrow size and text, kept in the type's attributes.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthLeaderDefinition : DefinitionObject
    {
        public AthLeaderDefinition()
            : base("LDR")
        {
        }

        public string Layer { get; set; } = "0";

        public double ArrowSize { get; set; } = 2.5;

        public string Text { get; set; } = string.Empty;

        protected internal override void ReadFrom(DataItem gen)
        {
            base.ReadFrom(gen);
            string layer = Layer, text = Text;
            double arrow = ArrowSize;
            gen.get("LAYER", ref layer);
            gen.get("ARROW", ref arrow);
            gen.get("TEXT", ref text);
            Layer = layer;
            ArrowSize = arrow;
            Text = text;
        }

        protected internal override void WriteTo(DataItem gen)
        {
            base.WriteTo(gen);
            gen.set("LAYER", Layer);
            gen.set("ARROW", ArrowSize);
            gen.set("TEXT", Text);
        }
    }
}
