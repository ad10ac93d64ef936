// Stands in for the host's drawing entity (the members the export needs).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Entity : DBObject
    {
    }
}
