// Stands in for the host's entity name of its C interface: two numbers.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct AdsName
    {
        public long name1;
        public long name2;
    }
}
