// Stands in for the platform's object definition: the type it belongs to and the attributes all types share.
using Cpl_Net;

namespace PLATIUM.Model.Data.Objects
{
    public abstract partial class DefinitionObject
    {
        protected DefinitionObject(string objType)
        {
            ObjType = objType;
        }

        /// <summary>The object type key (for example "DICHT"); it selects the attributes the definition is kept in.</summary>
        public string ObjType { get; }

        public string Material { get; set; }

        public string ItemNumber { get; set; }

        /// <summary>Takes the definition's values from the type's attributes.</summary>
        protected internal virtual void ReadFrom(DataItem gen)
        {
            string material = Material;
            gen.get("MAT", ref material);
            Material = material;
            string itemNumber = ItemNumber;
            gen.get("ORDER", ref itemNumber);
            ItemNumber = itemNumber;
        }

        /// <summary>Puts the definition's values into the type's attributes.</summary>
        protected internal virtual void WriteTo(DataItem gen)
        {
            gen.set("TYPE", ObjType);
            gen.set("MAT", Material);
            gen.set("ORDER", ItemNumber);
        }
    }
}
