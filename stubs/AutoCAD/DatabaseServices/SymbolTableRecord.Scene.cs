// Stands in for the host's named table entry (block, layer, ...).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = string.Empty;
    }
}
