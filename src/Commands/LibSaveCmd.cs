/*
 * Runs the library save dialog. It reads the pending save request from the *SAVE* configuration
 * keys and builds the matching library, the definition to save, the last used folder and any
 * preselected definition. It then opens a modal view model, and only when the user confirms does
 * it write the folder, name, label and item number back to the same keys. The command passes
 * itself to the view model as IItemNumberDlg, so CallItemNumberDlg can be called from the dialog
 * while Run is still running.
 */
using Ath_CSharp.Dialoge;
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries;
using Ath_CSharp.Views.Interfaces;
using Ath_CSharp.Views.Libraries;
using CPL;
using System;
using System.Linq;
using System.Windows.Controls;

namespace RalvoNor.Commands
{
    internal class LibSaveCmd : ICommand, IItemNumberDlg
    {
        /// <summary>
        /// Set to true at the start of Run and back to false on both of its return paths.
        /// </summary>
        private bool _Active;

        public bool Active()
        {
            return _Active;
        }

        /// <summary>
        /// Returns 1 when the user confirms and the configuration has been written, and 0 when the
        /// dialog is closed any other way.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            _Active = true;
            // The object type read from SUBTYPE decides the library; a subtype that maps to no
            // library ends the command with an exception before any dialog opens.
            var libraryType = ReadLibraryType();
            if (libraryType == LibraryType.None)
                throw new Exception("invalid library type");
            // The library for the resolved type and current source; the helpers below load it and
            // look up folders and definitions in it.
            var library = Model.Libs.LibraryFactory.Create(libraryType).Create(LibSourceType.Current);
            var savingDefinition = ReadDefinitionData();
            var lastSelectedFolder = GetLastSelectedFolder(library);
            var preSelect = GetPreSelection(library);
            var previewFactory = CreatePreviewFactory();
            // The command itself is passed last as the item number dialog callback.
            var vm = new LibSaveVM(library, previewFactory, new Model.Libs.LibObjectTest(), savingDefinition.ObjectType, savingDefinition, preSelect, lastSelectedFolder, this);
            vm.WindowTitle = new Cpl_Net.Message("ATH_LIB_004", "Speichern");
            vm.HelpTopic = helpTopic;
            // Any result other than 1 leaves the *SAVE* keys untouched, because nothing before
            // this point writes them.
            if (new LibSaveView().ShowModalWindow(vm, true, true) == 1)
            {
                WriteData(savingDefinition, vm.SelectedFolder, vm.DefinitionToOverwrite);
                _Active = false;
                return 1;
            }
            _Active = false;
            return 0;
        }

        /// <summary>
        /// NAME comes from the saved definition when it is named, otherwise from the definition
        /// picked for overwriting, and NAME and NAMED are both cleared when neither applies.
        /// </summary>
        private void WriteData(LibObjectDefinition savingDefinition, LibraryFolder selectedFolder, LibObjectDefinition definitionToOverwrite)
        {
            var fullPath = selectedFolder.Path;
            // Drops the last character and splits on backslashes, so the folder path Doors\Steel\
            // is stored as the two names Doors and Steel, which GetLastSelectedFolder joins back
            // as Doors\Steel.
            var folderNames = fullPath.Substring(0, fullPath.Length - 1).Split('\\');
            Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "FOLDER" }, folderNames);
            // Cleared on every save.
            Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "SOURCE_MODE" }, null);

            if (savingDefinition.IsNamed)
            {
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAME" }, savingDefinition.Name);
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAMED" }, 1);
            }
            else if (definitionToOverwrite == null)
            {
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAME" }, null);
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAMED" }, null);
            }
            else
            {
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAME" }, definitionToOverwrite.Name);
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "NAMED" }, 1);
            }

            // Editable types write their formatted description and item number; for all other
            // types both keys are set to empty strings.
            if (savingDefinition.IsEditable)
            {
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "LABEL" }, savingDefinition.Description.ToFormattedLabel());
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "ORDER" }, savingDefinition.ItemNumber);
            }
            else
            {
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "LABEL" }, string.Empty);
                Cpl_Net.Main.cfgSet(new[] { "*SAVE*", "ORDER" }, string.Empty);
            }
        }

        /// <summary>
        /// Without an object under EDIT_OBJ the preview factory is built without one; otherwise it
        /// is bound to that object.
        /// </summary>
        private ILibObjectPreviewFactory CreatePreviewFactory()
        {
            Cpl_Net.Ename ename = null;
            Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "EDIT_OBJ" }, ref ename);

            if (Cpl_Net.Ename.isNullOrEmpty(ename))
                return new Model.Libs.LibObjectPreviewFactory();

            return new Model.Libs.LibObjectPreviewFactory(ename);
        }

        /// <summary>
        /// Restores the folder written by an earlier WriteData by joining the stored names with
        /// backslashes and looking them up after loading the library; returns null when no folder
        /// was stored.
        /// </summary>
        private LibraryFolder GetLastSelectedFolder(Library library)
        {
            string[] folderNames = null;
            Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "FOLDER" }, ref folderNames);

            if (folderNames == null)
                return null;

            var lastPath = folderNames.Aggregate((x, y) => x + "\\" + y);
            library.Load();
            return library.FindFolder(lastPath);
        }

        /// <summary>
        /// EDIT_OBJ names a data record whose OBJ entry points to the edited object, and that
        /// object is resolved only when the library's reader is a CurrentDwgLibReader; any missing
        /// link returns null, so the dialog has no preselection.
        /// </summary>
        private LibObjectDefinition GetPreSelection(Library library)
        {
            Cpl_Net.Ename originalDefinition = null;
            Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "EDIT_OBJ" }, ref originalDefinition);

            if (Cpl_Net.Ename.isNullOrEmpty(originalDefinition))
                return null;


            using (var pointer = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Ename, Cpl_Net.DtaFilePointer.kReadWrite, originalDefinition))
            {
                Cpl_Net.Ename fileEname = null;
                pointer.get(new[] { "", "OBJ" }, ref fileEname);

                if (Cpl_Net.Ename.isNullOrEmpty(fileEname))
                    return null;

                var currentDwg = library.Reader as Model.Libs.CurrentDwgLibReader;

                if (currentDwg == null)
                    return null;

                // Loaded before the lookup, as in GetLastSelectedFolder.
                library.Load();
                return currentDwg.GetObjectDefinition(fileEname);
            }
        }

        /// <summary>
        /// The name always comes from NAME; label and item number come from LABEL and ORDER for
        /// editable types, and otherwise from the GEN data of the object under EDIT_OBJ, staying
        /// empty when that object or data is absent. The result has an empty Guid, which
        /// CallItemNumberDlg requires before it opens its dialog.
        /// </summary>
        private LibObjectDefinition ReadDefinitionData()
        {
            var type = ReadObjectType();
            var name = string.Empty;
            Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "NAME" }, ref name);
            var label = string.Empty;
            var itemNumber = string.Empty;


            if (LibraryHelper.IsEditable(type))
            {
                Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "LABEL" }, ref label);
                Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "ORDER" }, ref itemNumber);
            }
            else
            {
                Cpl_Net.Ename ename = null;
                if (Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "EDIT_OBJ" }, ref ename))
                {
                    using (var pointer = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Ename, Cpl_Net.DtaFilePointer.kReadWrite, ename))
                    {

                        // Panel records are read with index 0 and the key GEN, other types with
                        // GEN alone.
                        Cpl_Net.DataItem dataItem = (type == LibraryObjectType.Panel) ? pointer.get(0, "GEN") : pointer.get("GEN");

                        if (dataItem != null)
                        {
                            label = Cpl_Net.Main.objLabel(dataItem, "-1");
                            dataItem.get("ORDER", ref itemNumber);
                        }
                    }
                }
            }

            var meta = new LibMetaData() { Type = type, Name = name, Label = label, ItemNumber = itemNumber };
            return new LibObjectDefinition(null, System.Guid.Empty, meta, null, null, false);
        }

        private LibraryType ReadLibraryType()
        {
            return LibraryHelper.ToLibraryType(ReadObjectType());
        }

        private LibraryObjectType ReadObjectType()
        {
            string type = string.Empty;
            Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "SUBTYPE" }, ref type);
            return LibraryHelper.ToObjectType(type);
        }

        /// <summary>
        /// Only editable definitions whose Id is still the empty Guid get the dialog; for all
        /// others itemNumber is null and the result is false.
        /// </summary>
        public bool CallItemNumberDlg(LibObjectDefinition tmpDefinition, out string itemNumber)
        {
            if (!tmpDefinition.IsEditable || tmpDefinition.Id != System.Guid.Empty)
            {
                itemNumber = null;
                return false;
            }

            Cpl_Net.DataItem item = null;

            Cpl_Net.Ename originalDefinition = null;

            // When EDIT_OBJ is set, the dialog starts from the data read from the edited object's
            // record, so its other values reach ObjOrderNewDlg; otherwise it starts from a new
            // empty DataItem.
            if (Cpl_Net.Main.cfgGet(new[] { "*SAVE*", "EDIT_OBJ" }, ref originalDefinition))
            {
                using (var pointer = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Ename, Cpl_Net.DtaFilePointer.kRead, originalDefinition))
                {
                    item = pointer.get(NetBase.Model.General.DataKeys.Empty);
                }
            }

            item = item ?? new Cpl_Net.DataItem();

            // Label, type and order from the temporary definition replace whatever the record
            // held.
            NetBase.Model.General.DataHelper.SetValue(item, NetBase.Model.General.DataKeys.Label, tmpDefinition.Description.ToFormattedLabel());
            NetBase.Model.General.DataHelper.SetValue(item, NetBase.Model.General.DataKeys.Type, tmpDefinition.ObjectType.ToLibraryStringType());
            NetBase.Model.General.DataHelper.SetValue(item, NetBase.Model.General.DataKeys.Order, tmpDefinition.ItemNumber);

            return ObjOrderNewDlg.ShowDialog(item, out itemNumber);
        }
    }
}
