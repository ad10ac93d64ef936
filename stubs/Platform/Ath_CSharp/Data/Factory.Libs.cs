// Stands in for the platform's writer of definition objects into data trees.
using Cpl_Net;
using PLATIUM.Model.Data.Objects;

namespace Ath_CSharp.Data
{
    public static partial class Factory
    {
        /// <summary>The object's data with its type under TYPE, written to the type's attributes.</summary>
        public static DataItem WriteDefinition(DefinitionObject obj)
        {
            DataItem data = obj?.Data?.Clone() ?? new DataItem();
            if (obj?.Type != null)
            {
                data.set("TYPE", obj.Type);
                new AttributeMgr(obj.Type).gen_to_cfg(data);
            }
            return data;
        }
    }
}
