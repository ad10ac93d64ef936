// Stands in for the host's layer: name, colour and the locked, frozen and off states.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class LayerTableRecord : SymbolTableRecord
    {
        public bool IsLocked { get; set; }

        public bool IsFrozen { get; set; }

        public bool IsOff { get; set; }

        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
    }
}
