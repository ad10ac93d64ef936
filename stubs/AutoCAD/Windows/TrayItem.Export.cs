// Stands in for the host's status-bar tray item: it keeps the bubble windows it was asked to show.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    public partial class TrayItem
    {
        public List<TrayItemBubbleWindow> Bubbles { get; } = new List<TrayItemBubbleWindow>();

        public void ShowBubbleWindow(TrayItemBubbleWindow bubble)
        {
            Bubbles.Add(bubble);
        }
    }
}
