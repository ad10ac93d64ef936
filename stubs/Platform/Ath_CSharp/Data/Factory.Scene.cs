// Stands in for the platform's object definitions read from the configuration (key: the object type).
using Cpl_Net;

namespace Ath_CSharp.Data
{
    public static partial class Factory
    {
        /// <summary>The definition of the object type from its configuration entries; a leader for "LDR", else null.</summary>
        public static object ReadDefinition(string objType)
        {
            if (objType != "LDR")
            {
                return null;
            }
            var definition = new AthLeaderDefinition();
            string layer = definition.Layer, text = definition.Text;
            double arrow = definition.ArrowSize;
            Cpl_Net.Main.cfgGet(new object[] { objType, "LAYER" }, ref layer);
            Cpl_Net.Main.cfgGet(new object[] { objType, "ARROW" }, ref arrow);
            Cpl_Net.Main.cfgGet(new object[] { objType, "TEXT" }, ref text);
            definition.Layer = layer;
            definition.ArrowSize = arrow;
            definition.Text = text;
            return definition;
        }
    }
}
