// Stands in for the platform's object definition: the attributes all types share, kept in the definition's data.
namespace PLATIUM.Model.Data.Objects
{
    public partial class DefinitionObject
    {
        public string Material
        {
            get { return Value<string>("MAT"); }
            set { Data.set("MAT", value); }
        }

        public string ItemNumber
        {
            get { return Value<string>("ORDER"); }
            set { Data.set("ORDER", value); }
        }

        /// <summary>The attribute's value in the data, or the default when it is missing or of another kind.</summary>
        protected T Value<T>(string key, T defaultValue = default(T))
        {
            T value = defaultValue;
            return Data != null && Data.get(key, ref value) ? value : defaultValue;
        }
    }
}
