// Stands in for the host's notification bubble of a tray item.
namespace Autodesk.AutoCAD.Windows
{
    public partial class TrayItemBubbleWindow
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }
}
