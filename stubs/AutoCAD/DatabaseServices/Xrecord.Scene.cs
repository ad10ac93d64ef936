// Stands in for the host's data record: a list of typed values stored in a dictionary.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Xrecord : DBObject
    {
        public ResultBuffer Data { get; set; }
    }
}
