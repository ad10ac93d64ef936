using Autodesk.AutoCAD.ApplicationServices;
using CPL;
using Ath_CSharp.VMs;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Shows the project browser palette and keeps it up to date for the active document.
    /// </summary>
    internal class ProjectBrowserCmd : IPaletteCommand
    {
        private readonly ATH.GUI.PaletteSet _PaletteSet;

        public ProjectBrowserCmd(ATH.GUI.PaletteSet paletteSet)
        {
            _PaletteSet = paletteSet;
        }

        /// <summary>
        /// Creates the palette on first use, shows it and fills it for the active document.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            if (!_PaletteSet.Has(ATH.GUI.PaletteSet.Type.PBROWSER))
            {
                _PaletteSet.CreatePalette(ATH.GUI.PaletteSet.Type.PBROWSER);
            }
            _PaletteSet.Show(ATH.GUI.PaletteSet.Type.PBROWSER, true);
            Update(Application.DocumentManager.MdiActiveDocument);
            return 1;
        }

        public bool Active()
        {
            return _PaletteSet.IsVisible(ATH.GUI.PaletteSet.Type.PBROWSER);
        }

        public void RefreshData(Document activeDoc)
        {
            ViewModel?.RefreshData();
        }

        public void Update(Document activeDoc)
        {
            ViewModel?.Update(activeDoc?.Name);
        }

        private AthProjectTreeVM ViewModel
        {
            get { return _PaletteSet.GetWpfControl(ATH.GUI.PaletteSet.Type.PBROWSER)?.DataContext as AthProjectTreeVM; }
        }
    }
}
