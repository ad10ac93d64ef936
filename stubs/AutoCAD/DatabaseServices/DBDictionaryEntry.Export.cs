// Stands in for the host's dictionary entry: its key and object id under their field names.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct DBDictionaryEntry
    {
        public string m_key => Key;

        public ObjectId m_value => Value;
    }
}
