// Stands in for the host's dictionary entry: key and object id.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public ObjectId Value { get; }

    }
}
