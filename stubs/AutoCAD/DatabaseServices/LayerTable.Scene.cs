// Stands in for the host's layer table.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class LayerTable : SymbolTable
    {
    }
}
