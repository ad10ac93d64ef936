// Stands in for the host's status bar: its tray items; Update counts the redraws asked for.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Windows
{
    public partial class StatusBar
    {
        public List<TrayItem> TrayItems { get; } = new List<TrayItem>();

        public int Updates { get; private set; }

        public void Update()
        {
            Updates++;
        }
    }
}
