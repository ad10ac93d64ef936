/*
 * Shows the library load dialog, either as a standalone command or for callers. ImportDefinitions
 * and SelectDefinition build a preset LibLoadVM, and the private Run overload places it in
 * _CurrentVM for the public Run to show. The public Run saves three config values before the
 * dialog and restores them afterwards, even if the dialog throws, so changes made while browsing
 * do not persist. SelectDefinition also remembers the last pick made without a preselection, and
 * maps the chosen definition back to a drawing id.
 */
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries;
using Ath_CSharp.VMs.Libraries.LibTreeVMs;
using Ath_CSharp.Views.Interfaces;
using Ath_CSharp.Views.Libraries;
using RalvoNor.Model.Libs;
using CPL;
using Cpl_Net;


namespace RalvoNor.Commands
{
    class LibLoadCmd : ICommand, ILibLoadCmd
    {
        /// <summary>
        /// SelectDefinition sets _KeyDxfImp for DXF libraries; the public Run saves and restores
        /// the other three keys around each dialog.
        /// </summary>
        private static readonly DataKey _KeyDxfImp = new DataKey(new string[] { "*RESTORE*", "DXF_IMP" });
        private static readonly DataKey _KeyFolderTree = new DataKey(new string[] { "*LIB_FOLDER*", "TREE" });
        private static readonly DataKey _KeyObjLib = new DataKey("*OBJ_LIB*");
        private static readonly DataKey _KeyLibTree = new DataKey("*LIB_TREE*");
        /// <summary>
        /// Remembers the last chosen object across SelectDefinition calls; it is used when no
        /// preselection resolves.
        /// </summary>
        private readonly LibraryObjectSelection _SelectionInfo = new LibraryObjectSelection();

        /// <summary>
        /// Set only while the private Run overload executes; it makes the public Run show that view
        /// model instead of building a new one.
        /// </summary>
        private LibLoadVM _CurrentVM;
        private bool _Active;

        /// <summary>
        /// Used only when Run builds its own view model.
        /// </summary>
        public Bitmask<LibraryType> TypeFilter { get; set; } = LibraryType.ALL;

        public bool Active() 
        {
            return _Active; 
        }

        /// <summary>
        /// Returns the dialog's result code; the private overload treats 1 as confirmed.
        /// </summary>
        public int Run(string helpTopic = "~_OBJ_RESTORE")
        {
            _Active = true;

            // Values taken before the dialog; the finally block writes them back on every exit.
            DataItem objLib = Main.cfgGet(_KeyObjLib);
            DataItem libTree = Main.cfgGet(_KeyLibTree);
            DataItem folderTree = Main.cfgGet(_KeyFolderTree);

            try
            {
                LibLoadVM viewModel;

                // A standalone call builds a fresh model limited to TypeFilter, with the "open"
                // title.
                if (_CurrentVM == null)
                {
                    Libraries libs = LibraryFactory.CreateLibraries(TypeFilter);
                    Library currentLibrary = libs.CurrentLibrary;

                    viewModel = new LibLoadVM(libs, currentLibrary, new LibObjectPreviewFactory(), new LibObjectTest());
                    viewModel.WindowTitle = (string)new Message("ATH_LIB_002", "Öffnen");
                }
                else
                {
                    viewModel = _CurrentVM;
                }

                viewModel.HelpTopic = helpTopic;
                LibLoadView view = new LibLoadView();
                int nRetCode = ExtensionMethods.ShowModalWindow(view, viewModel, true, true);
                // Clears the binding, so the view no longer refers to the view model once the
                // window has closed.
                view.DataContext = null;

                _Active = false;

                return nRetCode;
            }
            finally
            {
                Main.cfgSet(_KeyObjLib, objLib);
                Main.cfgSet(_KeyLibTree, libTree);
                Main.cfgSet(_KeyFolderTree, folderTree);
            }
        }

        /// <summary>
        /// Sets the selection title, shows vm through the public Run, and clears _CurrentVM
        /// afterwards, so a later direct call builds its own model again. Returns true only for
        /// result 1.
        /// </summary>
        private bool Run(LibLoadVM vm, string helpTopic)
        {
            try
            {
                vm.WindowTitle = (string)new Message("ATH_LIB_003", "Objekte wählen");
                _CurrentVM = vm;

                return Run(helpTopic) == 1;
            }
            finally
            {
                _CurrentVM = null;
            }
        }

        /// <summary>
        /// Opens the dialog in edit mode on libraries of the target's type, with the target as the
        /// current library. Afterwards, whether the dialog succeeded or threw, the target's reader
        /// is set active again if it is a LibraryReader.
        /// </summary>
        public bool ImportDefinitions(Library targetLibrary)
        {
            Libraries sourceLibs = LibraryFactory.CreateLibraries(targetLibrary.LibraryType);

            LibLoadVM viewModel =
                new LibLoadVM(sourceLibs, targetLibrary, new LibObjectPreviewFactory(), new LibObjectTest());

            viewModel.IsInEditMode = true;

            try
            {
                return Run(viewModel, "~_LIB_EDIT_SELECT");
            }
            finally
            {
                LibraryReader reader = targetLibrary.Reader as LibraryReader;
                if (reader != null)
                {
                    reader.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns the drawing id of the definition the user picks, or null on cancel or when
        /// nothing is selected.
        /// </summary>
        public Ename SelectDefinition(LibraryType libType, LibraryObjectType typeFilter, Ename preSelection)
        {
            Libraries libs = LibraryFactory.CreateLibraries(libType);
            Library currentLibrary = libs.CurrentLibrary;

            // The library is loaded first, so a preselected id can be resolved through its reader.
            currentLibrary.Load();

            // The reader is cast to CurrentDwgLibReader here and at the end, so the current
            // library is used as the drawing's own library.
            LibObjectDefinition selectedDefinition =
                Ename.isNullOrEmpty(preSelection)
                    ? null
                    : (currentLibrary.Reader as CurrentDwgLibReader).GetObjectDefinition(preSelection);

            bool isGlobalSelectionActive = false;

            // Falls back to the remembered pick when no preselection resolves; only in this case
            // is the user's pick stored afterwards.
            if (selectedDefinition == null)
            {
                isGlobalSelectionActive = true;
                selectedDefinition = _SelectionInfo.GetLastSelection(libs, typeFilter);
            }

            LibLoadVM libLoadViewModel = new LibLoadVM(libs, currentLibrary, new LibObjectPreviewFactory(), new LibObjectTest(), selectedDefinition, typeFilter);
            libLoadViewModel.TypeFilter = typeFilter;

            if (!Run(libLoadViewModel, "~_OBJ_RESTORE"))
            {
                // Cancel
                return null;
            }

            if (isGlobalSelectionActive)
            {
                LibraryObjectVM libObjectVM = libLoadViewModel.LibTreeRoot.CurrentTreeItem as LibraryObjectVM;

                if (libObjectVM != null)
                {
                    // The pick is remembered only when the current tree item is a library object.
                    _SelectionInfo.StoreSelection(libs, libObjectVM.ModelLibrary, libObjectVM.Model);
                }
            }

            LibObjectDefinition libObjectDefinition = libLoadViewModel.SelectedDefinition;

            if (libObjectDefinition == null)
            {
                // No selection
                return null;
            }
            else
            {
                if (libType == LibraryType.DXF)
                {
                    if (libLoadViewModel.SelectedPropOption == PropsOptions.Combine)
                    {
                        Main.cfgSet(_KeyDxfImp, 1);
                    }
                    else
                    {
                        Main.cfgSet(_KeyDxfImp, null);
                    }
                }

                CurrentDwgLibReader reader = currentLibrary.Reader as CurrentDwgLibReader;

                // Maps the chosen definition's id to its source id in the drawing.
                return reader.GetSourceId(libObjectDefinition.Id);
            }
        }
    }
}
