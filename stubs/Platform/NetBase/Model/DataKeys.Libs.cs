// Stands in for the platform's common data keys of a record's header.
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataKeys
    {
        public static readonly DataKey Empty = new DataKey("");
        public static readonly DataKey EmptyLabel = new DataKey("", "LABEL");
        public static readonly DataKey Label = new DataKey("LABEL");
        public static readonly DataKey Type = new DataKey("TYPE");
        public static readonly DataKey Order = new DataKey("ORDER");
    }
}
