/*
 * Runs an assembly-definition editor inside AutoCAD. A definition can be loaded from a library id,
 * from a picked drawing object or from default data, and each load passes through an AsmDefReader
 * that holds the data being edited. Edits made in the view models are written back into that
 * reader by SaveModel, and the preview image is generated from the reader's raw data. A navigation
 * stack records each loaded definition together with name paths of the selected parts, so the back
 * and forward buttons can reload a definition and restore its selection. Parts are added by
 * picking drawing entities, and their placement is built from a base-point translation, the
 * entity's own matrix and a view rotation; translations are converted between the drawing unit and
 * the definition unit. Blocks are built by writing the assembly data into a temporary Xrecord,
 * letting a native call fill an unnamed block from it, and then erasing the record.
 */
using Ath_CSharp.CPL.VMs;
using Ath_CSharp.Interfaces;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Ath_CSharp.Models.AsmDefEditor;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.BarDefEditor;
using Ath_CSharp.VMs.AsmDefEditor;
using RalvoNor.Helpers;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Cpl_Net;
using NetBase.Model.General;
using NetBase.Model.General.Interfaces;
using NetBase.VMs;
using NetCommands;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.GdxFolder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ViewType = PLATIUM.ViewModels.GdxFolder.ViewType;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using IDataObject = System.Windows.IDataObject;

namespace RalvoNor.VMs
{
    /// <summary>
    /// Sealed AutoCAD version of AsmDefEditorVM. CurrentAssemblyVM, CurrentPartVM, ErrorMessage,
    /// InfoMessage, DisableUpdate and the toolbar and edit hooks are inherited, and the overrides
    /// here fill them with drawing, library and native-dialog behaviour.
    /// </summary>
    public sealed class AsmDefEditorACADVM : AsmDefEditorVM
    {
        #region Constants
        #region String
        /// <summary>
        /// Type tag for assemblies. It is passed to the library dialogs, to the preview image
        /// generator and to the item-number dialog, it is compared against embedded object data,
        /// and it is matched in FromGenType.
        /// </summary>
        private const string _StringBgr = "BGR";
        #endregion

        #region Message
        /// <summary>
        /// Each Message pairs a text key with fallback text. The messages are used as selection
        /// prompts, shown in message boxes, or assigned to ErrorMessage and InfoMessage, which
        /// relies on their conversion to string.
        /// </summary>
        private static readonly Message _MessageSelectAssembly = new Message("ATH_BGR_EDIT_STD_062", "Baugruppe wählen");
        private static readonly Message _MessageInvalidObjectType = new Message("ATH_BGR_EDIT_STD_059", "Unzulässiger Objekttyp");
        private static readonly Message _MessageLoopDetected = new Message("ATH_BGR_EDIT_STD_065", "Baugruppe darf sich nicht selbst enthalten");
        private static readonly Message _MessageSelectContours = new Message("ATH_BGR_EDIT_STD_060", "Konturen wählen");
        private static readonly Message _MessageSelectBasePoint = new Message("ATH_BGR_EDIT_STD_063", "Basispunkt der Baugruppe angeben");
        private static readonly Message _MessageSelectPartBasePoint = new Message("ATH_BGR_EDIT_STD_064", "Basispunkt des Bauteils angeben");
        private static readonly Message _MessageSelectObjects = new Message("ATH_BGR_EDIT_STD_061", "Bauteile wählen");
        private static readonly Message _MessageContainsVariants = new Message("ATH_BGR_EDIT_STD_066", "Die Baugruppe enthält nicht unterstützte Varianten.");
        private static readonly Message _MessageUnresolvedReference = new Message("ATH_BGR_094", "Referenz nicht gelöst");
        private static readonly Message _MessageDeprecatedParts = new Message("ATH_BGR_EDIT_STD_067", "Die Baugruppe enthält nicht unterstützte Bauteile.");
        private static readonly Message _MessageProjectionActivated = new Message("ATH_BGR_EDIT_STD_068", "Generierung von Projektion wurde aktiviert.");
        private static readonly Message _MessageTransformationChanged = new Message("ATH_BGR_EDIT_STD_069", "Lokale Transformation wurde mit der Teiltransformation verrechnet.");
        /// <summary>
        /// These two messages carry a {0} placeholder, which AddParts fills with a count through
        /// string.Format.
        /// </summary>
        private static readonly Message _MessageObjectsAdded = new Message("ATH_BGR_EDIT_STD_071", "{0} Bauteil(e) hinzugefügt");
        private static readonly Message _MessageObjectsNotSupported = new Message("ATH_BGR_EDIT_STD_070", "{0} Objekt(e) ungeeignet");
        #endregion
        #endregion

        #region DllImport
        /// <summary>
        /// P/Invoke into accore.dll. acdbEntGet returns an unmanaged result-buffer chain for an
        /// entity name, and TryGetBarMeasures wraps that chain in a ResultBuffer to read point
        /// values from it.
        /// </summary>
        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr acdbEntGet(ref AdsName ename);
        #endregion

        #region Helpers
        /// <summary>
        /// Maps the four statuses that can explain a data conversion or a rejected assembly to
        /// their messages. Any other value throws ArgumentOutOfRangeException, so
        /// CreateErrorMessage and the AssemblyNotSupportedException handlers must only pass these
        /// four.
        /// </summary>
        internal static Message GetMessage(AssemblyStatus status)
        {
            switch (status)
            {
                case AssemblyStatus.ContainsVariants:
                    return _MessageContainsVariants;
                case AssemblyStatus.DeprecatedParts:
                    return _MessageDeprecatedParts;
                case AssemblyStatus.ProjectionActivated:
                    return _MessageProjectionActivated;
                case AssemblyStatus.TransformationChanged:
                    return _MessageTransformationChanged;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// History of visited definitions. Item1 is the library id; a null or empty id marks a
        /// placeholder that cannot be reloaded. Item2 is the display name and Item3 the label
        /// parsed when the entry was created. Item4 is the remembered selection, stored as one name
        /// path per selected part with the outermost occurrence first.
        /// </summary>
        private List<Tuple<Ename, string, IReadonlyLabel, List<List<string>>>> NavigationStack { get; } = new List<Tuple<Ename, string, IReadonlyLabel, List<List<string>>>>();

        /// <summary>
        /// Owns the assembly data being edited. Loading, part creation, reading of generator data,
        /// previews and saving all go through this reader.
        /// </summary>
        private AsmDefReader Reader { get; }

        /// <summary>
        /// Index into NavigationStack of the entry now shown. It starts at 0, so the first
        /// AddNavigationEntry call on the empty stack appends an entry and leaves the position at
        /// 0.
        /// </summary>
        private int StackPosition { get; set; }
        #endregion
        #region Structors

        /// <summary>
        /// HandleDataConversion reports the statuses the reader collected while reading the model:
        /// it may set ModelWasChanged and ErrorMessage. AddNavigationEntry then records the
        /// starting definition, but it adds nothing while CurrentAssemblyVM is null.
        /// </summary>
        public AsmDefEditorACADVM(AsmDefReader reader, AssemblyDefinition model) : base(model)
        {
            Reader = reader;
            InvalidatePreview();
            HandleDataConversion(Reader.DataConversion);
            AddNavigationEntry();
        }
        #endregion
        #region Navigation
        /// <summary>
        /// Builds an entry for the assembly now shown. The bool result of TryGetLibId is ignored,
        /// so the entry keeps whatever id comes back. IsPlaceholderEntry later judges the entry by
        /// that id. The selection list starts empty and is filled when the editor leaves this
        /// entry.
        /// </summary>
        private Tuple<Ename, string, IReadonlyLabel, List<List<string>>> CreateNavigationEntry()
        {
            if (CurrentAssemblyVM == null)
            {
                return null;
            }

            Reader.TryGetLibId(out var id);
            // The label is stored as parsed from the model's formatted label text at the moment
            // the entry is created.
            IReadonlyLabel label = Label.Parse(CurrentAssemblyVM.Model.ToFormattedLabel());
            var displayName = CurrentAssemblyVM.DisplayName;
            return Tuple.Create(id, displayName, label, new List<List<string>>());
        }

        /// <summary>
        /// A null or empty id stands for a definition without a library id. NavigateToPosition
        /// never reloads such an entry, and NavigateBackward removes it when leaving.
        /// </summary>
        private bool IsPlaceholderEntry(Tuple<Ename, string, IReadonlyLabel, List<List<string>>> entry)
        {
            return Ename.isNullOrEmpty(entry.Item1);
        }

        /// <summary>
        /// Called after loads and after every library save. Four cases are checked in order. First,
        /// the current slot is missing or a placeholder, so it is filled or appended. Second, the
        /// current entry has the same id, so only its selection is refreshed. Third, the next entry
        /// has that id, so the position moves forward and the forward history is kept. Otherwise
        /// the forward history is cut and the new entry appended. Example: with [A,B,C] at position
        /// 0, loading D stores A's selection and gives [A,D] at position 1.
        /// </summary>
        private void AddNavigationEntry()
        {
            var item = CreateNavigationEntry();
            if (item == null)
            {
                return;
            }

            // GetEntryAt returns null for a position outside the stack, for instance when the
            // stack is still empty.
            var entry = GetEntryAt(StackPosition);
            if (entry == null || IsPlaceholderEntry(entry))
            {
                // A position past the end, such as 0 on an empty stack, appends the entry and
                // points at it. Otherwise the placeholder slot is overwritten in place and the
                // position stays the same.
                if (StackPosition >= NavigationStack.Count)
                {
                    NavigationStack.Add(item);
                    StackPosition = NavigationStack.Count - 1;
                }
                else
                {
                    NavigationStack[StackPosition] = item;
                }
                return;
            }

            // The same id as the current entry, as when an already stored definition is saved
            // again. No entry is added and only the current selection is captured.
            if (Equals(entry.Item1, item.Item1))
            {
                AddCurrentSelection(entry);
                return;
            }

            var next = StackPosition + 1;
            var next_entry = GetEntryAt(next);
            if (next_entry != null && Equals(next_entry.Item1, item.Item1))
            {
                // The definition is loaded by the caller, or already is after a save, so only the
                // position moves forward.
                AddCurrentSelection(entry);
                StackPosition = next;
                return;
            }

            // Drops every entry after the current one before the new entry is appended. The count
            // is 0 when the current entry is the last, and then nothing is removed.
            NavigationStack.RemoveRange(next, NavigationStack.Count - next);
            NavigationStack.Add(item);
            // LoadFromData and LoadFromDefinition call this method after the reader is loaded but
            // before LoadModel. The selection saved into the old entry is therefore the one still
            // on screen.
            AddCurrentSelection(entry);
            StackPosition = NavigationStack.Count - 1;
        }

        /// <summary>
        /// Forward is possible while a later entry exists. With 3 entries, position 1 allows it and
        /// position 2 does not.
        /// </summary>
        private bool CanNavigateForward()
        {
            return StackPosition < NavigationStack.Count - 1;
        }

        /// <summary>
        /// Backward is possible from position 1 on.
        /// </summary>
        private bool CanNavigateBackward()
        {
            return StackPosition - 1 >= 0;
        }

        private void NavigateForward()
        {
            if (!CanNavigateForward())
            {
                return;
            }

            // The selection of the entry being left is stored first, so coming back can restore
            // it. ConfirmClosing has already been asked by the toolbar handler.
            AddCurrentSelection(StackPosition);
            NavigateToPosition(StackPosition + 1);
        }

        private void NavigateBackward()
        {
            if (!CanNavigateBackward())
            {
                return;
            }

            // A placeholder cannot be reloaded later, so it is removed rather than given a
            // selection. Removal shifts only the later entries down; the target at StackPosition -
            // 1 lies before the removed index and keeps its place.
            var current = GetEntryAt(StackPosition);
            if (IsPlaceholderEntry(current))
            {
                NavigationStack.RemoveAt(StackPosition);
            }
            else
            {
                AddCurrentSelection(current);
            }
            NavigateToPosition(StackPosition - 1);
        }

        /// <summary>
        /// Bounds-checked access that returns null outside 0..Count-1. Callers treat null as no
        /// entry in that direction.
        /// </summary>
        private Tuple<Ename, string, IReadonlyLabel, List<List<string>>> GetEntryAt(int position)
        {
            if (position < 0 || position >= NavigationStack.Count)
            {
                return null;
            }

            return NavigationStack.ElementAt(position);
        }

        /// <summary>
        /// Reloads the stored definition with createNavigationEntry set to false, because the stack
        /// already holds it. Stored selection paths are then reapplied. If none of them resolve in
        /// the reloaded assembly, the stale paths are cleared. Placeholders and positions out of
        /// range are ignored, and StackPosition then keeps its value.
        /// </summary>
        private void NavigateToPosition(int position)
        {
            var entry = GetEntryAt(position);
            if (entry == null || IsPlaceholderEntry(entry))
            {
                return;
            }

            LoadFromDefinition(entry.Item1, false);
            if (!TryRestoreSelection(entry))
            {
                entry.Item4.Clear();
            }
            StackPosition = position;
        }

        private void AddCurrentSelection(int position)
        {
            var entry = GetEntryAt(position);
            AddCurrentSelection(entry);
        }

        /// <summary>
        /// Replaces the entry's stored selection with one name path per selected part. A single
        /// AssemblyPartVM gives one path and a MultiAssemblyPartVM gives one per part. Any other
        /// selection clears the stored paths.
        /// </summary>
        private void AddCurrentSelection(Tuple<Ename, string, IReadonlyLabel, List<List<string>>> entry)
        {
            if (entry == null)
            {
                return;
            }

            entry.Item4.Clear();
            IEnumerable<AssemblyPartVM> selectedParts;
            if (CurrentPartVM is AssemblyPartVM singlePartVM)
            {
                selectedParts = new List<AssemblyPartVM>{ singlePartVM };
            } else if (CurrentPartVM is MultiAssemblyPartVM multiPartVM)
            {
                selectedParts = multiPartVM.Parts;
            }
            else
            {
                selectedParts = new List<AssemblyPartVM>();
            }
            foreach (var partVM in selectedParts)
            {
                var list = new List<string>();
                // SetSelectionPath fills the list only when the part is found somewhere below the
                // top-level parts. Otherwise an empty path is stored, which TryRestoreSelection
                // resolves to nothing.
                SetSelectionPath(CurrentAssemblyVM.Parts, partVM, list);
                entry.Item4.Add(list);
            }
        }

        /// <summary>
        /// Depth-first search. If the part sits directly in parts, its name is put at the front of
        /// the path; otherwise each nested occurrence is searched and, on success, its name is put
        /// in front on the way back out. Example: part P inside occurrence O2 inside O1 yields [O1,
        /// O2, P]. The method returns false and leaves path untouched when the part is not found.
        /// </summary>
        private bool SetSelectionPath(IReadOnlyCollection<AssemblyPartVM> parts, AssemblyPartVM part, List<string> path)
        {
            if (parts.Contains(part))
            {
                path.Insert(0, part.Model.Name);
                return true;
            }

            foreach (var occurrence in parts.OfType<AssemblyOccurrenceVM>())
            {
                if (SetSelectionPath(occurrence.Parts, part, path))
                {
                    path.Insert(0, occurrence.Model.Name);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks each stored path from the top-level parts, moving into an occurrence's parts after
        /// each matched name. A path stops at the first name with no match and is skipped. The part
        /// matched by the last name is selected. Matching is by name only, so among parts with the
        /// same name the first one wins.
        /// </summary>
        private bool TryRestoreSelection(Tuple<Ename, string, IReadonlyLabel, List<List<string>>> entry)
        {
            var partVMList = new List<AssemblyPartVM>();
            foreach (var path in entry.Item4)
            {
                var parts = CurrentAssemblyVM.Parts;
                AssemblyPartVM partVM = null;

                foreach (var name in path)
                {
                    partVM = FindPartVM(parts, name);
                    if (partVM == null)
                    {
                        break;
                    }

                    if (partVM is AssemblyOccurrenceVM occurrenceVM)
                    {
                        parts = occurrenceVM.Parts;
                    }
                }

                if (partVM != null)
                {
                    partVMList.Add(partVM);
                }
            }

            if (partVMList != null)
            {
                SetSelection(partVMList);
            }

            // Success means at least one part was found. NavigateToPosition clears the stored
            // paths when this returns false.
            return partVMList.Count > 0;
        }

        /// <summary>
        /// Returns the first part whose model name equals partName, or null when none does or the
        /// collection is empty.
        /// </summary>
        private static AssemblyPartVM FindPartVM(IReadOnlyCollection<AssemblyPartVM> parts, string partName)
        {
            return parts.FirstOrDefault(part => part.Model.Name == partName);
        }
        #endregion
        #region Save changes
        /// <summary>
        /// Always allowed. OnApply has nothing to do because edits reach the reader through
        /// SaveModel, and library storage is handled by SaveToLibrary.
        /// </summary>
        protected override bool CanApply()
        {
            return true;
        }

        protected override void OnApply()
        {
        }
        #endregion
        #region Preview
        /// <summary>
        /// Encodes a view direction as the string code used by the preview parameters and the
        /// insert parameters. ViewToViewDirection(string) maps each of the ten codes back to the
        /// same direction. An unlisted direction falls back to the Front code.
        /// </summary>
        private string ViewDirectionToParm(ViewDirection view)
        {
            switch (view)
            {
                case ViewDirection.Rear:
                    return "U";
                case ViewDirection.Front:
                    return "0";
                case ViewDirection.Left:
                    return "W";
                case ViewDirection.Right:
                    return "E";
                case ViewDirection.Top:
                    return "S";
                case ViewDirection.Bottom:
                    return "N";
                case ViewDirection.NWT:
                    return "NE";
                case ViewDirection.NET:
                    return "NW";
                case ViewDirection.SWT:
                    return "SE";
                case ViewDirection.SET:
                    return "SW";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Rebuilds the preview from the reader's raw data, not from the view models. With
        /// DisableUpdate set, the method returns before clearing, so during AddParts the old image
        /// stays. Otherwise the preview is cleared first and stays empty when no reader or assembly
        /// is loaded.
        /// </summary>
        protected override void UpdateCurrentPreview(Gdx preview)
        {
            if (DisableUpdate)
            {
                return;
            }

            preview.clear();

            if (Reader == null || CurrentAssemblyVM == null)
            {
                return;
            }

            var data = Reader.GetData();

            // CMODE, COORD, UCS and VIEW are always set. ACT names the selected part only when it
            // is a single part and a direct child of the current assembly, so nested parts and
            // multi-selections get no active part. FULL is added only for the profile view type.
            var vp = new DataItem();
            vp.set("CMODE", 0);
            vp.set("COORD", true);
            vp.set("UCS", true);
            vp.set("VIEW", ViewDirectionToParm(CurrentViewDirection));
            if (CurrentPartVM is AssemblyPartVM partVM && CurrentAssemblyVM.Parts.Contains(partVM))
            {
                var name = partVM.Model.Name;
                vp.set("ACT", name);
            }
            if (CurrentViewType == ViewType.Profile)
            {
                vp.set("FULL", true);
            }

            // Both data items are handed to the image generator as read-only pointers. The using
            // blocks dispose of them after the generated display list has been added to the
            // preview.
            using (var dataPointer = DtaFilePointer.open(DtaType.DataItem, DtaFilePointer.kRead, data))
            {
                using (var viewParmPointer = DtaFilePointer.open(DtaType.DataItem, DtaFilePointer.kRead, vp))
                {
                    var gdx = Main.gdx_image_by_type(_StringBgr, dataPointer, viewParmPointer);
                    preview.AddDisplayList(gdx);
                }
            }
        }
        #endregion
        #region ToolBar operations
        /// <summary>
        /// The base rules decide first. After that, the navigation buttons are enabled only when
        /// the stack has an entry in that direction, and every other button stays enabled.
        /// </summary>
        protected override bool CanClickToolBarButton(ToolBarButtonType type)
        {
            if (!base.CanClickToolBarButton(type))
            {
                return false;
            }

            switch (type)
            {
                case ToolBarButtonType.NavigateForward:
                    return CanNavigateForward();
                case ToolBarButtonType.NavigateBackward:
                    return CanNavigateBackward();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Each action that replaces the loaded assembly first calls ConfirmClosing and does
        /// nothing when it returns false. Save and SaveAs keep the current assembly and do not ask.
        /// </summary>
        protected override void ToolBarButtonClick(ToolBarButtonType type)
        {
            switch (type)
            {
                case ToolBarButtonType.NavigateBackward:

                    if (!ConfirmClosing())
                    {
                        break;
                    }
                    NavigateBackward();

                    break;
                case ToolBarButtonType.NavigateForward:

                    if (!ConfirmClosing())
                    {
                        break;
                    }
                    NavigateForward();

                    break;
                case ToolBarButtonType.New:

                    if (!ConfirmClosing())
                    {
                        break;
                    }

                    CreateNewDefinition();

                    break;
                case ToolBarButtonType.Open:

                    if (!ConfirmClosing())
                    {
                        break;
                    }

                    // The library dialog returns the chosen definition id. LoadFromDefinition does
                    // nothing for a null or empty id.
                    var id = Ath_Net.LspDlg.ObjSelect(_StringBgr, null, WindowHandle.ToInt64());

                    LoadFromDefinition(id);

                    break;
                case ToolBarButtonType.Save:

                    // SaveModel(false) writes the current model into the reader before
                    // SaveDefinition runs, without touching ModelWasChanged. SaveAs follows the
                    // same order and passes true.
                    SaveModel(false);
                    SaveDefinition(false);

                    break;
                case ToolBarButtonType.SaveAs:

                    SaveModel(false);
                    SaveDefinition(true);

                    break;
                case ToolBarButtonType.Picking:

                    if (!ConfirmClosing())
                    {
                        break;
                    }

                    Ename idObject = null;

                    // Picking runs inside ExecuteWithUserInteraction with an enabled
                    // EmbeddedInputContext. idObject is assigned inside the lambda and read after
                    // it returns.
                    this.ExecuteWithUserInteraction(() =>
                    {
                        using (var context = new EmbeddedInputContext())
                        {
                            context.Enable();
                            var scene = new ACADScene(Application.DocumentManager.MdiActiveDocument);
                            idObject = scene.SelectEntity(_MessageSelectAssembly, HelpAction, out _);
                        }
                    });

                    // Nothing was picked, so no message is shown.
                    if (Ename.isNullOrEmpty(idObject))
                    {
                        break;
                    }

                    // LoadFromObject returns false for entities that are not assembly objects, or
                    // that carry neither a definition reference nor embedded assembly data.
                    if (!LoadFromObject(idObject))
                    {
                        MessageBox.Show(_MessageInvalidObjectType);
                    }

                    break;
            }
        }
        #endregion
        #region Model operations
        /// <summary>
        /// Hands the current model to Reader.UpdateFromSource; this is the reverse direction of
        /// SaveModel, which calls WriteToSource. Nothing happens without a loaded assembly.
        /// </summary>
        protected override void UpdateModel()
        {
            if (CurrentAssemblyVM == null)
            {
                return;
            }

            Reader.UpdateFromSource(CurrentAssemblyVM.Model);
        }

        /// <summary>
        /// Writes the whole current model into the reader even when only one component changed. It
        /// then marks the model changed and clears both status messages. An assembly must be
        /// loaded, because CurrentAssemblyVM is used without a null check.
        /// </summary>
        protected override void SaveModel(IComponentDefinition component)
        {
            if (DisableUpdate)
            {
                return;
            }

            Reader.WriteToSource(CurrentAssemblyVM.Model);

            ModelWasChanged = true;

            ErrorMessage = null;
            InfoMessage = null;
        }

        /// <summary>
        /// Writes the model into the reader. With setChangedFlag true the model is marked changed;
        /// with false, as before a library save, the flag is left as it is. The whole call is
        /// skipped while DisableUpdate is set, which is why AddParts resets that flag before its
        /// final SaveModel(true).
        /// </summary>
        protected override void SaveModel(bool setChangedFlag)
        {
            if (DisableUpdate)
            {
                return;
            }

            if (CurrentAssemblyVM == null)
            {
                return;
            }          

            Reader.WriteToSource(CurrentAssemblyVM.Model);

            if (setChangedFlag)
            {
                ModelWasChanged = true;
            }
        }

        /// <summary>
        /// Undo recording is switched off around the library dialog. The earlier state is read
        /// first, and DisableUndoRecording(!undoRecording) restores it, whether the save succeeds,
        /// is cancelled or throws. The finally block also records the definition in the navigation
        /// history. Depending on its id, it fills a placeholder, matches the current entry or
        /// starts a new branch.
        /// </summary>
        protected override bool SaveToLibrary(bool saveAs)
        {
            var document = Application.DocumentManager.CurrentDocument;
            var undoRecording = document.Database.UndoRecording;
            document.Database.DisableUndoRecording(true);
            try
            {
                if (saveAs)
                {
                    // SaveAs asks for a target through a dialog and returns its result. The plain
                    // save calls ObjSaveMute with the editor window handle.
                    return Ath_Net.LspDlg.ObjSaveAs(_StringBgr, WindowHandle.ToInt64());
                }

                return Ath_Net.LspDlg.ObjSaveMute(_StringBgr, WindowHandle);
            }
            finally
            {
                document.Database.DisableUndoRecording(!undoRecording);
                AddNavigationEntry();
            }
        }
        #endregion
        #region Load operations
        /// <summary>
        /// Only entities accepted by Main.bgrType are read. An object that references a stored
        /// definition under GenBgr loads that definition by id. Otherwise the object must carry
        /// assembly data under Xr, with XrEmptyType equal to the assembly tag, and that embedded
        /// data is loaded directly. The method returns false when neither case applies.
        /// </summary>
        private bool LoadFromObject(Ename idObject)
        {
            if (!Main.bgrType(idObject))
            {
                return false;
            }

            using (var dataPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, idObject))
            {
                if (DataHelper.TryGetValue(dataPointer, DataKeys.GenBgr, out Ename asmDefEntity))
                {
                    LoadFromDefinition(asmDefEntity);
                    return true;
                }

                DataHelper.TryGetValue(dataPointer, DataKeys.XrEmptyType, out string type);
                var xrData = dataPointer.get(DataKeys.Xr);
                if (xrData == null || !_StringBgr.Equals(type))
                {
                    return false;
                }

                // When the embedded data holds no EmptyObj entry, its Empty.Name entry is removed
                // before loading.
                if (!DataHelper.TryGetValue(xrData, DataKeys.EmptyObj, out Ename _))
                {
                    DataHelper.Remove(xrData, Cpl_Net.DataKey.concat(DataKeys.Empty, DataKeys.Name));
                }

                LoadFromData(xrData);
                return true;
            }
        }

        /// <summary>
        /// ReadFrom parses the data first and can throw AssemblyNotSupportedException before the
        /// reader is loaded. The reader's conversion statuses are then copied into a separate set.
        /// After that, the reader takes the data, the history is updated while the old assembly is
        /// still shown, the model is rebuilt, and the copied statuses are reported.
        /// </summary>
        private void LoadFromData(DataItem asmData)
        {
            try
            {
                var definition = Reader.ReadFrom(asmData);
                var current = new HashSet<AssemblyStatus>(Reader.DataConversion);
                Reader.LoadFromData(asmData);
                AddNavigationEntry();
                LoadModel(definition);
                HandleDataConversion(current);
            }
            catch (AssemblyNotSupportedException e)
            {
                // The user chooses how to handle an unsupported assembly. InsertUnrestricted
                // clears the model, still loads the raw data into the reader and passes that code
                // to CompleteAction. EditAssemblyCreateNew starts from default data. Cancel and
                // None do nothing further.
                switch (ShowMessageBox(GetMessage(e.Reason)))
                {
                    case ReturnCode.InsertUnrestricted:
                        LoadModel(null);
                        Reader.LoadFromData(asmData);
                        CompleteAction?.Invoke(ReturnCode.InsertUnrestricted);
                        break;
                    case ReturnCode.EditAssemblyCreateNew:
                        CreateNewDefinition();
                        break;
                    case ReturnCode.Cancel:
                        break;
                    case ReturnCode.None:
                        break;
                }
            }
        }

        /// <summary>
        /// True as soon as one occurrence of the loaded model has no resolved definition. False
        /// without a model or when every occurrence is resolved.
        /// </summary>
        private bool HasUnresolvedReferences()
        {
            if (CurrentAssemblyVM == null || CurrentAssemblyVM.Model == null)
            {
                return false;
            }

            foreach (var occurrence in CurrentAssemblyVM.Model.Occurences)
            {
                if (occurrence.AssemblyDefinition == null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reports the result of a load. A non-empty status set marks the model changed and
        /// replaces ErrorMessage with one line per status. Unresolved references add their line, or
        /// become the whole message when it is empty. Unsaved reader changes also mark the model
        /// changed. A null or empty set leaves the previous ErrorMessage in place, so only the
        /// unresolved-reference line may be added to it.
        /// </summary>
        private void HandleDataConversion(ISet<AssemblyStatus> conversion)
        {
            if (conversion != null && conversion.Count > 0)
            {
                ModelWasChanged = true;
                ErrorMessage = CreateErrorMessage(conversion);
            }

            if (HasUnresolvedReferences())
            {
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = _MessageUnresolvedReference;
                }
                else
                {
                    ErrorMessage += $"{Environment.NewLine}{_MessageUnresolvedReference}";
                }
            }

            if (Reader.HasUnsavedChanges())
            {
                ModelWasChanged = true;
            }
        }

        /// <summary>
        /// Joins the messages of all statuses with newlines, in the set's enumeration order,
        /// starting with its first element. The set must not be empty, because First throws
        /// otherwise; HandleDataConversion only calls this method for a non-empty set. Example:
        /// {DeprecatedParts, ProjectionActivated} gives two lines.
        /// </summary>
        private string CreateErrorMessage(ISet<AssemblyStatus> conversion)
        {
            string message = GetMessage(conversion.First());
            foreach (var status in conversion)
            {
                if (status != conversion.First())
                {
                    message += $"{Environment.NewLine}{GetMessage(status)}";
                }
            }

            return message;
        }

        /// <summary>
        /// A new definition goes through the same path as embedded object data. It therefore also
        /// gets a navigation entry and the same handling of unsupported data.
        /// </summary>
        private void CreateNewDefinition()
        {
            LoadFromData(AsmDefReader.GetDefaultData());
        }

        /// <summary>
        /// Loads a stored definition by id, and does nothing for a null or empty id. A definition
        /// with a blank name makes the reader load default data, while the model still receives the
        /// parsed definition. Navigation calls this method with createNavigationEntry false, so the
        /// history is left as it is.
        /// </summary>
        private void LoadFromDefinition(Ename idNewDefinition, bool createNavigationEntry = true)
        {
            try
            {
                if (!Ename.isNullOrEmpty(idNewDefinition))
                {
                    // ReadFrom gets false as its second argument here.
                    // TryCreateReferenceDefinition passes true when it checks a referenced
                    // definition.
                    var definition = Reader.ReadFrom(idNewDefinition, false);
                    var current = new HashSet<AssemblyStatus>(Reader.DataConversion);
                    if (string.IsNullOrWhiteSpace(definition.Name))
                    {
                        Reader.LoadDefaultData();
                    }
                    else
                    {
                        Reader.LoadFromDefinition(idNewDefinition);
                    }
                    if (createNavigationEntry)
                    {
                        AddNavigationEntry();
                    }
                    LoadModel(definition);
                    HandleDataConversion(current);
                }
            }
            catch (AssemblyNotSupportedException e)
            {
                // The choices are the same as in LoadFromData. For InsertUnrestricted, the reader
                // is loaded from the id only when a non-empty id was given.
                switch (ShowMessageBox(GetMessage(e.Reason)))
                {
                    case ReturnCode.InsertUnrestricted:
                        LoadModel(null);
                        if (!Ename.isNullOrEmpty(idNewDefinition))
                        {
                            Reader.LoadFromDefinition(idNewDefinition);
                        }
                        CompleteAction?.Invoke(ReturnCode.InsertUnrestricted);
                        break;
                    case ReturnCode.EditAssemblyCreateNew:
                        CreateNewDefinition();
                        break;
                    case ReturnCode.Cancel:
                        break;
                    case ReturnCode.None:
                        break;
                }
            }
        }

        /// <summary>
        /// Base-class entry point. It resolves the definition's id through the reader and loads it
        /// with a new navigation entry.
        /// </summary>
        protected override void LoadFromDefinition(IAssemblyDefinition definition)
        {
            var id = Reader.GetId(definition);
            LoadFromDefinition(id);
        }
        #endregion
        #region Block operations
        /// <summary>
        /// Builds a block holding only the selected part. In the reader's data, every top-level
        /// part key except the part's own is removed. The kept part gets V3D set, and its Mov, Rot,
        /// Scal, Hvc, Xmir and Orig entries are removed. The method returns the scaled block name
        /// and the part's transformation, with its translation converted from the definition unit
        /// to the drawing unit. It returns null unless a single part is selected.
        /// </summary>
        public Tuple<string, Matrix3d> CreateBlockWithSelection()
        {
            if (!(CurrentPartVM is AssemblyPartVM partVM))
            {
                return null;
            }

            var asmData = Reader.GetData();
            object[] keys = null;
            asmData.getKeyList(ref keys);
            foreach (var key in keys)
            {
                // The empty key is left alone; every other string key is treated as a part name
                // and compared with the selected part.
                if (key is string k && k != string.Empty)
                {
                    var dataKey = new DataKey(k);
                    if (k == partVM.Model.Name)
                    {
                        DataHelper.SetValue(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.V3D), true);
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Mov));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Rot));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Scal));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Hvc));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Xmir));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Orig));
                    }
                    else
                    {
                        DataHelper.Remove(asmData, dataKey);
                    }
                }
            }

            asmData.set(DataKeys.EmptyObj, null);
            var id = CreateBlock(asmData, CurrentAssemblyVM.Model.DefinitionUnit);
            // For a slice plane, a marker circle and line are added to the block at identity. The
            // transaction is committed only when the id opens as a BlockTableRecord.
            if (partVM.Model is SlicePlaneDefinition)
            {
                using (var transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    if (transaction.GetObject(id, OpenMode.ForWrite) is BlockTableRecord block)
                    {
                        AddSlicePlaneToBlock(block, transaction, Matrix3d.kIdentity);
                        transaction.Commit();
                    }
                }
            }
            // CreateScaledBlock receives the unnamed block together with the definition unit and
            // the drawing unit, and returns the block name handed back to the caller.
            var blockName = BlockHelper.CreateScaledBlock(id, CurrentAssemblyVM.Model.DefinitionUnit, Main.acadUnitGet());
            var mtx = partVM.Transformation;
            ScaleTranslation(mtx, CurrentAssemblyVM.Model.DefinitionUnit, Main.acadUnitGet());
            return Tuple.Create(blockName, mtx);
        }

        /// <summary>
        /// Builds a block of everything except the selected part. The selected part's key is
        /// removed; every other part is kept with Union set to false and its Subtract and Section
        /// entries removed. Slice planes other than the selected one are drawn as markers at their
        /// own transformations, and a point at the origin is added. The method returns the scaled
        /// block name, or null unless a single part is selected.
        /// </summary>
        public string CreateBlockWithOutSelection()
        {
            if (!(CurrentPartVM is AssemblyPartVM partVM))
            {
                return null;
            }
            var asmData = Reader.GetData();
            object[] keys = null;
            asmData.getKeyList(ref keys);
            foreach (var key in keys)
            {
                if (key is string k && k != string.Empty)
                {
                    var dataKey = new DataKey(k);
                    if (k == partVM.Model.Name)
                    {
                        DataHelper.Remove(asmData, dataKey);
                    }
                    else
                    {
                        DataHelper.SetValue(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Union), false);
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Subtract));
                        DataHelper.Remove(asmData, Cpl_Net.DataKey.concat(dataKey, DataKeys.Section));
                    }
                }
            }

            asmData.set(DataKeys.EmptyObj, null);
            var id = CreateBlock(asmData, CurrentAssemblyVM.Model.DefinitionUnit);
            var sliceplanes = CurrentAssemblyVM.Model.Parts.OfType<SlicePlaneDefinition>().Where(slice => slice.Name != partVM.Model.Name);
            using (var transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                if (transaction.GetObject(id, OpenMode.ForWrite) is BlockTableRecord block)
                {
                    foreach (var sliplane in sliceplanes)
                    {
                        AddSlicePlaneToBlock(block, transaction, sliplane.Transformation);
                    }
                    var originPoint = new DBPoint(Autodesk.AutoCAD.Geometry.Point3d.Origin);
                    block.AppendEntity(originPoint);
                    transaction.AddNewlyCreatedDBObject(originPoint, true);
                    transaction.Commit();
                }
            }
            return BlockHelper.CreateScaledBlock(id, CurrentAssemblyVM.Model.DefinitionUnit, Main.acadUnitGet());
        }

        /// <summary>
        /// Draws a slice-plane marker: a circle of radius 10 in the XY plane and a line of length
        /// 10 along +Z, both built at the origin. AlignCoordinateSystem moves them from the world
        /// axes into the frame given by the matrix's axes and translation. With identity, the
        /// circle lies flat at the origin and the line ends at (0,0,10). The entities are added to
        /// the caller's transaction, and committing it is left to the caller.
        /// </summary>
        private void AddSlicePlaneToBlock(BlockTableRecord block, Transaction transaction, Matrix3d transformation) {
            var x = transformation.axis(0);
            var y = transformation.axis(1);
            var z = transformation.axis(2);
            var trans = transformation.translation();
            var toPlane = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(Autodesk.AutoCAD.Geometry.Point3d.Origin, Autodesk.AutoCAD.Geometry.Vector3d.XAxis, Autodesk.AutoCAD.Geometry.Vector3d.YAxis, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, new Autodesk.AutoCAD.Geometry.Point3d(trans.x, trans.y, trans.z), new Autodesk.AutoCAD.Geometry.Vector3d(x.x, x.y, x.z), new Autodesk.AutoCAD.Geometry.Vector3d(y.x, y.y, y.z), new Autodesk.AutoCAD.Geometry.Vector3d(z.x, z.y, z.z));
            var cir = new Autodesk.AutoCAD.DatabaseServices.Circle(Autodesk.AutoCAD.Geometry.Point3d.Origin, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, 10.0);
            var line = new Autodesk.AutoCAD.DatabaseServices.Line(Autodesk.AutoCAD.Geometry.Point3d.Origin, new Autodesk.AutoCAD.Geometry.Point3d(0,0,10));
            cir.TransformBy(toPlane);
            line.TransformBy(toPlane);
            block.AppendEntity(cir);
            block.AppendEntity(line);
            transaction.AddNewlyCreatedDBObject(cir, true);
            transaction.AddNewlyCreatedDBObject(line, true);
        }

        /// <summary>
        /// Builds the block of the whole assembly as edited.
        /// </summary>
        public ObjectId CreateBlock()
        {
            // Builds a block of the whole assembly from the reader's current data. An assembly
            // must be loaded for its definition unit.
            return CreateBlock(Reader.GetData(), CurrentAssemblyVM.Model.DefinitionUnit);
        }

        /// <summary>
        /// Writes the assembly data into a temporary Xrecord and creates an unnamed block, both in
        /// one committed transaction. Main.bgrSolid2 then fills the block from the record in the
        /// target unit, and the record is erased afterwards. The id returned is the block's.
        /// </summary>
        internal static ObjectId CreateBlock(DataItem asmData, lUnit target_unit)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                var xrId = CreateXRecord(asmData, trans, db);
                var blockId = BlockHelper.CreateUnnamedBlock(trans, db).Id;
                trans.Commit();

                Main.bgrSolid2(xrId, ACADScene.ToEname(blockId), target_unit);
                DeleteXRecord(xrId, db);
                return blockId;
            }
        }

        /// <summary>
        /// The Xrecord is added to the database without an owner and registered with the
        /// transaction. It is downgraded to read before the native pointer opens it read-write and
        /// stores the whole data item at its root (null key).
        /// </summary>
        internal static Ename CreateXRecord(DataItem data, Transaction transaction, Database db)
        {
            var record = new Xrecord();
            var id = db.AddDBObject(record);
            transaction.AddNewlyCreatedDBObject(record, true);
            record.DowngradeOpen();

            using (var dataPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, ACADScene.ToEname(id)))
            {
                dataPointer.set(null, data);
            }

            return ACADScene.ToEname(id);
        }

        /// <summary>
        /// Erases the temporary record in its own open-close transaction. An id that maps to
        /// ObjectId.Null is ignored. Any exception is logged and not rethrown, so CreateBlock still
        /// returns the block id.
        /// </summary>
        internal static void DeleteXRecord(Ename xrId, Database db)
        {
            var id = ACADScene.ToObjectId(xrId);
            if (id == ObjectId.Null)
            {
                return;
            }

            try
            {
                using (var transaction = db.TransactionManager.StartOpenCloseTransaction())
                {
                    if (transaction.GetObject(id, OpenMode.ForWrite) is Xrecord record)
                    {
                        record.Erase();
                    }
                    transaction.Commit();
                }
            }
            catch (System.Exception e)
            {
                ExceptionLogger.logException(e);
            }
        }
        #endregion
        #region Add part/occurance               
        /// <summary>
        /// Maps a part type to the tag passed to the native dialogs, and returns null for any other
        /// type. This is not the reverse of FromGenType: several tags map to ExtrusionDefinition,
        /// and SLICE and SCORD are never mapped back there.
        /// </summary>
        private string ToGenType(Type type)
        {
            if (type == typeof(ExtrusionDefinition))
            {
                return "EXTR";
            }

            if (type == typeof(StandardPartDefinition))
            {
                return "DIN";
            }

            if (type == typeof(DrillDefinition))
            {
                return "DRILL";
            }

            if (type == typeof(ScrewedJointDefinition))
            {
                return "SCORD";
            }

            if (type == typeof(SlicePlaneDefinition))
            {
                return "SLICE";
            }

            return null;
        }

        /// <summary>
        /// Decides which part type an entity's tag becomes. Extrusion-like tags give
        /// ExtrusionDefinition. DIN depends on the first stack entry: BAR gives an extrusion, PIECE
        /// a standard part and anything else null. DRILL gives a drill and the assembly tag a
        /// compound occurrence. Every other tag gives null, which AddParts either skips or counts
        /// as unsupported. Example: DIN with PIECE yields StandardPartDefinition.
        /// </summary>
        private Type FromGenType(string genType, string subType)
        {
            switch (genType)
            {
                case "BAR":
                case "EXTR":
                case "DICHT":
                case "KLOTZ":
                case "HLBZ":
                case "REGION":
                    return typeof(ExtrusionDefinition);
                case "OUTLINE":
                    return typeof(ExtrusionDefinition);
                case "DIN":
                    if (subType == "BAR")
                    {
                        return typeof(ExtrusionDefinition);
                    }
                    if (subType == "PIECE")
                    {
                        return typeof(StandardPartDefinition);
                    }
                    break;
                case "DRILL":
                    return typeof(DrillDefinition);
                case _StringBgr:
                    return typeof(CompoundOccurence);
            }

            return null;
        }

        /// <summary>
        /// Maps a region type to the tag sent to the object dialog when an extrusion switches
        /// region. Profile and unlisted values give null.
        /// </summary>
        private string ToGenType(ExtrusionDefinition.RegionType regionType)
        {
            switch (regionType)
            {
                case ExtrusionDefinition.RegionType.Flat:
                    return "DICHT";
                case ExtrusionDefinition.RegionType.Block:
                    return "KLOTZ";
                case ExtrusionDefinition.RegionType.Norm:
                    return "DIN";
                case ExtrusionDefinition.RegionType.HalfTimberFrame:
                    return "HLBZ";
                case ExtrusionDefinition.RegionType.Outline:
                    return "OUTLINE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creates a part of type T through the reader, asking the user for data where needed.
        /// Extrusions and slice planes are created without data. Screwed joints open the joint
        /// dialog. Standard parts open the object dialog with stack PIECE. Other types open it with
        /// a blank item holding only their tag. The method returns null when a dialog is cancelled,
        /// and copyFrom is passed to the reader in every case.
        /// </summary>
        protected override IPartDefinition CreatePart<T>(IComponentDefinition copyFrom = null)
        {
            IPartDefinition part = null;

            var type = typeof(T);
            if (type == typeof(ExtrusionDefinition))
            {
                part = Reader.AddPart(type, null, copyFrom) as T;
            }
            else if (type == typeof(SlicePlaneDefinition))
            {
                part = Reader.AddPart(type, null, copyFrom) as T;
            }
            else if (type == typeof(ScrewedJointDefinition))
            {
                var scordData = CallScrewedJointEditDlg(null);
                if (scordData != null)
                {
                    part = Reader.AddPart(type, scordData, copyFrom) as T;
                }
            }
            else if (type == typeof(StandardPartDefinition))
            {
                var data = CreateBlankData(type);
                // PIECE as the first stack entry is the subtype that FromGenType turns into a
                // standard part when it reads data back.
                data.set(DataKeys.Stack, new string[] { "PIECE" });
                var standardPartData = CallStandardPartDlg(data, out var isScord);
                if (standardPartData != null)
                {
                    if (isScord)
                    {
                        // The dialog can turn a standard part into a screwed joint. The reader
                        // then creates a ScrewedJointDefinition, and that is returned even though
                        // it is not a T.
                        part = Reader.AddPart(typeof(ScrewedJointDefinition), standardPartData, copyFrom) as ScrewedJointDefinition;
                    }
                    else
                    {
                        part = Reader.AddPart(type, standardPartData, copyFrom) as T;
                    }
                }
            }
            else
            {
                var data = CreateBlankData(type);
                var otherData = CallObjectEditDlg(data);
                if (otherData != null)
                {
                    part = Reader.AddPart(type, otherData, copyFrom) as T;
                }
            }

            return part;

            // Local helper that builds a data item holding only the type tag. For types ToGenType
            // does not know, that tag is null.
            DataItem CreateBlankData(Type partType)
            {
                var genType = ToGenType(partType);

                var dataItem = new DataItem();
                DataHelper.SetValue(dataItem, DataKeys.Type, genType);
                return dataItem;
            }
        }

        /// <summary>
        /// Picks the definition to reference. When an occurrence is copied, its definition id is
        /// reused; otherwise the user selects one. A null or empty id, a definition containing the
        /// current assembly, or an unsupported definition yields default(T). In the last two cases
        /// TryCreateReferenceDefinition has already set ErrorMessage.
        /// </summary>
        protected override T CreateOccurence<T>(IComponentDefinition copyFrom = null)
        {
            Ename id;
            if (copyFrom != null)
            {
                if (copyFrom is AssemblyOccurence occurence)
                {
                    id = Reader.GetId(occurence.AssemblyDefinition);
                }
                else
                {
                    id = SelectAssemblyDefinitionId(null);
                }
            }
            else
            {
                id = SelectAssemblyDefinitionId(null);
            }

            if (Ename.isNullOrEmpty(id))
            {
                return default(T);
            }

            if (!TryCreateReferenceDefinition(id, out _))
            {
                return default(T);
            }

            var type = typeof(T);
            return Reader.AddOccurence(type, id, copyFrom) as T;
        }

        /// <summary>
        /// Opens the native object-edit dialog on genData, owned by the editor window, and returns
        /// its result; the dialog returns null when cancelled. Null input gives null without
        /// opening the dialog.
        /// </summary>
        private DataItem CallObjectEditDlg(DataItem genData)
        {
            if (genData == null)
            {
                return null;
            }


            return Ath_Net.LspFcn.athObjEdit(genData, 1, WindowHandle);
        }

        /// <summary>
        /// Gets the SCORD or other edit object from Main.editObj. When the first call fails, it is
        /// repeated with the extra true argument. The screwed-joint code writes into this object
        /// and reads it back.
        /// </summary>
        private Ename GetEditObject(string type)
        {
            Ename editObject = null;
            if (!Main.editObj(ref editObject, type))
            {
                Main.editObj(ref editObject, type, true);
            }

            return editObject;
        }

        /// <summary>
        /// Runs the object dialog, then asks Main.normScordp whether the result describes a screwed
        /// joint. If it does, the joint data is converted through the SCORD edit object and brought
        /// into the assembly's definition unit; otherwise the dialog data is returned unchanged.
        /// isScord stays false when the dialog is cancelled.
        /// </summary>
        private DataItem CallStandardPartDlg(DataItem genData, out bool isScord)
        {
            isScord = false;
            if (genData == null)
            {
                return null;
            }

            var res = CallObjectEditDlg(genData);
            if (res == null)
            {
                return null;
            }

            var keys = new string[0];
            isScord = Main.normScordp(res, ref keys);
            if (isScord)
            {
                var scordEditObject = GetEditObject("SCORD");
                var scordData = Main.normScord(res, true);
                DataItem orig = null;
                using (var ptr = DtaFilePointer.open(DtaType.ObjectExpr,
                    DtaFilePointer.kReadWrite, scordEditObject))
                {
                    // The object's original content is kept here and written back in a second
                    // pointer, which is opened after bgrScordFromObj has read the converted data.
                    orig = ptr.get(null);
                    // Control data (temporarily)
                    ptr.set(null, scordData);
                }
                scordData = Main.bgrScordFromObj(scordEditObject);
                using (var ptr = DtaFilePointer.open(DtaType.ObjectExpr,
                    DtaFilePointer.kReadWrite, scordEditObject))
                {
                    // Restore original block content
                    ptr.set(null, orig);
                }

                // Apply unit conversion control data
                Main.normScordUnitConvert(scordData, CurrentAssemblyVM.Model.DefinitionUnit);
                return scordData;
            }

            return res;
        }

        /// <summary>
        /// Edits a screwed joint through the SCORD edit object. Existing data is written into it
        /// first; a new joint passes null and skips that step. The modal dialog then edits the
        /// object, and on OK its data is read back and converted to the definition unit.
        /// Dlg.stackPush and Dlg.stackPop bracket the dialog with the editor window. Any result
        /// other than OK gives null.
        /// </summary>
        private DataItem CallScrewedJointEditDlg(DataItem oldData)
        {
            var scordEditObject = GetEditObject("SCORD");
            if (oldData != null)
            {
                Main.bgrScordToObj(oldData, scordEditObject);
            }

            Dlg.stackPush(WindowHandle);
            using var dlg = new Ath_CSharp.Dialoge.ScordDlg();
            var dialogResult = dlg.ShowDialog();
            Dlg.stackPop();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }

            var data = Main.bgrScordFromObj(scordEditObject);
            // Apply unit conversion control data
            Main.normScordUnitConvert(data, CurrentAssemblyVM.Model.DefinitionUnit);
            return data;
        }

        /// <summary>
        /// Opens the library selection for assemblies, with the old definition's id preselected
        /// when one is given. Callers treat a null or empty result as no choice.
        /// </summary>
        private Ename SelectAssemblyDefinitionId(IAssemblyDefinition oldDefinition)
        {
            Ename idOldDefinition = null;
            if (oldDefinition != null)
            {
                idOldDefinition = Reader.GetId(oldDefinition);
            }
            return Ath_Net.LspDlg.ObjSelect(_StringBgr, idOldDefinition, WindowHandle.ToInt64());
        }

        /// <summary>
        /// Checks a definition before it is referenced. It is read with true as ReadFrom's second
        /// argument. A definition that contains the current assembly is rejected, because the
        /// assembly would then contain itself. An unsupported assembly becomes an ErrorMessage
        /// instead of a dialog. definition stays null when the id is null or empty.
        /// </summary>
        private bool TryCreateReferenceDefinition(Ename id, out AssemblyDefinition definition)
        {
            definition = null;
            if (Ename.isNullOrEmpty(id))
            {
                return false;
            }

            try
            {
                definition = Reader.ReadFrom(id, true);
                if (definition.Contains(CurrentAssemblyVM.Model))
                {
                    ErrorMessage = _MessageLoopDetected;
                    return false;
                }
            }
            catch (AssemblyNotSupportedException e)
            {
                ErrorMessage = GetMessage(e.Reason);
                return false;
            }
            return true;
        }
        #endregion
        #region Edit operations
        protected override void SetRegionType(ExtrusionVM extrusionVM, ExtrusionDefinition.RegionType regionType)
        {
            // The previous region is kept so that a cancelled pick or dialog can put it back on
            // the view model.
            var current = extrusionVM.Region;
            // Profile asks the user to pick contours in the drawing. The other listed types open
            // the object dialog with their tag, and Norm also gets stack BAR. Region types not
            // listed only have the value set. After a successful edit, the part data is replaced
            // and the model saved before the region is set and refreshed.
            switch (regionType)
            {
                case ExtrusionDefinition.RegionType.Profile:
                    var contour = SelectContours();
                    if (contour == null)
                    {
                        extrusionVM.Region = current;
                        return;
                    }

                    Reader.SetPartRegion(extrusionVM.Model, contour);
                    SaveModel(extrusionVM.Model);
                    break;
                case ExtrusionDefinition.RegionType.Flat:
                case ExtrusionDefinition.RegionType.Block:
                case ExtrusionDefinition.RegionType.Norm:
                case ExtrusionDefinition.RegionType.Outline:
                case ExtrusionDefinition.RegionType.HalfTimberFrame:
                    var genType = ToGenType(regionType);

                    var data = new DataItem();
                    DataHelper.SetValue(data, DataKeys.Type, genType);
                    if (regionType == ExtrusionDefinition.RegionType.Norm)
                    {
                        // BAR as the stack entry matches FromGenType, which maps DIN with a BAR
                        // subtype to an extrusion.
                        data.set(DataKeys.Stack, new string[] { "BAR" });
                    }
                    var otherData = Ath_Net.LspFcn.athObjEdit(data, 1, WindowHandle);
                    if (otherData == null)
                    {
                        extrusionVM.Region = current;
                        return;
                    }

                    Reader.SetPartGenData(extrusionVM.Model, otherData);
                    SaveModel(extrusionVM.Model);
                    break;
            }

            extrusionVM.Region = regionType;
            extrusionVM.Refresh();
        }

        /// <summary>
        /// Lets the user pick contour entities and a base point, then builds one vertex list from
        /// them. The list is moved so the base point becomes the origin and scaled from the
        /// document unit to the definition unit. It returns null when picking is cancelled, no
        /// point is given or no usable vertices remain. Example: base point (100,50) and factor 0.1
        /// turn a vertex at (120,50) into (2,0).
        /// </summary>
        private Vertex2Array SelectContours()
        {
            Vertex2Array res = null;
            this.ExecuteWithUserInteraction(() =>
            {
                using (var context = new EmbeddedInputContext())
                {
                    context.Enable();
                    
                    var scene = new ACADScene(Application.DocumentManager.MdiActiveDocument);
                    // Prompts start with a newline so they begin on a new command line.
                    var entities = scene.SelectEntities("\n" + _MessageSelectContours, HelpAction, out _, SelectionFilterType.Contour);

                    if (entities == null || entities.Count <= 0)
                    {
                        return;
                    }

                    var basePoint = scene.SelectPoint("\n" + _MessageSelectPartBasePoint, HelpAction, out _);
                    if (basePoint == null)
                    {
                        return;
                    }

                    var vl = new Vertex2Array();
                    foreach (var entity in entities)
                    {
                        var vertexArray = Main.gEVl(entity);
                        // Entities whose vertex list fails Main.gVlChk are left out without a
                        // message.
                        if (Main.gVlChk(vertexArray))
                        {
                            vl.append(vertexArray);
                        }
                    }

                    var toParm = basePoint.asVector().scale(-1);
                    vl.move(toParm);

                    var fact = 1.0;
                    Main.acad_unit_cv(ref fact, DocumentSettingsVM.Instance.Unit, CurrentAssemblyVM.Model.DefinitionUnit);
                    var mtx = new Matrix3d();
                    mtx.setToScaling(fact);
                    vl.transformBy(mtx);

                    if (vl.len() > 0)
                    {
                        res = vl;
                    }
                }
            });

            return res;
        }

        /// <summary>
        /// Edits one part, or every part of a multi-selection, with a single dialog. The first
        /// selected part decides which kind of edit runs, and the result is applied to every
        /// selected part of the matching kind. After a successful edit the model is saved as
        /// changed and each part refreshed. A missing component type, an empty selection or a
        /// cancelled dialog returns with nothing changed.
        /// </summary>
        protected override void EditComponent(IAssemblyPartVM partVM)
        {
            if (partVM.ComponentType == null)
            {
                return;
            }

            ICollection<AssemblyPartVM> parts;
            if (partVM is AssemblyPartVM singlePartVM)
            {
                parts = new List<AssemblyPartVM> { singlePartVM };
            } else if (partVM is MultiAssemblyPartVM multiPartVM)
            {
                parts = multiPartVM.Parts;
            }
            else
            {
                return;
            }
            if (parts == null || parts.Count < 1)
            {
                return;
            }

            switch (parts.First())
            {
                case AssemblyOccurrenceVM occurrenceVM:
                    // The first occurrence's current definition is preselected. The choice is
                    // checked against self-containment before every selected occurrence gets the
                    // new reference.
                    var id = SelectAssemblyDefinitionId(occurrenceVM.Model.AssemblyDefinition);
                    if (Ename.isNullOrEmpty(id))
                    {
                        return;
                    }

                    if (!TryCreateReferenceDefinition(id, out var definition))
                    {
                        return;
                    }

                    foreach (var assemblyOccurrenceVM in parts.OfType<AssemblyOccurrenceVM>())
                    {
                        assemblyOccurrenceVM.SetReference(definition);
                    }
                    break;
                case ExtrusionVM extrusionVM when extrusionVM.Region == ExtrusionDefinition.RegionType.Profile:
                    // Contours are picked again, and the same contour is set on every selected
                    // extrusion.
                    var contour = SelectContours();
                    if (contour == null)
                    {
                        return;
                    }

                    foreach (var e in parts.OfType<ExtrusionVM>())
                    {
                        Reader.SetPartRegion(e.Model, contour);
                    }
                    break;
                case var part when part.IsScrewedJoint:
                    // The first joint's data fills the joint dialog, and the result is written to
                    // every selected part that is a screwed joint.
                    var scordData = Reader.GetPartGenData(part.Model as IPartDefinition);
                    var scordResult = CallScrewedJointEditDlg(scordData);
                    if (scordResult == null)
                    {
                        return;
                    }

                    foreach (var assemblyPartVM in parts.OfType<AssemblyPartVM>().Where(p => p.IsScrewedJoint))
                    {
                        Reader.SetPartGenData(assemblyPartVM.Model as ScrewedJointDefinition, scordResult);
                    }

                    break;
                case var part when part.IsStandardPart:
                    // If the dialog turns the data into a screwed joint, each selected part is
                    // replaced by a new joint, created with the old model as copy source, and the
                    // selection ends on the last replacement. Otherwise the new data is set on
                    // every selected part.
                    var standardData = Reader.GetPartGenData(part.Model as IPartDefinition);
                    var otherResult = CallStandardPartDlg(standardData, out var isScord);
                    if (otherResult == null)
                    {
                        return;
                    }

                    foreach (var assemblyPartVM in parts)
                    {
                        if (isScord)
                        {
                            var def = Reader.AddPart(typeof(ScrewedJointDefinition), otherResult, assemblyPartVM.Model);
                            if (def != null)
                            {
                                var vm = CurrentAssemblyVM.ReplacePart(assemblyPartVM, def);
                                SetSelection(vm);
                            }
                        }
                        else
                        {
                            Reader.SetPartGenData(assemblyPartVM.Model as IPartDefinition, otherResult);
                        }
                    }

                    break;
                default:
                    // For any other part, the first part's generator data fills the object dialog
                    // and the result is written to every selected part.
                    var oldData = Reader.GetPartGenData(parts.First().Model as IPartDefinition);
                    var otherData = CallObjectEditDlg(oldData);
                    if (otherData == null)
                    {
                        return;
                    }

                    foreach (var assemblyPartVM in parts)
                    {
                        Reader.SetPartGenData(assemblyPartVM.Model as IPartDefinition, otherData);
                    }

                    break;
            }

            SaveModel(true);
            foreach (var part in parts)
            {
                part.Refresh();
            }
        }

        /// <summary>
        /// Shows the item-number dialog on data holding the label, type tag and current order. It
        /// returns true with the new number when the user accepts.
        /// </summary>
        private bool CallItemNumberDlg(DataItem data, out string itemNumber)
        {
            return Ath_CSharp.Dialoge.ObjOrderNewDlg.ShowDialog(data, out itemNumber);
        }

        protected override void EditItemNumber(AssemblyVM assemblyVM)
        {
            // The assembly itself has no generator data, so the dialog data is built from its
            // label, the assembly tag and its current item number.
            var data = new DataItem();
            DataHelper.SetValue(data, DataKeys.Label, assemblyVM.Model.ToFormattedLabel());
            DataHelper.SetValue(data, DataKeys.Type, _StringBgr);
            DataHelper.SetValue(data, DataKeys.Order, assemblyVM.Model.ItemNumber);

            if (CallItemNumberDlg(data, out var result))
            {
                assemblyVM.ItemNumber = result;
            }
        }

        protected override void EditItemNumber(AssemblyPartVM partVM)
        {
            // A disabled item number cannot be edited.
            if (!partVM.ItemNumber.IsEnabled)
            {
                return;
            }

            DataItem data;
            // Slice planes and extrusions get a small item built from label, tag and current
            // number. Other parts pass their full generator data from the reader.
            if (partVM.Model is SlicePlaneDefinition || partVM.Model is ExtrusionDefinition)
            {
                data = new DataItem();
                DataHelper.SetValue(data, DataKeys.Label, partVM.Model.ToFormattedLabel());
                DataHelper.SetValue(data, DataKeys.Type, ToGenType(partVM.Model.GetType()));
                DataHelper.SetValue(data, DataKeys.Order, partVM.Model.ItemNumber);
            }
            else
            {
                data = Reader.GetPartGenData(partVM.Model as IPartDefinition);
            }

            if (CallItemNumberDlg(data, out var result))
            {
                partVM.ItemNumber.Value = result;
            }
        }
        #endregion
        #region Add part/occurrence
        /// <summary>
        /// Entities are sorted by kind. Screwed joints, assemblies and bars also claim their member
        /// entities through ignore, so those are not added twice. Loose 2D geometry is collected
        /// and turned into regions at the end. unsupportedCount counts entities that cannot be used.
        /// </summary>
        protected override ICollection<AssemblyPartVM> AddParts()
        {
            // Picking runs inside ExecuteWithUserInteraction, and entities, basePoint and error
            // are set from the lambda. A failed entity selection returns before the point prompt,
            // leaving basePoint null.
            ICollection<Ename> entities = null;
            Point3d basePoint = null;
            var error = Scene3DErrorCode.NoError;

            this.ExecuteWithUserInteraction(() =>
            {
                var scene = new ACADScene(Application.DocumentManager.MdiActiveDocument);
                entities =
                    scene.SelectEntities(_MessageSelectObjects, HelpAction, out error,
                        SelectionFilterType.Parts);
                if (error != Scene3DErrorCode.NoError || entities.Count <= 0)
                {
                    return;
                }

                basePoint = scene.SelectPoint(_MessageSelectBasePoint, HelpAction, out error);
            });

            // Any error, no entities or no base point cancels the operation and returns null
            // before anything is added.
            if (error != Scene3DErrorCode.NoError || entities == null || basePoint == null)
            {
                return null;
            }

            var partVMCollection = new List<AssemblyPartVM>();
            uint unsupportedCount = 0;
            // Geometry is moved so the picked base point becomes the assembly origin; base point
            // (100,200,0) gives a translation of (-100,-200,0). mtxScale converts drawing units to
            // the definition unit and is applied here only to loose 2D geometry. Other parts have
            // their translation scaled by ScaleTranslation instead.
            var vector3d = Point3d.kOrigin.subtract(basePoint);
            var mtxTranslation = new Matrix3d();
            mtxTranslation.setToTranslation(vector3d);
            var factor = 1.0;
            var unit = Main.acadUnitGet();
            Main.acad_unit_cv(ref factor, unit, CurrentAssemblyVM.Model.DefinitionUnit);
            var mtxScale = new Matrix3d();
            mtxScale.setToScaling(factor);

            // lines collects loose 2D geometry, which is turned into regions after the loop.
            // ignore holds member entities already taken by a screwed joint or assembly, so they
            // are not added a second time when they were also selected.
            var lines = new Vertex2Array();
            var ignore = new List<Ename>();

            // Preview updates and model writes stay off during the loop. The flag is reset after
            // it, followed by one SaveModel(true) and a preview refresh.
            DisableUpdate = true;
            foreach (var entity in entities)
            {
                if (ignore.Contains(entity))
                {
                    continue;
                }

                // The entity's GEN data is read and the pointer closed at once. dataItem is null
                // for plain geometry, which then falls through to the last branch.
                var dtaFilePointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, entity);
                var dataItem = dtaFilePointer.get("GEN");
                DtaFilePointer.close(ref dtaFilePointer);

                // The view direction stored in the GEN data chooses the rotation applied to the
                // part below.
                var sourceView = GetViewDirection(dataItem);

                // Screwed joints, assemblies, bars, panels and norm bars are checked before the
                // generic GEN-data branch. An entity that passes one of these checks is therefore
                // never read as a plain part.
                Ename ename = default;
                // Main.scordType also returns the joint's base entity in ename, and that base is
                // read instead of the picked entity.
                if (Main.scordType(entity, ref ename))
                {
                    var scordDefinition = ReadScrewedJointData(ename, mtxTranslation, sourceView, out var scordEntities);
                    if (scordDefinition != null)
                    {
                        var partVM = CurrentAssemblyVM.AddPart(scordDefinition);
                        partVMCollection.Add(partVM);
                        ignore.AddRange(scordEntities);
                    }
                    else
                    {
                        unsupportedCount++;
                    }
                }
                else if (Main.bgrType(entity))
                {
                    // An assembly reference carries the referenced definition id under Bgr.
                    // ReadAssemblyData validates that definition and returns the member entities
                    // to ignore.
                    DataHelper.TryGetValue(dataItem, DataKeys.Bgr, out Ename id);
                    var assemblyOccurance = ReadAssemblyData(entity, id, mtxTranslation, out var asmEntities);
                    if (assemblyOccurance != null)
                    {
                        var vm = CurrentAssemblyVM.AddOccurence(assemblyOccurance);
                        partVMCollection.Add(vm);
                        ignore.AddRange(asmEntities);
                    }
                    else
                    {
                        unsupportedCount++;
                    }
                }
                else if (Main.barType(entity))
                {
                    // A bar references its bar definition through Name. Its extrusion is added
                    // together with any slice planes stored at its ends.
                    DataHelper.TryGetValue(dataItem, DataKeys.Name, out Ename id);
                    var barData = ReadBarData(entity, id, mtxTranslation);
                    if (barData != null)
                    {
                        var partVM = CurrentAssemblyVM.AddPart(barData.Item1);
                        partVMCollection.Add(partVM);
                        if (barData.Item2 != null)
                        {
                            foreach (var slice in barData.Item2)
                            {
                                var vm = CurrentAssemblyVM.AddPart(slice);
                                partVMCollection.Add(vm);
                            }
                        }
                    }
                    else
                    {
                        unsupportedCount++;
                    }
                }
                else if (Main.panelType(entity))
                {
                    // Panels are recognised but always counted as unsupported.
                    unsupportedCount++;
                }
                else if (Main.normBarType(entity))
                {
                    // Norm bars need GEN data with a view direction and are counted as unsupported
                    // without them. Tags that FromGenType cannot map as BAR are skipped without
                    // being counted.
                    if (dataItem == null || !sourceView.HasValue)
                    {
                        unsupportedCount++;
                        continue;
                    }

                    DataHelper.TryGetValue(dataItem, DataKeys.Type, out string genType);
                    if (FromGenType(genType, "BAR") == null)
                    {
                        continue;
                    }

                    if (genType == "REGION")
                    {
                        // For REGION, the GEN data is replaced by region data read from the
                        // referenced object or from the entity's XR data and converted to the
                        // definition unit.
                        dataItem = CreateRegionData(entity, dataItem);
                        if (dataItem == null)
                        {
                            unsupportedCount++;
                            continue;
                        }
                    }

                    var barData = ReadNormBarData(entity, dataItem, sourceView.Value, mtxTranslation);
                    if (barData != null)
                    {
                        var partVM = CurrentAssemblyVM.AddPart(barData.Item1);
                        partVMCollection.Add(partVM);
                        if (barData.Item2 != null)
                        {
                            foreach (var slice in barData.Item2)
                            {
                                var vm = CurrentAssemblyVM.AddPart(slice);
                                partVMCollection.Add(vm);
                            }
                        }
                    }
                    else
                    {
                        unsupportedCount++;
                    }
                }
                else if (dataItem != null)
                {
                    DataHelper.TryGetValue(dataItem, DataKeys.Type, out string genType);
                    var subType = default(string);
                    // For DIN, the first STACK entry tells bars from pieces in FromGenType.
                    if (genType == "DIN")
                    {
                        string[] stack = null;
                        dataItem.get("STACK", ref stack);
                        if (stack != null && stack.Length > 0)
                        {
                            subType = stack[0];
                        }
                    }
                    var type = FromGenType(genType, subType);
                    if (type == null)
                    {
                        unsupportedCount++;
                        continue;
                    }

                    if (genType == "REGION")
                    {
                        dataItem = CreateRegionData(entity, dataItem);
                        if (dataItem == null)
                        {
                            unsupportedCount++;
                            continue;
                        }
                    }

                    var definition = Reader.AddPart(type, dataItem);
                    if (definition != null)
                    {
                        Matrix3d toView;
                        // Extrusions built from a profile tag, meaning anything but EXTR, get the
                        // profile rotation for their source view, and for the Right view the
                        // length is negated. All other parts use the view transformation with
                        // correction.
                        if (definition is ExtrusionDefinition extrusionDefinition && genType != "EXTR")
                        {
                            if (sourceView == ViewDirection.Right)
                            {
                                extrusionDefinition.Length = -extrusionDefinition.Length;
                            }
                            toView = GetProfileTransformation(sourceView);
                        }
                        else
                        {
                            toView = GetTransformation(sourceView, true);
                        }
                        var localTransformation = Main.gEMtx(entity);
                        // The matrix is the product of the base-point translation, the entity's
                        // own transformation and the view transformation. Its translation is then
                        // converted to the definition unit.
                        var mtx = mtxTranslation.multiply(localTransformation).multiply(toView);
                        ScaleTranslation(mtx);
                        definition.SetTransformation(mtx);
                        var partVM = CurrentAssemblyVM.AddPart(definition);
                        partVMCollection.Add(partVM);
                    }
                }
                else
                {
                    // Entities without GEN data add their vertices as 2D geometry when Main.gVlChk
                    // accepts them. All others are counted as unsupported.
                    var posVertexArray = Main.gEVl(entity);
                    if (Main.gVlChk(posVertexArray))
                    {
                        Main.g2d(ref posVertexArray);
                        lines.append(posVertexArray);
                    }
                    else
                    {
                        unsupportedCount++;
                    }
                }
            }

            // Main.gVllRegions turns the collected lines into regions, and each region becomes one
            // extrusion. Its vertices are moved by the base point and scaled, then shifted so the
            // bottom middle of its extents lies at the origin. That offset is kept as the part's
            // translation. Example: x 10..30 and y 5..9 give (20,5), so the vertices move by
            // (-20,-5) and the part is placed at (20,5).
            var regionVA = Main.gVllRegions(lines);
            if (regionVA?.len() > 0)
            {
                for (var index = 0; index < regionVA.len(); ++index)
                {
                    var ext = regionVA.getVertex2Array(index);
                    ext.transformBy(mtxTranslation);
                    var min = new Point3d();
                    var max = new Point3d();
                    ext.transformBy(mtxScale);
                    ext.extents(ref min, ref max);

                    var toOrigin = new Point3d(min.x + (max.x - min.x) * 0.5, min.y).asVector();
                    ext.move(new Vector3d(toOrigin).scale(-1));
                    var mtx = new Matrix3d();
                    mtx.setToTranslation(toOrigin);
                    
                    var dataItem = new DataItem();
                    dataItem.set(DataKeys.Region, new Vertex3Array(ext));
                    var definition = Reader.AddPart(typeof(ExtrusionDefinition), dataItem);
                    // The translation is set only when the reader returns an extrusion.
                    if (definition is ExtrusionDefinition extrusion)
                    {
                        extrusion.SetTransformation(mtx);
                    }
                    var partVM = CurrentAssemblyVM.AddPart(definition);
                    partVMCollection.Add(partVM);
                }
            }

            DisableUpdate = false;

            SaveModel(true);
            InvalidatePreview();

            try
            {
                // The messages report counts, so 2 unusable and 3 added entities give both
                // messages. A FormatException from invalid placeholder text in a message is logged
                // and both messages are cleared.
                ErrorMessage = unsupportedCount > 0 ? string.Format(_MessageObjectsNotSupported, unsupportedCount) : null;
                InfoMessage = partVMCollection.Count > 0 ? string.Format(_MessageObjectsAdded, partVMCollection.Count) : null;
            }
            catch (FormatException ex)
            {
                ExceptionLogger.logException(ex);
                ErrorMessage = null;
                InfoMessage = null;
            }

            // The list holds every view model added, including the slice planes added with bars.
            return partVMCollection;
        }

        /// <summary>
        /// Builds extrusion data for a REGION entity. The REG contour comes from the object named
        /// in the GEN data, or else from the entity's XR data. The source unit is the stored
        /// Empty.Insunit if present, then the GEN Insunit, then the drawing insertion unit. Regions
        /// are rescaled to the definition unit when the units differ. Label, order and material are
        /// copied when present. The method returns null without region data.
        /// </summary>
        private DataItem CreateRegionData(Ename id, DataItem genData)
        {
            if (!DataHelper.TryGetValue(genData, DataKeys.Insunit, out lUnit insUnit))
            {
                insUnit = Main.acad_insunit();
            }

            DataItem regionData;
            if (DataHelper.TryGetValue(genData, DataKeys.Name, out Ename referenceId))
            {
                using (var dataPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, referenceId))
                {
                    regionData = dataPointer.get("REG");
                    if (DataHelper.TryGetValue(dataPointer, Cpl_Net.DataKey.concat(DataKeys.Empty, DataKeys.Insunit), out lUnit value))
                    {
                        insUnit = value;
                    }
                }
            }
            else
            {
                using (var insertPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, id, "XR"))
                {
                    regionData = insertPointer.get("REG");
                    if (DataHelper.TryGetValue(insertPointer, Cpl_Net.DataKey.concat(DataKeys.Empty, DataKeys.Insunit), out lUnit value))
                    {
                        insUnit = value;
                    }
                }
            }

            if (regionData == null)
            {
                return null;
            }


            var vl_gen = Main.gVllRegions(Main.regionVll(regionData));
            var unit = CurrentAssemblyVM.Model.DefinitionUnit;
            if (unit != insUnit)
            {
                var fact = 1.0;
                Main.acad_unit_cv(ref fact, insUnit, unit);
                var mtx = new Matrix3d();
                mtx.setToScaling(fact);
                vl_gen.transformBy(mtx);
            }

            var result = new DataItem();
            if (DataHelper.TryGetValue(genData, DataKeys.Label, out string label))
            {
                DataHelper.SetValue(result, DataKeys.Label, label);
            }
            if (DataHelper.TryGetValue(genData, DataKeys.Order, out string order))
            {
                DataHelper.SetValue(result, DataKeys.Order, order);
            }
            if (DataHelper.TryGetValue(genData, DataKeys.Mat, out string material))
            {
                DataHelper.SetValue(result, DataKeys.Mat, material);
            }
            DataHelper.SetValue(result, DataKeys.Insunit, insUnit);
            result.set(DataKeys.Region, vl_gen);

            return result;
        }

        /// <summary>
        /// Left and Right source views give null. When the entity can be measured, its length is
        /// converted from the drawing insertion unit to the unit in the GEN data and written as
        /// Len. Otherwise the GEN data keeps its own length.
        /// </summary>
        private Tuple<ExtrusionDefinition, List<SlicePlaneDefinition>> ReadNormBarData(Ename id, DataItem genData, ViewDirection sourceView, Matrix3d mtxTranslation)
        {
            if (sourceView == ViewDirection.Left || sourceView == ViewDirection.Right)
            {
                return null;
            }

            if (TryGetBarMeasures(id, out var length, out var startPoint, out var endPoint, out var mtxSliceOffset))
            {
                if (DataHelper.TryGetValue(genData, DataKeys.Insunit, out lUnit unit))
                {
                    Main.acad_unit_cv(ref length, Main.acad_insunit(), unit);
                }
                DataHelper.SetValue(genData, DataKeys.Len, length);
            }

            if (!(Reader.AddPart(typeof(ExtrusionDefinition), genData) is ExtrusionDefinition extrusion))
            {
                return null;
            }

            var toSource = GetProfileTransformation(sourceView);
            var localTransformation = Main.gEMtx(id);

            // The product is the base-point translation, the slice offset (identity when not
            // measured), the entity transformation and the profile rotation for the view. The
            // translation is then converted to the definition unit. Slice planes at the bar ends
            // are read relative to the measured start and end points.
            var mtx = mtxTranslation.multiply(mtxSliceOffset ?? Matrix3d.kIdentity).multiply(localTransformation).multiply(toSource);
            ScaleTranslation(mtx);
            extrusion.SetTransformation(mtx);

            var sliceData = ReadSliceData(id, startPoint, endPoint, localTransformation, mtxTranslation);
            return Tuple.Create(extrusion, sliceData);
        }

        /// <summary>
        /// Only ATH_BAR and ATH_VERTEX objects are measured. The start and end points (group codes
        /// 10 and 11) are moved into object space and added to the entity's extents. length is the
        /// X span of those extents, and mtxSliceOffset shifts from the start to the minimum X,
        /// oriented by the entity matrix. Example: extents X -5..95 with start X 0 give length 100
        /// and an offset of -5. Without extents the method returns false with default outputs.
        /// </summary>
        private bool TryGetBarMeasures(Ename id, out double length, out Point3d startPoint, out Point3d endPoint, out Matrix3d mtxSliceOffset)
        {
            length = 0;
            startPoint = null;
            endPoint = null;
            mtxSliceOffset = null;

            var type = string.Empty;
            Main.objectType(id, ref type);

            if (type != "ATH_BAR" && type != "ATH_VERTEX")
            {
                return false;
            }

            var cadStartPoint = Autodesk.AutoCAD.Geometry.Point3d.Origin;
            var cadEndPoint = Autodesk.AutoCAD.Geometry.Point3d.Origin;
            var adsObjId = new AdsName
            {
                name1 = id.e0,
                name2 = id.e1
            };

            using var values = new ResultBuffer();
            // With true, the ResultBuffer takes ownership of the chain returned by acdbEntGet, so
            // disposing of values frees it.
            Interop.AttachUnmanagedObject(values, acdbEntGet(ref adsObjId), true);
            foreach (var value in values.AsArray())
            {
                switch (value.TypeCode)
                {
                    case 10:
                        cadStartPoint = ((value.Value is Autodesk.AutoCAD.Geometry.Point3d ptx) ? ptx : Autodesk.AutoCAD.Geometry.Point3d.Origin);
                        break;
                    case 11:
                        cadEndPoint = ((value.Value is Autodesk.AutoCAD.Geometry.Point3d pty) ? pty : Autodesk.AutoCAD.Geometry.Point3d.Origin);
                        break;
                }
            }

            if (TryGetExtents(id, out var extents, out var worldToObject))
            {
                cadStartPoint = cadStartPoint.TransformBy(worldToObject);
                cadEndPoint = cadEndPoint.TransformBy(worldToObject);

                extents.AddPoint(cadStartPoint);
                extents.AddPoint(cadEndPoint);
                var transformation = Main.gEMtx(id);
                var toOffset = new Vector3d(extents.MinPoint.X - cadStartPoint.X, 0, 0);
                toOffset.transformBy(transformation);
                mtxSliceOffset = new Matrix3d();
                mtxSliceOffset.setToTranslation(toOffset);

                startPoint = new Point3d(cadStartPoint.X, cadStartPoint.Y, cadStartPoint.Z);
                endPoint = new Point3d(cadEndPoint.X, cadEndPoint.Y, cadEndPoint.Z);
                length = extents.MaxPoint.X - extents.MinPoint.X;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Extents are measured on a clone moved into object space by the inverse of its ECS, so
        /// the drawing entity itself is not changed. worldToObject is returned so other points can
        /// be moved the same way. Any exception is logged and gives false.
        /// </summary>
        private bool TryGetExtents(Ename id, out Extents3d extents, out Autodesk.AutoCAD.Geometry.Matrix3d worldToObject)
        {
            extents = default(Extents3d);
            worldToObject = default(Autodesk.AutoCAD.Geometry.Matrix3d);
            var objectId = ACADScene.ToObjectId(id);
            if (objectId != ObjectId.Null)
            {
                try
                {
                    using (var transaction = Application.DocumentManager.CurrentDocument.TransactionManager.StartOpenCloseTransaction())
                    {
                        if (transaction.GetObject(objectId, OpenMode.ForRead) is Entity e && e.Clone() is Entity entity)
                        {
                            worldToObject = entity.Ecs.Inverse();
                            entity.TransformBy(worldToObject);
                            extents = entity.GeometricExtents;

                            entity.Dispose();
                            return true;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    ExceptionLogger.logException(e);
                }
            }

            return false;
        }

        /// <summary>
        /// VIEW may hold a number or a string code, and the number is tried first. Null data, a
        /// missing entry or an unknown code gives null.
        /// </summary>
        private ViewDirection? GetViewDirection(DataItem genData)
        {
            if (genData == null)
            {
                return null;
            }

            if (DataHelper.TryGetValue(genData, DataKeys.View, out int view1))
            {
                return ViewToViewDirection(view1);
            }

            if (DataHelper.TryGetValue(genData, DataKeys.View, out string view2))
            {
                return ViewToViewDirection(view2);
            }

            return null;
        }

        /// <summary>
        /// Turns a picked assembly reference into a compound occurrence of the referenced
        /// definition, after validating it. The entity and its listed member parts go into
        /// asmEntities for the ignore list, which stays null when validation fails. The stored MTX
        /// and view direction decide the placement.
        /// </summary>
        private CompoundOccurence ReadAssemblyData(Ename asmEntity, Ename definitionId, Matrix3d translation, out List<Ename> asmEntities)
        {
            asmEntities = null;

            if(!TryCreateReferenceDefinition(definitionId, out _))
            {
                return null;
            }

            asmEntities = new List<Ename>{asmEntity};

            using (var dtaFilePointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, asmEntity, DataKeys.Bgr))
            {
                var parts = new Ename[0];
                if (dtaFilePointer.get(DataKeys.Parts, ref parts))
                {
                    asmEntities.AddRange(parts);
                }

                ViewDirection? sourceView = null;
                if (DataHelper.TryGetValue(dtaFilePointer, DataKeys.View, out int view))
                {
                    sourceView = ViewToViewDirection(view);
                }
                else if (DataHelper.TryGetValue(dtaFilePointer, DataKeys.View, out string viewName))
                {
                    sourceView = ViewToViewDirection(viewName);
                }

                if (!DataHelper.TryGetValue(dtaFilePointer, DataKeys.Mtx, out Matrix3d matrix))
                {
                    matrix = new Matrix3d();
                }

                var localTransformation = Main.gEMtx(asmEntity);
                var toSource = GetTransformation(sourceView, false);

                Matrix3d mtx;
                // With a known view, the stored translation is moved into view space, flattened to
                // Z 0, moved into the entity's frame and negated, so the occurrence is shifted
                // back by that in-plane offset. With identity entity transformation, a view-space
                // (10,20,5) becomes (-10,-20,0). Without a view, the inverse of the stored matrix
                // is applied instead.
                if (sourceView.HasValue)
                {
                    var offsetMatrix = new Matrix3d();
                    var offset = matrix.translation();
                    offset.transformBy(toSource);
                    offset.z = 0;
                    offset.transformBy(localTransformation);
                    offset.scale(-1);
                    offsetMatrix.setToTranslation(offset);
                    mtx = translation.multiply(offsetMatrix).multiply(localTransformation).multiply(toSource);
                }
                else
                {
                    mtx = translation.multiply(localTransformation).multiply(matrix.inverse()).multiply(toSource);
                }
                ScaleTranslation(mtx);

                var assemblyOccurence = Reader.AddOccurence(typeof(CompoundOccurence), definitionId) as CompoundOccurence;
                assemblyOccurence?.SetTransformation(mtx);
                return assemblyOccurence;
            }
        }

        /// <summary>
        /// Rebuilds joint data from a drawn screwed joint. The base and its CORD entities are
        /// collected for the ignore list. The analysis from Main.scordAnalyse is written into the
        /// SCORD edit object with label and order from entry BT 0, the E, ABOVE and BELOW entries
        /// removed, the BT 0 matrix set to identity and CLAMP copied. The object is then read back,
        /// unit-converted and placed. The method returns null when analysis, reading or creation
        /// fails.
        /// </summary>
        private ScrewedJointDefinition ReadScrewedJointData(Ename scordBase, Matrix3d translation, ViewDirection? sourceView, out List<Ename> scordEntities)
        {
            scordEntities = new List<Ename>{scordBase};

            using (var dataPointer = DtaFilePointer.open(DtaType.Block, DtaFilePointer.kRead, scordBase))
            {
                var cordEntities = new Ename[0];
                if (dataPointer.get(new[]{ "SCORD", "CORD"}, ref cordEntities))
                {
                    scordEntities.AddRange(cordEntities);
                }

                var data = Main.scordAnalyse(scordBase, cordEntities);
                if (data != null)
                {
                    var id = GetEditObject("SCORD");
                    DataItem scordData;
                    using (var editPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, id))
                    {
                        // The Empty section is removed first so nothing from an earlier use of the
                        // edit object remains; its type is then set to SCORD.
                        DataHelper.Remove(editPointer, DataKeys.Empty);
                        DataHelper.SetValue(editPointer, DataKeys.EmptyType, "SCORD");

                        var key = new DataKey(0, "BT");
                        var label = DataHelper.GenToLabel(data.get(key));
                        editPointer.set(new DataKey("\\LABEL"), label.ToFormattedLabel());
                        editPointer.set(new DataKey("\\ORDER"), data.get(Cpl_Net.DataKey.concat(key, DataKeys.Order)));
                        editPointer.set(DataKeys.Bt, data);

                        var hide = false;
                        var names = new object[0];
                        if (editPointer.dir(DataKeys.Bt, ref names))
                        {
                            foreach (var name in names)
                            {
                                var dataKey = Cpl_Net.DataKey.concat(DataKeys.Bt, name);
                                if (!hide)
                                {
                                    var above = new Ename[0];
                                    // HIDE is decided from the ABOVE lists before they are
                                    // deleted: it is set when any part lists one of this joint's
                                    // entities above it. Once it is set, later entries are not
                                    // checked again.
                                    if (editPointer.get(Cpl_Net.DataKey.concat(dataKey, "ABOVE"), ref above) && above.Intersect(scordEntities).Count() > 0)
                                    {
                                        hide = true;
                                    }
                                }
                                DataHelper.Remove(editPointer, Cpl_Net.DataKey.concat(dataKey, "E"));
                                DataHelper.Remove(editPointer, Cpl_Net.DataKey.concat(dataKey, "ABOVE"));
                                DataHelper.Remove(editPointer, Cpl_Net.DataKey.concat(dataKey, "BELOW"));
                            }
                        }
                        editPointer.set(new object[]{"BT", 0, "MTX"}, Matrix3d.kIdentity);

                        editPointer.set(new object[]{string.Empty, "CLAMP"}, dataPointer.get(new[]{"SCORD", "CLAMP"}));
                        if (hide)
                        {
                            editPointer.set(new object[] { string.Empty, "HIDE"}, true);
                        }
                    }

                    scordData = Main.bgrScordFromObj(id);
                    if (scordData != null)
                    {
                        Main.normScordUnitConvert(scordData, CurrentAssemblyVM.Model.DefinitionUnit);
                        if (Reader.AddPart(typeof(ScrewedJointDefinition), scordData) is ScrewedJointDefinition scordDefinition)
                        {
                            // The matrix is the product of the base-point translation, the base
                            // entity's transformation and the view transformation with correction.
                            // Its translation is converted to the definition unit.
                            var toView = GetTransformation(sourceView, true);
                            var localTransformation = Main.gEMtx(scordBase);
                            var mtx = translation.multiply(localTransformation).multiply(toView);
                            ScaleTranslation(mtx);
                            scordDefinition.SetTransformation(mtx);
                            return scordDefinition;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the bar definition referenced by a bar entity; TryGetBarPartData accepts only
        /// single-part bars. For REGION and BAR tags, the profile contour is scaled to the
        /// definition unit and stored with material and label, while other tags use the part's own
        /// generator data. The measured length and the drawing unit are added when the entity can
        /// be measured, and the cut class is copied.
        /// </summary>
        private Tuple<ExtrusionDefinition, List<SlicePlaneDefinition>> ReadBarData(Ename id, Ename definitionId, Matrix3d translation)
        {
            var reader = new BarDefReader(definitionId);
            if (!TryGetBarPartData(reader, out var barDef))
            {
                return null;
            }

            var barPartDef = barDef.MainParts.First();
            DataItem barData;
            double length;
            Point3d startPoint;
            Point3d endPoint;
            Matrix3d mtxSliceOffset;
            if (barPartDef.GenType == "REGION" || barPartDef.GenType == "BAR" || FromGenType(barPartDef.GenType, "BAR") == null)
            {
                barData = new DataItem();
                var fact = 1.0;
                Main.acad_unit_cv(ref fact, barPartDef.DefinitionUnit, CurrentAssemblyVM.Model.DefinitionUnit);
                var scaling = new Matrix3d();
                scaling.setToScaling(fact);
                var contour = barPartDef.Contour.getTransformedCopy(scaling);
                barData.set(DataKeys.Region, contour);
                barData.set(DataKeys.Mat,  barPartDef.Material);
                DataHelper.SetValue(barData, DataKeys.Label, barPartDef.Label.ToFormattedLabel());
            }
            else
            {
                barData = reader.GetPartGenData(barPartDef.Key);
            }
            if (TryGetBarMeasures(id, out length, out startPoint, out endPoint, out mtxSliceOffset))
            {
                DataHelper.SetValue(barData, DataKeys.Len, length);
                DataHelper.SetValue(barData, DataKeys.Insunit, Main.acadUnitGet());
            }

            if (!(Reader.AddPart(typeof(ExtrusionDefinition), barData) is ExtrusionDefinition extrusion))
            {
                return null;
            }

            // The part's matrix inside the bar definition has its translation converted from the
            // bar's unit. It is multiplied last, after the translation, slice offset, entity
            // transformation and default profile rotation.
            var totalTransformation = barPartDef.Matrix;
            ScaleTranslation(totalTransformation, barPartDef.DefinitionUnit, CurrentAssemblyVM.Model.DefinitionUnit);
            var localTransformation = Main.gEMtx(id);
            var toSource = GetProfileTransformation(null);
            var mtx = translation.multiply(mtxSliceOffset ?? Matrix3d.kIdentity).multiply(localTransformation).multiply(toSource).multiply(totalTransformation);
            ScaleTranslation(mtx);
            extrusion.SetTransformation(mtx);
            extrusion.CutClass = barPartDef.Cut;

            var sliceData = ReadSliceData(id, startPoint, endPoint, localTransformation, translation);
            return Tuple.Create(extrusion, sliceData);
        }

        /// <summary>
        /// Collects slice planes stored under SLICE on the bar entity: XS entries relative to the
        /// start point and XE entries relative to the end point. The method returns null when the
        /// bar was not measured; otherwise it returns a list, which may be empty.
        /// </summary>
        private List<SlicePlaneDefinition> ReadSliceData(Ename id, Point3d start, Point3d end, Matrix3d mtxEntity, Matrix3d translation)
        {
            if (start == null || end == null)
            {
                return null;
            }

            var sliceDataList = new List<SlicePlaneDefinition>();

            using (var dataPointer = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, id, "SLICE"))
            {
                var startSliceData = ReadSliceData(dataPointer.get("XS"), start, mtxEntity, translation);
                var endSliceData = ReadSliceData(dataPointer.get("XE"), end, mtxEntity, translation);


                if (startSliceData != null)
                {
                    sliceDataList.AddRange(startSliceData);
                }

                if (endSliceData != null)
                {
                    sliceDataList.AddRange(endSliceData);
                }
            }

            return sliceDataList;
        }

        /// <summary>
        /// The data is keyed by cut class, then by position along the bar, and each entry holds a
        /// plane normal. Each pair becomes a slice plane whose axes come from the normalized
        /// normal, placed at relativeTo.x plus the position on the bar's X axis. Example: start X
        /// 40 and position 25 give (65,0,0) before the bar and base-point transformations. An empty
        /// cut-class name gives CutClass.Basic.
        /// </summary>
        private List<SlicePlaneDefinition> ReadSliceData(DataItem data, Point3d relativeTo, Matrix3d barTransformation, Matrix3d translation)
        {
            if (data == null)
            {
                return null;
            }

            var slices = new List<SlicePlaneDefinition>();


            var list = new object[0];
            if (!data.getKeyList(ref list))
            {
                return slices;
            }

            foreach (var cutClassKey in list)
            {
                if (cutClassKey is string cutClass)
                {
                    var slicePlanes = data.get(cutClass);
                    var positions = new object[0];
                    if (!slicePlanes.getKeyList(ref positions))
                    {
                        continue;
                    }

                    foreach (var key in positions)
                    {
                        if (key is double position)
                        {
                            Vector3d normalVector = null;
                            if (slicePlanes.get(key, ref normalVector))
                            {
                                if (Reader.AddPart(typeof(SlicePlaneDefinition),  null) is SlicePlaneDefinition slice)
                                {
                                    var zfak = normalVector.normalize();
                                    var xfak = zfak.multiply(Vector3d.kZAxis).normalize();
                                    var yfak = zfak.multiply(xfak).normalize();

                                    var slicePoint = new Point3d(relativeTo.x + position, 0, 0);
                                    var slicePlaneMatix = new Matrix3d();
                                    slicePlaneMatix.setCoordSystem(slicePoint, xfak, yfak, zfak);

                                    var mtx = translation.multiply(barTransformation).multiply(slicePlaneMatix);
                                    slice.SetTransformation(mtx);
                                    slice.CutClass = string.IsNullOrWhiteSpace(cutClass) ? CutClass.Basic : new CutClass(cutClass);

                                    slices.Add(slice);
                                }
                            }
                        }
                    }
                }
            }
            return slices;
        }

        /// <summary>
        /// Converts a translation from the drawing unit to the definition unit.
        /// </summary>
        private void ScaleTranslation(Matrix3d mtx)
        {
            ScaleTranslation(mtx, Main.acadUnitGet(), CurrentAssemblyVM.Model.DefinitionUnit);
        }

        /// <summary>
        /// Scales only the translation of mtx, in place, by the unit factor; rotation and scaling
        /// are left unchanged. With factor 0.001, a translation of (1500,0,0) becomes (1.5,0,0).
        /// </summary>
        private static void ScaleTranslation(Matrix3d mtx, lUnit fromUnit, lUnit toUnit)
        {
            var factor = 1.0;
            Main.acad_unit_cv(ref factor, fromUnit, toUnit);
            
            var translation = mtx.translation();
            translation.scale(factor);
            mtx.setTranslation(translation);
        }

        /// <summary>
        /// A bar definition is accepted only if it reads without an exception and has exactly one
        /// part whose tag FromGenType maps as BAR. Any exception while reading counts as failure.
        /// </summary>
        private bool TryGetBarPartData(BarDefReader reader, out BarDef barDef)
        {
            barDef = null;
            BarDef data;
            try
            {
                data = reader.ReadFromSource();
            }
            catch
            {
                return false;
            }

            if (data.Parts.Count != 1)
            {
                return false;
            }

            if (FromGenType(data.Parts.First().Value.GenType, "BAR") == null)
            {
                return false;
            }

            barDef = data;
            return true;
        }

        /// <summary>
        /// The base rotation sends local X to (0,-1,0), Y to world Z and Z to (-1,0,0), so
        /// extrusion along local Z runs along world -X. With no view, only this rotation is
        /// returned. With a view, its axis system is multiplied with the rotation, and Bottom and
        /// Rear also get a half turn about Z.
        /// </summary>
        private Matrix3d GetProfileTransformation(ViewDirection? toView)
        {
            var rotation = new Matrix3d();
            rotation.setCoordSystem(Point3d.kOrigin, new Vector3d(0, -1, 0), Vector3d.kZAxis, new Vector3d(-1, 0, 0));

            if (toView == null)
            {
                return rotation;
            }

            var system = GetCoordinateSystem(toView);
            var transformation = new Matrix3d();
            transformation.setCoordSystem(Point3d.kOrigin, system.Item1, system.Item2, system.Item3);
            var result = transformation.multiply(rotation);

            if (toView == ViewDirection.Bottom || toView == ViewDirection.Rear)
            {
                var matrix = new Matrix3d();
                matrix.setToRotation(Math.PI, Vector3d.kZAxis);
                result = matrix.multiply(result);
            }
            return result;
        }

        /// <summary>
        /// Without a view, a default matrix is returned. Otherwise the view's axis system is used.
        /// With withCorrection, Top, Bottom, Left and Right also get a quarter-turn frame (X to Y,
        /// Y to -X) multiplied on the left. ReadAssemblyData calls this without correction.
        /// </summary>
        private Matrix3d GetTransformation(ViewDirection? toView, bool withCorrection)
        {
            if (toView == null)
            {
                return new Matrix3d();
            }

            var system = GetCoordinateSystem(toView);
            var transformation = new Matrix3d();
            transformation.setCoordSystem(Point3d.kOrigin, system.Item1,
                system.Item2, system.Item3);
            if (!withCorrection)
            {
                return transformation;
            }

            var result = transformation;
            if (toView == ViewDirection.Top || toView == ViewDirection.Bottom ||
                toView == ViewDirection.Right || toView == ViewDirection.Left)
            {
                var matrix = new Matrix3d();
                matrix.setCoordSystem(Point3d.kOrigin, Vector3d.kYAxis, new Vector3d(-1, 0, 0), Vector3d.kZAxis);
                result = matrix.multiply(transformation);
            }
            return result;
        }
        #endregion
        #region Insert in drawing
        /// <summary>
        /// Hands the insert parameters to the native side through the *BGR_INSERT* configuration
        /// entry, then reports InsertInContext to the caller.
        /// </summary>
        protected override void InsertAssembly()
        {
            var data = GetInsertParams();
            Main.cfgSet("*BGR_INSERT*", data);
            CompleteAction?.Invoke(ReturnCode.InsertInContext);
        }

        /// <summary>
        /// Insert parameters: the reader's source, the same view code used for the preview, and a
        /// help reference built from HelpTopic.
        /// </summary>
        private DataItem GetInsertParams()
        {
            var data = new DataItem();
            DataHelper.SetValue(data, DataKeys.Bgr, Reader.Source);
            DataHelper.SetValue(data, DataKeys.View, ViewDirectionToParm(CurrentViewDirection));
            DataHelper.SetValue(data, DataKeys.Help, "~\\" + HelpTopic);
            return data;
        }

        /// <summary>
        /// Returns the X, Y and Z axes of each principal view. Null, Front and the corner views all
        /// give the world axes. Example: Top keeps X, sends Y to -Z and Z to Y.
        /// </summary>
        private Tuple<Vector3d, Vector3d, Vector3d> GetCoordinateSystem(ViewDirection? view)
        {
            if (view == null)
            {
                return Tuple.Create(Vector3d.kXAxis, Vector3d.kYAxis, Vector3d.kZAxis);
            }

            switch (view)
            {
                case ViewDirection.Front:
                    return Tuple.Create(new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1));
                case ViewDirection.Top:
                    return Tuple.Create(new Vector3d(1, 0, 0), new Vector3d(0, 0, -1), new Vector3d(0, 1, 0));
                case ViewDirection.Left:
                    return Tuple.Create(new Vector3d(0, 0, -1), new Vector3d(-1, 0, 0), new Vector3d(0, 1, 0));
                case ViewDirection.Right:
                    return Tuple.Create(new Vector3d(0, 0, 1), new Vector3d(1, 0, 0), new Vector3d(0, 1, 0));
                case ViewDirection.Bottom:
                    return Tuple.Create(new Vector3d(-1, 0, 0), new Vector3d(0, 0, 1), new Vector3d(0, 1, 0));
                case ViewDirection.Rear:
                    return Tuple.Create(new Vector3d(-1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, -1));
            }

            return Tuple.Create(new Vector3d(1, 0, 0), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1));
        }

        /// <summary>
        /// Numeric VIEW codes exist only for the six principal views; any other number gives null.
        /// </summary>
        private ViewDirection? ViewToViewDirection(int view)
        {
            switch (view)
            {
                case 0:
                    return ViewDirection.Left;
                case 1:
                    return ViewDirection.Front;
                case 2:
                    return ViewDirection.Top;
                case 32:
                    return ViewDirection.Right;
                case 33:
                    return ViewDirection.Rear;
                case 34:
                    return ViewDirection.Bottom;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps each of the ten codes written by ViewDirectionToParm back to its direction. Unknown
        /// strings give null, where the other direction falls back to Front.
        /// </summary>
        private ViewDirection? ViewToViewDirection(string view)
        {
            switch (view)
            {
                case "U":
                    return ViewDirection.Rear;
                case "0":
                    return ViewDirection.Front;
                case "W":
                    return ViewDirection.Left;
                case "E":
                    return ViewDirection.Right;
                case "S":
                    return ViewDirection.Top;
                case "N":
                    return ViewDirection.Bottom;
                case "NE":
                    return ViewDirection.NWT;
                case "NW":
                    return ViewDirection.NET;
                case "SE":
                    return ViewDirection.SWT;
                case "SW":
                    return ViewDirection.SET;
                default:
                    return null;
            }
        }
        #endregion
        #region Create copy
        /// <summary>
        /// The copy is made within the definition that owns the part: the parent occurrence's
        /// definition, or the current assembly for a top-level part. It is always added at the top
        /// level of the current assembly with the original's absolute transformation. The method
        /// returns null when the copy is neither an occurrence nor a part definition.
        /// </summary>
        protected override AssemblyPartVM CreateCopy(AssemblyPartVM partVM)
        {
            var parent = partVM.Parent != null ? partVM.Parent.Model.AssemblyDefinition : CurrentAssemblyVM.Model;
            var component = Reader.CreateCopy(parent, partVM.Model);
            AssemblyPartVM copyVM;
            if (component is AssemblyOccurence def)
            {
                copyVM = CurrentAssemblyVM.AddOccurence(def);
            }
            else if (component is IPartDefinition partDefinition)
            {
                copyVM = CurrentAssemblyVM.AddPart(partDefinition);
            }
            else
            {
                return null;
            }

            var transformation = GetAbsoluteTransformation(partVM);
            copyVM.SetTransformation(transformation);

            return copyVM;
        }

        /// <summary>
        /// Combines the transformations from the part up through its parents, multiplying each
        /// parent's matrix on the left. Each translation is first converted from the owning
        /// definition's unit; top-level parts are not rescaled. Example: part T inside occurrence O
        /// gives O × T.
        /// </summary>
        private Matrix3d GetAbsoluteTransformation(AssemblyPartVM partVM)
        {
            var absoluteTransformation = new Matrix3d();
            var current = partVM;

            while (current != null)
            {
                var transformation = current.Transformation;
                if (current.Parent != null && current.Parent.Model.AssemblyDefinition != null)
                {
                    var unit = current.Parent.Model.AssemblyDefinition.DefinitionUnit;
                    ScaleTranslation(transformation, unit, CurrentAssemblyVM.Model.DefinitionUnit);
                }

                absoluteTransformation = transformation.multiply(absoluteTransformation);

                current = current.Parent;
            }

            return absoluteTransformation;
        }
        #endregion
        #region Custom operations
        /// <summary>
        /// Expects a transformation in drawing units and converts its translation to the definition
        /// unit in place. It then applies the result to the single selected part and saves.
        /// Multi-selections and an empty selection are ignored.
        /// </summary>
        public void ApplyPartTransformation(Matrix3d transformation)
        {
            if (CurrentPartVM is AssemblyPartVM partVM)
            {
                ScaleTranslation(transformation);
                partVM.SetTransformation(transformation);
                SaveModel(partVM.Model);
            }
        }

        internal void AddExtrusion()
        {
            // Adds an extrusion through the inherited generic AddPart.
            AddPart<ExtrusionDefinition>();
        }
        #endregion
    }
}
