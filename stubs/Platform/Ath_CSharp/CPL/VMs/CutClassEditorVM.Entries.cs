// Stands in for the platform's cut class editor: the library edited, one class chosen.
using System.IO;
using NetBase.Model.General;

namespace Ath_CSharp.CPL.VMs
{
    /// <summary>
    /// Edits a cut class library: classes added (a context class added by name becomes a stored one),
    /// removed, one chosen. Accept ends the dialog with 1, Cancel with 0.
    /// </summary>
    public partial class CutClassEditorVM : NetBase.VMs.CommandVM
    {
        private CutClass _SelectedCutClass;

        public CutClassEditorVM(CutClassLibrary cutClassLib, FileInfo dexFileInfo, CutClass selectedCutClass)
        {
            CutClassLib = cutClassLib;
            DexFileInfo = dexFileInfo;
            _SelectedCutClass = selectedCutClass;
        }

        public CutClassLibrary CutClassLib { get; }

        /// <summary>The exchange file the library is written to after the dialog.</summary>
        public FileInfo DexFileInfo { get; }

        /// <summary>The chosen class; null when the chosen class was removed.</summary>
        public CutClass SelectedCutClass
        {
            get { return _SelectedCutClass; }
            set { SetProperty(ref _SelectedCutClass, value); }
        }

        /// <summary>Adds a class by name and chooses it; an empty name adds nothing.</summary>
        public CutClass AddClass(string name, string description)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            CutClass cutClass = CutClassLib.Add(name.Trim(), description);
            cutClass.IsContextClass = false;
            if (!string.IsNullOrEmpty(description))
            {
                cutClass.Description = description;
            }
            SelectedCutClass = cutClass;
            return cutClass;
        }

        public void RemoveClass(CutClass cutClass)
        {
            if (CutClassLib.Remove(cutClass) && Equals(cutClass, SelectedCutClass))
            {
                SelectedCutClass = null;
            }
        }

        public void Accept()
        {
            CompleteAction?.Invoke(1);
        }

        public void Cancel()
        {
            CompleteAction?.Invoke(0);
        }
    }
}
