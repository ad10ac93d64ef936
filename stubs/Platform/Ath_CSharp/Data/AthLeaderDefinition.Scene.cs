// Stands in for the platform's leader definition ("LDR"): layer, arrow size and text, attributes in the definition's data.
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public partial class AthLeaderDefinition : DefinitionObject
    {
        public AthLeaderDefinition()
        {
            Type = "LDR";
        }

        public string Layer
        {
            get { return Value("LAYER", "0"); }
            set { Data.set("LAYER", value); }
        }

        public double ArrowSize
        {
            get { return Value("ARROW", 2.5); }
            set { Data.set("ARROW", value); }
        }

        public string Text
        {
            get { return Value("TEXT", string.Empty); }
            set { Data.set("TEXT", value); }
        }
    }
}
