/*
 * Provides the view model behind a bar definition editor that works inside the AutoCAD drawing. It
 * reads, writes and reloads the definition through a `BarDefReader`. It adds parts and contours
 * from picked drawing entities and moves or rotates parts interactively by building temporary
 * cross-section blocks. It keeps a back/forward history of loaded library definitions, and it
 * lazily rebuilds four preview images. Edits reach the data through the `Save*` overrides, which
 * write into `Reader` and set the changed flag. Loading follows a fixed order: read into `Reader`,
 * record a navigation entry, then `ReloadModel` replaces `Model` from the reader's source. Drawing
 * input always runs inside `ExecuteWithUserInteraction` with an embedded or isolated input
 * context, and property-change overrides mark previews invalid so they are redrawn on the
 * dispatcher.
 */
using Ath_CSharp;
using Ath_CSharp.Interfaces;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.Bar.Interfaces;
using Ath_CSharp.Models.BarDefEditor;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.BarDefEditor;
using Ath_CSharp.VMs.BarDefEditor.Interfaces;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.Views.Interfaces;
using Ath_Net;
using RalvoNor.Helpers;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Cpl_Net;
using NetBase.VMs;
using NetCommands;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.GdxFolder;
using PLATIUM.Views.Controls.GeneralMessageBox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;

using PLATIUM.ViewModels.Scripting;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Vertex = Cpl_Net.Vertex;
using Main = Cpl_Net.Main;

namespace RalvoNor.VMs
{
    /// <summary>
    /// Overrides the part, save, reference, glazing and preview hooks of the base editor with the
    /// same simple name, and adds commands that pick geometry in the active drawing.
    /// </summary>
    public sealed class BarDefEditorVM : Ath_CSharp.VMs.BarDefEditor.BarDefEditorVM
    {
        #region Static fields

        /// <summary>
        /// Passed twice to the message box, once as caption or text and once as the first button
        /// label; the three-way result is read by `LoadDefinition` and `ReloadModel`.
        /// </summary>
        private static readonly Message _MessageExtendedDialog = new Message("ATH_BAR_EDIT_STD_109", "Erweiterter Dialog");
        private static readonly Message _MessageResetDefinition = new Message("ATH_BAR_EDIT_STD_136", "Zurücksetzen");
        private static readonly Message _MessageCancel = new Message("DLG_002", "Abbrechen");

        /// <summary>
        /// Asks what to do with a definition this editor cannot handle: Yes hands it to the extended dialog, No resets
        /// the definition, Cancel keeps the current one.
        /// </summary>
        internal static MessageBoxResult ExtendedMessageBox()
        {
            // The callers treat Cancel differently: `LoadDefinition` keeps the currently loaded
            // definition, while `ReloadModel` ends the editor with `ReturnCode.CANCELLED`.
            return PLATIUM.Views.Controls.GeneralMessageBoxHelper.ShowMessageBox(_MessageExtendedDialog, _MessageExtendedDialog, _MessageResetDefinition, _MessageCancel);
        }

        #endregion

        #region Fields

        #region Preview fields

        /// <summary>
        /// These name constants are the keys `InvalidatePreview` compares against; the glazing and
        /// planar-angle previews are keyed with `nameof` directly instead.
        /// </summary>
        public const string NameOfCurrentPreview = nameof(CurrentPreview);
        public const string NameOfVariantPreview = nameof(VariantPreview);
        public const string NameOfGdxViewMode = nameof(GdxViewMode);
        /// <summary>
        /// Each validity flag starts as true so the first invalidation schedules a rebuild. While a
        /// rebuild is pending the flag is false, so repeated invalidations in the meantime schedule
        /// nothing more.
        /// </summary>
        private bool _CurrentPreviewIsValid = true;
        /// <summary>
        /// The `Gdx` instances are created once and cleared and refilled in place by the
        /// `Update*Preview` methods. The property reference never changes, so bindings learn of new
        /// content only through `NotifyPropertyChanged`.
        /// </summary>
        public Gdx CurrentPreview { get; } = new Gdx();
        private bool _VariantPreviewIsValid = true;
        public Gdx VariantPreview { get; } = new Gdx();
        private bool _GlazingPreviewIsValid = true;
        public Gdx GlazingPreview { get; } = new Gdx();
        private bool _PlanarAnglePreviewIsValid = true;
        public Gdx PlanarAnglePreview { get; } = new Gdx();
        /// <summary>
        /// `SIMPLIFIED` is not a view of its own; `GetPreviewParm` turns it into an isometric view
        /// plus a `SIMPLIFIED` flag.
        /// </summary>
        private GdxView _GdxViewMode = GdxView.ISOMETRIC;
        public GdxView GdxViewMode
        {
            get
            {
                return _GdxViewMode;
            }
            set
            {
                // Assigning the current mode again raises nothing. A real change goes through the
                // `NotifyPropertyChanged` override, which invalidates all four previews on this
                // name.
                if (_GdxViewMode != value)
                {
                    _GdxViewMode = value;
                    NotifyPropertyChanged(NameOfGdxViewMode);
                }
            }
        }

        #endregion

        /// <summary>
        /// Reads the object identifier stored on the reader's source object in
        /// `ConvertToReference`; `AddReferencePart` builds the same key inline.
        /// </summary>
        private static readonly DataKey _KeyBarObj = new DataKey("", "OBJ");
        /// <summary>
        /// Type string shared by the library restore and save calls, the `TYPE` entry of
        /// item-number data and the image generator in `GetBarDefPreview`.
        /// </summary>
        private const string _StringBar = "BAR";

        /// <summary>
        /// Shown by `SelectBarDefReference` for unusable or failed reference picks, and by
        /// `AddReferencePart` when a definition would reference itself.
        /// </summary>
        private static readonly Message _MessageReferenceUnsuitable = new Message("ATH_BAR_EDIT_STD_025", "Referenz ungeeignet");
        #endregion

        #region Constructors

        /// <summary>
        /// A null model is replaced with an empty `BarDef`, so the base class always receives a
        /// model. This constructor leaves `Reader` and `LibLoadCmd` unset.
        /// </summary>
        protected BarDefEditorVM(BarDef? model, bool allowInteraction) : base(model ?? new BarDef(), allowInteraction)
        {
        }

        /// <summary>
        /// Constructor chaining reads the definition from `reader` before this body runs. `Reader`
        /// must be assigned before `AddNavigationEntry`, because `CreateNavigationEntry` asks it
        /// for the library identifier.
        /// </summary>
        public BarDefEditorVM(BarDefReader reader, bool allowInteraction, ILibLoadCmd libLoadCmd) : this(reader.ReadFromSource(), allowInteraction)
        {
            Reader = reader;
            LibLoadCmd = libLoadCmd;
            // Takes over the reader's edited state, so a source that was already modified opens
            // marked as changed.
            SetChangedFlag(Reader.SourceEdited);

            AddNavigationEntry();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Holds the working data of the definition; every read, write, block and preview in this
        /// class goes through it or its `Source`.
        /// </summary>
        private BarDefReader Reader { get; }
        /// <summary>
        /// Library picker used by the load command and by reference selection.
        /// </summary>
        private ILibLoadCmd LibLoadCmd { get; }

        #endregion

        #region Navigation

        /// <summary>
        /// Each entry pairs a library identifier with the part keys that were selected when that
        /// definition was left. An entry whose identifier is null or empty is a placeholder that
        /// `NavigateToPosition` never loads. `StackPosition` indexes the current entry and starts
        /// at 0 on an empty list.
        /// </summary>
        private List<Tuple<Ename, List<string>>> NavigationStack { get; } = new List<Tuple<Ename, List<string>>>();
        private int StackPosition { get; set; }

        /// <summary>
        /// Returns null only when `Model` is null. The success result of `TryGetLibId` is ignored,
        /// so whatever identifier it yields becomes the entry key, and a null or empty one makes
        /// the entry a placeholder.
        /// </summary>
        private Tuple<Ename, List<string>>? CreateNavigationEntry()
        {
            if (Model is null)
            {
                return null;
            }
            Reader.TryGetLibId(out Ename libId);
            return Tuple.Create(libId, new List<string>());
        }

        private bool IsPlaceholderEntry(Tuple<Ename, List<string>> entry)
        {
            return Ename.isNullOrEmpty(entry.Item1);
        }

        /// <summary>
        /// Records the definition the reader now holds, in one of four ways. A missing or
        /// placeholder current entry is overwritten, or appended when the position is past the end.
        /// The same identifier as the current entry only refreshes its stored selection. The
        /// identifier of the next entry is treated as forward navigation. Anything else drops the
        /// forward history and appends. `LoadDefinition` calls this after `Reader.ReadFromXR` but
        /// before `ReloadModel`, so the new identifier is read while `SelectedParts` still belongs
        /// to the definition being left.
        /// </summary>
        private void AddNavigationEntry()
        {
            Tuple<Ename, List<string>>? newEntry = CreateNavigationEntry();
            if (newEntry is null)
            {
                return;
            }

            Tuple<Ename, List<string>>? currentEntry = GetEntryAt(StackPosition);
            if (currentEntry is null || IsPlaceholderEntry(currentEntry))
            {
                // Initial call: the count is 0 and the position 0, so the entry is appended and
                // the position stays 0.
                if (StackPosition >= NavigationStack.Count)
                {
                    NavigationStack.Add(newEntry);
                    StackPosition = NavigationStack.Count - 1;
                    return;
                }
                NavigationStack[StackPosition] = newEntry;
                return;
            }

            // Reloading the definition already shown adds no entry; only the remembered selection
            // is refreshed.
            if (object.Equals(currentEntry.Item1, newEntry.Item1))
            {
                AddCurrentSelection(currentEntry);
                return;
            }

            int nextPosition = StackPosition + 1;
            Tuple<Ename, List<string>>? nextEntry = GetEntryAt(nextPosition);
            // Opening the definition that is already next in history reuses that entry, so the
            // stack gets no duplicate.
            if (nextEntry is not null && object.Equals(nextEntry.Item1, newEntry.Item1))
            {
                // `NavigateForward` reloads through `LoadDefinition` with `createNavigationEntry`
                // false, so this method is not entered again.
                NavigateForward();
                return;
            }

            // Drops all forward entries. Example: with stack [A, B, C] at position 0, loading D
            // removes B and C, appends D and leaves [A, D] at position 1.
            NavigationStack.RemoveRange(nextPosition, NavigationStack.Count - nextPosition);
            NavigationStack.Add(newEntry);
            // The selection is stored into the entry being left; it is still the old definition's
            // selection at this point.
            AddCurrentSelection(currentEntry);
            StackPosition = NavigationStack.Count - 1;
        }

        /// <summary>
        /// Also serves as the CanExecute predicate of `CmdNavigateForward`.
        /// </summary>
        private bool CanNavigateForward()
        {
            return StackPosition < NavigationStack.Count - 1;
        }

        /// <summary>
        /// Position 0 is the oldest entry, so backward is disabled there.
        /// </summary>
        private bool CanNavigateBackward()
        {
            return StackPosition > 0;
        }

        /// <summary>
        /// Stores the current selection first, so returning to this entry later can restore it.
        /// </summary>
        private void NavigateForward()
        {
            if (!CanNavigateForward())
            {
                return;
            }
            AddCurrentSelection(StackPosition);
            NavigateToPosition(StackPosition + 1);
        }

        /// <summary>
        /// A placeholder at the current position is removed instead of stored, because
        /// `NavigateToPosition` could never reload it. Example: [A, placeholder] at position 1
        /// becomes [A], and A is loaded at position 0.
        /// </summary>
        private void NavigateBackward()
        {
            if (!CanNavigateBackward())
            {
                return;
            }
            Tuple<Ename, List<string>>? currentEntry = GetEntryAt(StackPosition);
            if (IsPlaceholderEntry(currentEntry!))
            {
                NavigationStack.RemoveAt(StackPosition);
            }
            else
            {
                AddCurrentSelection(currentEntry);
            }
            NavigateToPosition(StackPosition - 1);
        }

        /// <summary>
        /// Bounds-checked lookup; a negative or too large position yields null instead of throwing.
        /// </summary>
        private Tuple<Ename, List<string>>? GetEntryAt(int position)
        {
            if (position < 0 || position >= NavigationStack.Count)
            {
                return null;
            }
            return NavigationStack[position];
        }

        /// <summary>
        /// Does nothing for a missing or placeholder target, leaving `StackPosition` unchanged.
        /// Otherwise it loads without adding history, restores the stored selection, and clears the
        /// stored keys when none of them exist any more. The position is updated only after the
        /// load call returns.
        /// </summary>
        private void NavigateToPosition(int position)
        {
            Tuple<Ename, List<string>>? entry = GetEntryAt(position);
            if (entry is null || IsPlaceholderEntry(entry))
            {
                return;
            }
            LoadDefinition(entry.Item1, false);
            if (!TryRestoreSelection(entry))
            {
                entry.Item2.Clear();
            }
            StackPosition = position;
        }

        private void AddCurrentSelection(int position)
        {
            AddCurrentSelection(GetEntryAt(position));
        }

        /// <summary>
        /// Replaces the stored keys with the current selection. A null entry, such as an
        /// out-of-range position, is ignored.
        /// </summary>
        private void AddCurrentSelection(Tuple<Ename, List<string>>? entry)
        {
            if (entry is null)
            {
                return;
            }
            entry.Item2.Clear();
            // `ToList` copies the selection before iterating, so the stored list is filled from a
            // stable snapshot.
            foreach (BarPartDefVM part in SelectedParts.ToList())
            {
                entry.Item2.Add(part.Key);
            }
        }

        /// <summary>
        /// Clears the selection first, so an entry without keys, or with keys that no longer match
        /// any part, leaves nothing selected and returns false.
        /// </summary>
        private bool TryRestoreSelection(Tuple<Ename, List<string>> entry)
        {
            SelectedParts.Clear();
            foreach (string key in entry.Item2)
            {
                BarPartDefVM? part = Parts.FirstOrDefault(p => p.Key == key);
                if (part is not null)
                {
                    SelectedParts.Add(part);
                }
            }
            return SelectedParts.Count > 0;
        }

        /// <summary>
        /// Like every command in this class, it is created lazily on first access and cached. The
        /// base class's `ConfirmClosing` must agree before another definition replaces the current
        /// one.
        /// </summary>
        private ICommand? _CmdNavigateForward;
        public ICommand CmdNavigateForward
        {
            get
            {
                if (_CmdNavigateForward is null)
                {
                    _CmdNavigateForward = new RelayCommand((_) =>
                    {
                        if (ConfirmClosing())
                        {
                            NavigateForward();
                        }
                    }, new Predicate<object?>[] { (_) => CanNavigateForward() });
                }
                return _CmdNavigateForward;
            }
        }

        /// <summary>
        /// Mirrors the forward command; enabled only while an older entry exists.
        /// </summary>
        private ICommand? _CmdNavigateBackward;
        public ICommand CmdNavigateBackward
        {
            get
            {
                if (_CmdNavigateBackward is null)
                {
                    _CmdNavigateBackward = new RelayCommand((_) =>
                    {
                        if (ConfirmClosing())
                        {
                            NavigateBackward();
                        }
                    }, new Predicate<object?>[] { (_) => CanNavigateBackward() });
                }
                return _CmdNavigateBackward;
            }
        }

        #endregion

        #region Parts

        /// <summary>
        /// The first delegate writes the part into the reader. If the default glazing holds an
        /// entry with the same key, it writes that glazing part too, so both stay in step. The
        /// second delegate refreshes the part model from the reader's source.
        /// </summary>
        protected override BarPartDefVM CreatePartVM(IBarPartDef model)
        {
            return new BarPartDefVM(model, AllowInteraction, () =>
            {
                SavePart(model);
                if (Model.DefaultGlazing is not null && Model.DefaultGlazing.Parts.ContainsKey(model.Key))
                {
                    SaveGlazingPart(Model.DefaultGlazing.Parts[model.Key], Model.DefaultGlazing);
                }
            }, () =>
            {
                Reader.UpdateFromSource(model, model.Key);
            });
        }

        #endregion

        #region ViewMode

        /// <summary>
        /// Parameters that are not a `GdxView` are ignored, so a wrong binding parameter changes
        /// nothing.
        /// </summary>
        private ICommand? _CmdSetViewMode;
        public ICommand CmdSetViewMode
        {
            get
            {
                if (_CmdSetViewMode is null)
                {
                    _CmdSetViewMode = new RelayCommand((o) =>
                    {
                        if (o is GdxView viewMode)
                        {
                            GdxViewMode = viewMode;
                        }
                    });
                }
                return _CmdSetViewMode;
            }
        }

        #endregion
        #region New

        /// <summary>
        /// After confirmation the reader is reset, a navigation entry is recorded for the reset
        /// state and the model is reloaded from it.
        /// </summary>
        private ICommand? _CmdNew;
        public ICommand CmdNew
        {
            get
            {
                if (_CmdNew is null)
                {
                    _CmdNew = new RelayCommand((_) =>
                    {
                        if (ConfirmClosing())
                        {
                            CreateNewDefinition();
                        }
                    });
                }
                return _CmdNew;
            }
        }

        #endregion
        #region Load

        /// <summary>
        /// A cancelled or empty library pick reaches `LoadDefinition` as null or empty, and that
        /// method returns without changing anything.
        /// </summary>
        private ICommand? _CmdLoad;
        public ICommand CmdLoad
        {
            get
            {
                if (_CmdLoad is null)
                {
                    _CmdLoad = new RelayCommand((o) =>
                    {
                        if (ConfirmClosing())
                        {
                            Ename? idNewDefinition = LibLoadCmd.SelectDefinition(LibraryType.Lib, LibraryObjectType.Definition, null);
                            LoadDefinition(idNewDefinition, true);
                        }
                    });
                }
                return _CmdLoad;
            }
        }

        #endregion
        #region SelectBar

        /// <summary>
        /// Prompt text for picking a bar in the drawing.
        /// </summary>
        private static readonly Message _MessageSelectBar = new Message("CPL_USER_INTERACTION_010", "Stab wählen");
        private ICommand? _CmdSelectBar;

        /// <summary>
        /// Loads the definition used by a picked bar entity. Only entities passing `Main.barType`
        /// or `Main.barCsType` are read; their `NAME` data supplies the definition identifier.
        /// Enabled only when interaction is allowed.
        /// </summary>
        public ICommand CmdSelectBar
        {
            get
            {
                if (_CmdSelectBar is null)
                {
                    _CmdSelectBar = new RelayCommand((o) =>
                    {
                        if (ConfirmClosing())
                        {
                            Ename? barId = null;
                            // The pick runs inside the user-interaction wrapper with an embedded
                            // input context enabled for its duration. `barId` is captured by the
                            // lambda and checked afterwards.
                            this.ExecuteWithUserInteraction(() =>
                            {
                                using (EmbeddedInputContext embeddedInputContext = new EmbeddedInputContext())
                                {
                                    embeddedInputContext.Enable();
                                    ACADScene scene = new ACADScene(AcadApplication.DocumentManager.MdiActiveDocument);
                                    barId = scene.SelectEntity($"\n{_MessageSelectBar}", HelpAction, out Scene3DErrorCode _);
                                }
                            });
                            // A cancelled pick leaves `barId` null or empty and ends the command
                            // silently, without a status message.
                            if (Ename.isNullOrEmpty(barId))
                            {
                                return;
                            }
                            Ename? idNewDefinition = null;
                            if (Main.barType(barId) || Main.barCsType(barId))
                            {
                                using (DtaFilePointer objBarPtr = DtaFilePointer.open(DtaType.ENTITY, DtaFilePointer.kRead, barId))
                                {
                                    objBarPtr.get("NAME", ref idNewDefinition);
                                }
                            }

                            // Covers both non-bar entities and bar entities whose `NAME` entry is
                            // missing.
                            if (Ename.isNullOrEmpty(idNewDefinition))
                            {
                                StatusText = _MessageInvalidObjectType;
                                return;
                            }

                            LoadDefinition(idNewDefinition, true);
                        }
                    }, new Predicate<object?>[] { (o) => AllowInteraction });
                }
                return _CmdSelectBar;
            }
        }

        /// <summary>
        /// Loads a library definition in a fixed order: read into the reader, restore the library
        /// object, record navigation if asked, then rebuild the model. A null or empty identifier
        /// returns at once.
        /// </summary>
        private void LoadDefinition(Ename? idNewDefinition, bool createNavigationEntry)
        {
            if (Ename.isNullOrEmpty(idNewDefinition))
            {
                return;
            }

            try
            {
                Reader.ReadFromXR(idNewDefinition);

                // The restore result is discarded; the load continues either way.
                _ = LspDlg.ObjRestoreDirect(_StringBar, idNewDefinition!);
                if (createNavigationEntry)
                {
                    AddNavigationEntry();
                }
                ReloadModel();
            }
            catch (BarDefinitionNotSupportedException)
            {
                // For an unsupported definition, Yes restores the object, clears the changed flag
                // and completes with `EXTENDED`. No starts a new empty definition. Any other
                // answer keeps the current state.
                switch (ExtendedMessageBox())
                {
                    case MessageBoxResult.Yes:
                        if (!Ename.isNullOrEmpty(idNewDefinition))
                        {
                            _ = LspDlg.ObjRestoreDirect(_StringBar, idNewDefinition!);
                        }
                        SetChangedFlag(false);
                        CompleteAction?.Invoke(BarDefEditorVM.ReturnCode.EXTENDED);
                        break;
                    case MessageBoxResult.No:
                        CreateNewDefinition();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Other errors are only logged. The navigation entry may already have been added
                // at that point.
                ExceptionLogger.logException(ex);
            }
        }

        /// <summary>
        /// Sorts the picked entities into four kinds and adds them to `barDefIO`. Entities with
        /// `TYPE` data are generated parts. `BLECH` parts also need an inversion flag. Block
        /// references contribute their outer regions. Other entities with a valid outline are
        /// merged into regions. All prompts (sheet side, reference point) run before anything is
        /// added, so a cancelled prompt returns false with the reader untouched. Returns false for
        /// null or empty input.
        /// </summary>
        public static bool AddParts(ICollection<Ename> entities, Point3d basePoint, ACADScene scene, BarDefReader barDefIO, Action helpAction, out string statusText)
        {
            statusText = string.Empty;
            if (entities is null || entities.Count <= 0)
            {
                return false;
            }

            List<Tuple<string, Ename>> barPartPairs = new List<Tuple<string, Ename>>();
            List<Tuple<string, Ename, bool>> gdxPartPairs = new List<Tuple<string, Ename, bool>>();
            List<Tuple<Vertex3Array, Point3d>> contourBlocks = new List<Tuple<Vertex3Array, Point3d>>();

            Vertex2Array vl = new Vertex2Array();
            int invalidCount = 0;

            List<Ename> vlEntities = new List<Ename>();

            foreach (Ename entity in entities)
            {
                // The pointer is disposed by `using` even when a branch leaves early with
                // `continue`.
                using (DtaFilePointer objPtr = DtaFilePointer.open(DtaType.ENTITY, DtaFilePointer.kRead, entity))
                {
                    string entityType = string.Empty;
                    // The entity type is read for every entity, but it is only used when the
                    // entity has no `TYPE` data.
                    Main.objectType(entity, ref entityType);

                    string partType = string.Empty;
                    if (objPtr.get("TYPE", ref partType))
                    {
                        if (partType == "BLECH")
                        {
                            bool isInverted = false;
                            string scons = string.Empty;
                            objPtr.get("SCONS", ref scons);
                            // For `BOND` the inversion flag is read from the stored `INV` value.
                            // For `SHEET` it is derived from the user's choice of view side. Any
                            // other `SCONS` value skips the entity.
                            if (scons == "BOND")
                            {
                                objPtr.get("INV", ref isInverted);
                            }
                            else if (scons == "SHEET")
                            {
                                // Only the first segment of the sheet contour is used; a contour
                                // without segments skips the entity.
                                VertexArray contour = Main.gEVl(entity, false);
                                if (contour.len() < 1)
                                {
                                    continue;
                                }
                                Vertex contourSegment = contour.getVertex(0);
                                Point3d p1 = contourSegment.p1;
                                Point3d p2 = contourSegment.mid();
                                // Direction from the first segment's start point to its midpoint,
                                // built component by component.
                                Vector3d contourMidDirection = new Vector3d(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z); // In BarCs0 localSystem
                                Vector3d platiumViewDirection = Vector3d.kXAxis;

                                Scene3DErrorCode errorCode;
                                // The transaction exists only to highlight the sheet while the
                                // user chooses its view side; it is committed afterwards.
                                using (Transaction transaction = AcadApplication.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                                {
                                    Entity? dBobj = transaction.GetObject(ACADScene.ToObjectId(entity), OpenMode.ForRead) as Entity;
                                    if (dBobj is null)
                                    {
                                        continue;
                                    }
                                    dBobj.Highlight();
                                    platiumViewDirection = scene.SelectDirection(p1, Main.msgGet("ATH_BAR_070", "Aufsichtseite waehlen"), helpAction, out errorCode);
                                    dBobj.Unhighlight();
                                    transaction.Commit();
                                }
                                // Any result other than OK, including cancellation, aborts the
                                // whole operation before any part is added.
                                if (errorCode != Scene3DErrorCode.OK)
                                {
                                    return false;
                                }

                                Matrix3d mtxBlockToDwg = Main.gEMtx(entity);
                                Vector3d contourLocalNormal = Vector3d.kZAxis.transformBy(mtxBlockToDwg); // Clockwise -> inverted, Counterclockwise -> normal
                                // `cross` is the product of the segment direction and the block's
                                // transformed Z axis, computed by `multiply`.
                                Vector3d cross = contourMidDirection.multiply(contourLocalNormal);
                                // Inverted when the dot product of the chosen view direction and
                                // `cross` is zero or positive. Example: view (1,0,0) with cross
                                // (0.5,0,0) gives 0.5, so inverted; cross (-1,0,0) gives -1, so
                                // normal. A perpendicular choice gives 0 and counts as inverted.
                                isInverted = (platiumViewDirection.x * cross.x + platiumViewDirection.y * cross.y + platiumViewDirection.z * cross.z) >= 0.0;
                            }
                            else
                            {
                                continue;
                            }

                            gdxPartPairs.Add(new Tuple<string, Ename, bool>(partType, entity, isInverted));
                        }
                        else
                        {
                            // Other generated parts are added later with inversion false.
                            barPartPairs.Add(new Tuple<string, Ename>(partType, entity));
                        }
                    }
                    else
                    {
                        if (entityType == "INSERT")
                        {
                            // Null when the entity cannot be opened as a block reference; such
                            // entities are skipped without counting as invalid.
                            Tuple<Vertex3Array, Point3d>? pair = ReadBlockRegions(entity);
                            if (pair is null)
                            {
                                continue;
                            }
                            contourBlocks.Add(pair);
                        }
                        else
                        {
                            VertexArray gotVl = Main.gEVl(entity, false);
                            // Valid outlines are flattened to 2D and collected. The entity is
                            // remembered so it can be highlighted during the reference point
                            // prompt. Invalid outlines only raise the count reported in the status
                            // text.
                            if (Main.gVlChk(gotVl))
                            {
                                Main.g2d(ref gotVl);
                                vl.append(gotVl);

                                vlEntities.Add(entity);
                            }
                            else
                            {
                                invalidCount++;
                            }
                        }
                    }
                }
            }

            // All loose outlines are combined in one call, so the number of regions need not match
            // the number of picked entities.
            Vertex3Array regions = Main.gVllRegions(vl, true);
            Point3d? selectedPointInDwg = null;
            // A reference point is asked for only when exactly one region results. With several
            // regions the point stays null and `AddContour` receives null.
            if (regions.len() == 1)
            {   // DF-LST 11996 - Refpoint selection only if single region available
                using (Transaction transaction = AcadApplication.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (Ename entity in vlEntities)
                    {
                        Entity? dBobj = transaction.GetObject(ACADScene.ToObjectId(entity), OpenMode.ForRead) as Entity;
                        dBobj?.Highlight();
                    }

                    // `basePoint` is passed as the reference point for the prompt. The error code
                    // is ignored; only a null point aborts.
                    selectedPointInDwg = scene.SelectPoint(_MessageSelectPartBasePoint, helpAction, out Scene3DErrorCode errorCode, basePoint);

                    foreach (Ename entity in vlEntities)
                    {
                        Entity? dBobj = transaction.GetObject(ACADScene.ToObjectId(entity), OpenMode.ForRead) as Entity;
                        dBobj?.Unhighlight();
                    }
                    transaction.Commit();
                }

                if (selectedPointInDwg is null)
                {
                    return false;
                }
            }

            // Parts are added in a fixed order: generated parts, sheet parts, block contours, then
            // loose regions.
            barPartPairs.ForEach(pair =>
            {
                barDefIO.AddPart(basePoint, pair.Item1, pair.Item2, false);
            });
            gdxPartPairs.ForEach(tuple =>
            {
                barDefIO.AddPart(basePoint, tuple.Item1, tuple.Item2, tuple.Item3);
            });
            contourBlocks.ForEach(pair =>
            {
                barDefIO.AddContour(pair.Item1, basePoint, pair.Item2);
            });

            // Each region is added separately, wrapped as a one-region `Vertex3Array`.
            for (int i = 0; i < regions.len(); i++)
            {
                barDefIO.AddContour(new Vertex3Array(regions.getVertex2Array(i)), basePoint, selectedPointInDwg);
            }
            // The invalid count is reported even when other entities were added. Example: two
            // invalid outlines put 2 into the message.
            if (invalidCount > 0)
            {
                statusText = string.Format(Main.msgGet("ATH_BAR_EDIT_STD_106", "{0} ungültige Konturen ausgewählt"), invalidCount);
            }

            // True when anything was handed to the reader, so callers know to re-read the model.
            return regions.len() > 0 || barPartPairs.Count > 0 || gdxPartPairs.Count > 0 || contourBlocks.Count > 0;
        }

        /// <summary>
        /// Returns the outer regions of the referenced block in drawing coordinates and the insertion point of the reference
        /// </summary>
        private static Tuple<Vertex3Array, Point3d>? ReadBlockRegions(Ename idBlockReference)
        {
            Tuple<Vertex3Array, Point3d>? result = null;
            // The reference-to-drawing matrix is read before the transaction and applied to all
            // collected outlines at once.
            Matrix3d matrixBlockReferenceToDwg = Main.gEMtx(idBlockReference);
            using (Transaction transaction = AcadApplication.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                BlockReference? dBobj = transaction.GetObject(ACADScene.ToObjectId(idBlockReference), OpenMode.ForRead) as BlockReference;
                if (dBobj is not null)
                {
                    // Outlines are gathered in block-local coordinates from every entity of the
                    // block definition that has a valid outline; other entities are skipped.
                    Vertex2Array vlBlockLocal = new Vertex2Array();
                    BlockTableRecord? block = transaction.GetObject(dBobj.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                    if (block is not null)
                    {
                        foreach (ObjectId idEntity in block)
                        {
                            VertexArray outline = Main.gEVl(ACADScene.ToEname(idEntity), false);
                            if (!Main.gVlChk(outline))
                            {
                                continue;
                            }
                            else
                            {
                                Main.g2d(ref outline);
                                vlBlockLocal.append(outline);
                            }
                        }
                    }
                    // Moves the gathered outlines into drawing coordinates, matching loose
                    // outlines picked directly in the drawing.
                    vlBlockLocal.transformBy(matrixBlockReferenceToDwg);
                    Point3d selectedPointInDwg = new Point3d(dBobj.Position.X, dBobj.Position.Y, dBobj.Position.Z);
                    // Regions are built in millimetres, and regions lying inside another are
                    // dropped, so only outer shapes are returned together with the insertion
                    // position.
                    result = new Tuple<Vertex3Array, Point3d>(RemoveInnerRegions(Main.gVllRegions(vlBlockLocal, true, (int)lUnit.wMillimeter)), selectedPointInDwg);

                }
                transaction.Commit();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Copies settings from the part that was current onto a newly added part. Nothing is
        /// copied when the target is an axis or reference part or the source is an axis part. Item
        /// number and label pass only between contour parts. Material passes only to contour
        /// targets and only when the source material is not `SYSTEM`. Cut, surface, cross-section
        /// display and list evaluation are copied in all other cases.
        /// </summary>
        private void CopySettings(BarPartDefVM from, BarPartDefVM to)
        {
            if (to.IsAxisPart || to.IsReferencePart || from.IsAxisPart)
            {
                return;
            }

            if (from.IsContourPart && to.IsContourPart)
            {
                to.Model.ItemNumber = from.Model.ItemNumber;
                to.Model.ParseFormattedLabel(from.Model.ToFormattedLabel());
            }
            if (to.IsContourPart && from.Model.Material != "SYSTEM")
            {
                to.Model.Material = from.Model.Material;
            }
            to.Model.Cut = from.Model.Cut;
            to.Model.Surface = from.Model.Surface;
            to.Model.DisplayInCrossSection = from.Model.DisplayInCrossSection;
            to.Model.EvaluateInList = from.Model.EvaluateInList;
        }

        #region AddParts

        private ICommand? _CmdAddParts;

        /// <summary>
        /// Adds parts from the drawing. It asks for a group base point, then the entities, and
        /// hands them to `AddParts`. The keys present beforehand identify which parts are new.
        /// Disabled while glazing editing is enabled.
        /// </summary>
        public ICommand CmdAddParts
        {
            get
            {
                if (_CmdAddParts is null)
                {
                    _CmdAddParts = new RelayCommand((_) =>
                    {
                        // Snapshot taken before anything is added; parts whose keys are missing
                        // here are treated as new.
                        List<string> currentParts = Parts.Select(p => p.Key).ToList();
                        bool updateRequired = false;
                        int newIndex = -1;
                        string statusText = string.Empty;
                        this.ExecuteWithUserInteraction(() =>
                        {
                            using (EmbeddedInputContext embeddedInputContext = new EmbeddedInputContext())
                            {
                                embeddedInputContext.Enable();
                                ACADScene scene = new ACADScene(AcadApplication.DocumentManager.MdiActiveDocument);
                                Point3d? basePoint = scene.SelectPoint(BarDefEditorVM._MessageSelectBasePoint, HelpAction, out Scene3DErrorCode errorCode);
                                if (errorCode != Scene3DErrorCode.OK)
                                {
                                    return;
                                }
                                string message = Main.msgGet("ATH_BAR_EDIT_STD_029", "Bauteile auswählen");
                                var selectedEntities = scene.SelectEntities($"\n{message}: ", HelpAction, out errorCode, SelectionFilterType.DEFAULT_CLOSED_DRAWABLES);
                                if (errorCode != Scene3DErrorCode.OK)
                                {
                                    return;
                                }
                                // Computed before `AddParts` and expected to be the key of the
                                // first added part, compared as a string. Example: `CurrentIndex`
                                // 4 looks for key "5".
                                newIndex = Reader.CurrentIndex + 1;
                                updateRequired = AddParts(selectedEntities, basePoint, scene, Reader, HelpAction, out statusText);
                            }
                        });
                        if (updateRequired)
                        {
                            // Captured before `UpdateModel`, so settings are copied from the part
                            // that was current before the new parts appear.
                            var currentPartCache = CurrentPartVM as BarPartDefVM;
                            SetChangedFlag(true);
                            // Re-reads the model from the reader so the new parts exist as view
                            // models before they are selected and adjusted.
                            UpdateModel();
                            BarPartDefVM? newPart = Parts.FirstOrDefault(p => p.Key == newIndex.ToString());
                            if (newPart is not null)
                            {
                                SelectedParts.Clear();
                                SelectedParts.Add(newPart);
                            }
                            if (currentPartCache is not null)
                            {
                                foreach (var part in Parts.Where(p => !currentParts.Contains(p.Key)))
                                {
                                    CopySettings(currentPartCache, part);
                                }
                                // Saved only when settings were copied, so the copied values reach
                                // the reader.
                                SaveModel();
                            }
                        }
                        // Always assigned, so a run without invalid outlines clears the previous
                        // status message.
                        StatusText = statusText;
                    }, new Predicate<object?>[] { (_) => !IsGlazingEnabled });

                }
                return _CmdAddParts;
            }
        }

        #endregion

        #region TEST

        private ICommand? _CmdTest;
        public ICommand CmdTest
        {
            get
            {
                if (_CmdTest is null)
                {
                    // Inserts the current definition into the drawing as a bar cross-section. When
                    // the definition has parameters, the parameter dialog is shown first, and
                    // cancelling it (a null result) stops the command. Enabled only with
                    // interaction allowed and at least one part.
                    _CmdTest = new RelayCommand((o) =>
                    {
                        bool hasParm = false;
                        using (DtaFilePointer objPtr = DtaFilePointer.open(DtaType.OBJECT, DtaFilePointer.kRead, Reader.Source))
                        {
                            hasParm = ath.bar_parmp(objPtr);
                        }

                        DataItem? data = null;
                        if (hasParm)
                        {
                            data = LspDlg.BarParm(Reader.Source, WindowHandle);
                            if (data is null)
                            {
                                return;
                            }
                        }
                        // Without parameters an empty data item is used, so the two flags below
                        // are always set.
                        data = data ?? new DataItem();
                        data.set("IS_VLC", true);
                        data.set("NO_AXIS", false);
                        this.ExecuteWithUserInteraction(() =>
                        {
                            LspFcn.BarCsInsert(Reader.Source, data);
                            AcadApplication.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
                        });
                    }, new Predicate<object?>[] { (o) => AllowInteraction, (o) => Parts.Count > 0 });
                }
                return _CmdTest;
            }
        }

        #endregion

        #region MoveRotate

        private ICommand? _CmdMove;

        public ICommand CmdMove
        {
            get
            {
                if (_CmdMove is null)
                {
                    _CmdMove = new RelayCommand((o) =>
                    {
                        // Multi-selections may only be translated; single parts, glazing parts and
                        // variants may also be rotated.
                        var transformationTypes = o is MultiBarPartDefVM || o is MultiBarGlazingPartVM ? new TransformationType[] { TransformationType.Translation } : new TransformationType[] { TransformationType.Translation, TransformationType.Rotation };

                        // Each target type goes to its own `Edit` overload; other parameter types
                        // do nothing.
                        if (o is BarPartDefVM partVm)
                        {
                            Edit(partVm, transformationTypes, _DefaultEditOptions);
                        }
                        else if (o is BarGlazingPartVM glazingPartVm)
                        {
                            Edit(glazingPartVm, transformationTypes, _DefaultEditOptions);
                        }
                        else if (o is BarDefVariantVM variantVM)
                        {
                            Edit(variantVM, transformationTypes, _DefaultEditOptions);
                        }
                        else if (o is MultiBarPartDefVM multiPartVm)
                        {
                            Edit(multiPartVm.Parts, transformationTypes, _DefaultEditOptions);
                        }
                        else if (o is MultiBarGlazingPartVM multiGlazingPartVm)
                        {
                            Edit(multiGlazingPartVm.Parts, transformationTypes, _DefaultEditOptions);
                        }
                    }, new Predicate<object?>[]
                    {
                        (o) => AllowInteraction,
                        (o) => o is BarPartDefVM || o is MultiBarPartDefVM || o is BarGlazingPartVM || o is MultiBarGlazingPartVM || (o is BarDefVariantVM variantVM && !variantVM.IsNullVariant)
                    });
                }
                return _CmdMove;
            }
        }

        /// <summary>
        /// Shared by move and rotate: base-point selection is enabled and switching between
        /// transformation types is allowed.
        /// </summary>
        private static readonly TransformationOptions _DefaultEditOptions = new TransformationOptions()
                    .InitialFocus(true)
                    .AllowSwitch(true)
                    .Proceed(true)
                    .EnableBasePointSelection(true);
        /// <summary>
        /// Used only by `PickPoint`: switching and base-point selection are off, and the translate
        /// prompt is replaced by a point-picking message.
        /// </summary>
        private static readonly TransformationOptions _PickPointEditOptions = new TransformationOptions()
                    .InitialFocus(true)
                    .AllowSwitch(false)
                    .Proceed(true)
                    .EnableBasePointSelection(false)
                    .Prompt(Category.Translate, new Message("ATH_BAR_EDIT_STD_024", "Punkt wählen"));
        /// <summary>
        /// Rotation only, and only for single items; multi-selections are not accepted by its
        /// predicate.
        /// </summary>
        private ICommand? _CmdRotate;
        public ICommand CmdRotate
        {
            get
            {
                if (_CmdRotate is null)
                {
                    _CmdRotate = new RelayCommand((o) =>
                    {
                        var transformationTypes = new TransformationType[] { TransformationType.Rotation };
                        if (o is BarPartDefVM)
                        {
                            Edit(o as BarPartDefVM, transformationTypes, _DefaultEditOptions); // Edit has a null check
                        }
                        else if (o is BarDefVariantVM)
                        {
                            Edit(o as BarDefVariantVM, transformationTypes, _DefaultEditOptions); // Edit has a null check
                        }
                        else if (o is BarGlazingPartVM)
                        {
                            Edit(o as BarGlazingPartVM, transformationTypes, _DefaultEditOptions); // Edit has a null check
                        }
                    }, new Predicate<object?>[]
                    {
                        (o) => AllowInteraction,
                        (o) => o is BarPartDefVM || o is BarGlazingPartVM || (o is BarDefVariantVM variantVM && !variantVM.IsNullVariant)
                    });
                }
                return _CmdRotate;
            }
        }

        /// <summary>
        /// Prompt for the group base point, used by the add-parts command and both contour
        /// selections.
        /// </summary>
        private static readonly Message _MessageSelectBasePoint = new Message("ATH_BAR_EDIT_STD_135", "Basispunkt der Baugruppe wählen");
        #endregion

        #region SetItemNumber

        /// <summary>
        /// Builds the data for the item-number dialog. A null number or label is stored as given.
        /// </summary>
        private DataItem GetBarGenData(string? itemNumber, string? label)
        {
            DataItem barGenData = new DataItem();
            barGenData.set("TYPE", _StringBar);
            barGenData.set("ORDER", itemNumber);
            barGenData.set("LABEL", label);

            return barGenData;
        }

        /// <summary>
        /// Sets the definition's own item number and saves the whole model, which marks it changed.
        /// </summary>
        public void SetItemNumber(string itemNumber)
        {
            Model.ItemNumber = itemNumber;
            SaveModel(true);
        }

        private static readonly Message _MessageInvalidObjectType = new Message("ATH_BAR_EDIT_STD_026", "Unzulässiger Objekttyp");

        /// <summary>
        /// Status and prompt messages for contour picking; the error ones are returned through
        /// `errorMessage` and shown as status text by the callers.
        /// </summary>
        private static readonly Message _MessageInvalidContour = new Message("ATH_BAR_EDIT_STD_022", "Fehlerhafte Kontur");
        private static readonly Message _MessageSelectContour = new Message("ATH_BAR_EDIT_STD_023", "Konturen wählen");
        private static readonly Message _MessageSelectCutContour = new Message("ATH_BAR_EDIT_STD_028", "Zuschnittskontur wählen");
        private static readonly Message _MessageSelectSimplifiedContour = new Message("ATH_BAR_EDIT_STD_027", "Vereinfachte Kontur wählen");
        private static readonly Message _MessageSelectPartBasePoint = new Message("ATH_BAR_EDIT_STD_021", "Basispunkt des Bauteils wählen");

        private ICommand? _CmdSetItemNumber;
        /// <summary>
        /// Edits the item number of a single part, of the whole definition (parameter equals this
        /// view model) or of a multi-selection. Enabled only where the target's item number is
        /// editable.
        /// </summary>
        public override ICommand CmdSetItemNumber
        {
            get
            {
                if (_CmdSetItemNumber is null)
                {
                    _CmdSetItemNumber = new RelayCommand((o) =>
                    {
                        BarPartDefVM? partVM = o as BarPartDefVM;
                        if (partVM is not null)
                        {
                            DataItem? barGenData = null;
                            // Parts labelled by the bar definition take their dialog data from the
                            // reader; other parts use their own number and formatted label.
                            if (partVM.Model.LabelSource == LabelSource.BarDef)
                            {
                                barGenData = Reader.GetPartGenData(partVM.Key);
                            }
                            else
                            {
                                barGenData = GetBarGenData(partVM.Model.ItemNumber, partVM.Model.ToFormattedLabel());
                            }

                            if (barGenData is not null)
                            {
                                // Computed before the dialog, because `partVM.SetItemNumber` may
                                // change the single part's number. True only when the definition
                                // has exactly one part, labelled by the definition, with the same
                                // item number as the definition. Example: part "A1" with
                                // definition "A1" makes both take the new number.
                                var updateBar = Parts.Count == 1 && Parts.First().Model.LabelSource == LabelSource.BarDef && Parts.First().Model.ItemNumber == Model.ItemNumber;
                                if (Ath_CSharp.Dialoge.ObjOrderNewDlg.ShowDialog(barGenData, out string? itemNumber))
                                {
                                    partVM.SetItemNumber(itemNumber);
                                    if (updateBar)
                                    {
                                        SetItemNumber(itemNumber);
                                    }
                                }
                            }
                        }
                        else if (o == this)
                        {
                            if (Ath_CSharp.Dialoge.ObjOrderNewDlg.ShowDialog(GetBarGenData(Model.ItemNumber, Model.ToFormattedLabel()), out string? itemNumber))
                            {
                                SetItemNumber(itemNumber);
                            }
                        }
                        else if (o is MultiBarPartDefVM multiPartVM)
                        {
                            // A multi-selection has no common number, so null is passed with the
                            // multi-selection's label.
                            if (Ath_CSharp.Dialoge.ObjOrderNewDlg.ShowDialog(GetBarGenData(null, multiPartVM.Label.Value), out string? itemNumber))
                            {
                                multiPartVM.SetItemNumber(itemNumber);
                            }
                        }
                    }, new Predicate<object?>[] { (o) => o == this || o is BarPartDefVM partVM && partVM.ItemNumber.IsEnabled || o is MultiBarPartDefVM multiPartVM && multiPartVM.ItemNumber.IsEnabled });
                }
                return _CmdSetItemNumber;
            }
        }

        #endregion

        #region EditContour
        /// <summary>
        /// Descends through the nested contour arrays and collects every transient curve drawn, so
        /// the caller can erase them all with `EraseTemporaryContour`.
        /// </summary>
        private List<Drawable> DrawTemporaryContour(Vertex3Array? tempContour)
        {
            List<Drawable> drawables = new List<Drawable>();
            if (tempContour is null)
            {
                return drawables;
            }
            for (int i = 0; i < tempContour.len(); i++)
            {
                drawables.AddRange(DrawTemporaryContour(tempContour.getVertex2Array(i)));
            }
            return drawables;
        }
        private List<Drawable> DrawTemporaryContour(Vertex2Array? tempContour)
        {
            List<Drawable> drawables = new List<Drawable>();
            if (tempContour is null)
            {
                return drawables;
            }
            for (int i = 0; i < tempContour.len(); i++)
            {
                drawables.AddRange(DrawTemporaryContour(tempContour.getVertexArray(i)));
            }
            return drawables;
        }
        private List<Drawable> DrawTemporaryContour(VertexArray? tempContour)
        {
            List<Drawable> drawables = new List<Drawable>();
            if (tempContour is null)
            {
                return drawables;
            }
            for (int i = 0; i < tempContour.len(); i++)
            {
                Vertex vertex = tempContour.getVertex(i);
                Entity curve;
                // Draws an arc only when the bulge is non-zero and the radius is a number;
                // otherwise a straight line is drawn.
                if (vertex.bulg != 0.0 && !double.IsNaN(vertex.radius()))
                {
                    Point3d center = vertex.center();
                    var centerPoint = new Autodesk.AutoCAD.Geometry.Point3d(center.x, center.y, center.z);
                    // AutoCAD's `Arc` runs counterclockwise from start to end angle, so a negative
                    // bulge swaps the end points. Example: bulge 0.5 goes from p1's angle to p2's;
                    // bulge -0.5 goes from p2's angle to p1's.
                    bool direction = vertex.bulg > 0.0; // Clockwise or Counterclockwise    
                    var start = direction ? Main.angle(center, vertex.p1) : Main.angle(center, vertex.p2);
                    var end = direction ? Main.angle(center, vertex.p2) : Main.angle(center, vertex.p1);
                    curve = new Arc(centerPoint, vertex.radius(), start, end);
                }
                else
                {
                    Autodesk.AutoCAD.Geometry.Point3d p1 = new Autodesk.AutoCAD.Geometry.Point3d(vertex.p1.x, vertex.p1.y, vertex.p1.z);
                    Autodesk.AutoCAD.Geometry.Point3d p2 = new Autodesk.AutoCAD.Geometry.Point3d(vertex.p2.x, vertex.p2.y, vertex.p2.z);
                    curve = new Line(p1, p2);
                }

                // Each curve gets color index 3 on layer "0" and is added to the current transient
                // manager.
                curve.ColorIndex = 3;
                curve.Layer = "0";
                TransientManager.CurrentTransientManager.AddTransient(curve, TransientDrawingMode.DirectShortTerm, 0b1000_0000, new Autodesk.AutoCAD.Geometry.IntegerCollection());
                drawables.Add(curve);
            }
            return drawables;
        }
        /// <summary>
        /// Erases and disposes each transient and empties the list. It must receive the list
        /// returned by `DrawTemporaryContour`.
        /// </summary>
        private void EraseTemporaryContour(List<Drawable> drawables)
        {
            foreach (Drawable drawable in drawables)
            {
                TransientManager.CurrentTransientManager.EraseTransient(drawable, new Autodesk.AutoCAD.Geometry.IntegerCollection());
                drawable.Dispose();
            }
            drawables.Clear();
        }
        /// <summary>
        /// Picks one contour relative to a base point. It returns null on cancellation, with
        /// `errorMessage` empty, or on an unacceptable entity or outline, with the matching
        /// message. The result is flattened, moved so the base point becomes the origin and scaled
        /// from the document unit to the definition unit.
        /// </summary>
        private VertexArray? SelectContour(string promptMessage, out string errorMessage, Vertex2Array? tempContour = null)
        {
            errorMessage = string.Empty;

            ACADScene scene = new ACADScene(AcadApplication.DocumentManager.MdiActiveDocument);
            // This base-point prompt gets no help action, unlike the other prompts in this class.
            Point3d? basePoint = scene.SelectPoint(BarDefEditorVM._MessageSelectBasePoint, null, out Scene3DErrorCode errorCode);
            if (basePoint is null)
            {
                return null;
            }
            // Moves the passed preview array itself to the base point before drawing it.
            tempContour?.move(basePoint.asVector());
            List<Drawable> temporyDrawables = DrawTemporaryContour(tempContour);
            Ename? ename = scene.SelectEntity($"\n{promptMessage}", HelpAction, out errorCode);
            // Erased right after the pick, so the preview disappears whether or not an entity was
            // chosen.
            EraseTemporaryContour(temporyDrawables);

            if (ename is null)
            {
                return null;
            }
            else if (!BarDefReader.IsAcceptableContourType(ename))
            {
                errorMessage = _MessageInvalidObjectType;
                return null;
            }

            VertexArray outline = Main.gEVl(ename, false);
            if (!Main.gVlChk(outline))
            {
                errorMessage = _MessageInvalidContour;
                return null;
            }
            Main.g2d(ref outline);
            // Example: base point (100,50) moves an outline vertex at (110,60) to (10,10). If the
            // unit conversion then yields a factor of 10, it becomes (100,100).
            Vector3d translation = basePoint.asVector().scale(-1.0);
            outline.move(translation);
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, DocumentSettingsVM.Instance.Unit, Model.DefinitionUnit);
            Matrix3d scaling = new Matrix3d();
            scaling.setToScaling(scalingFactor);
            outline.transformBy(scaling);
            return outline;
        }
        /// <summary>
        /// Keeps a region only if its first outline is not inside the first outline of any other
        /// non-empty region. Empty regions are dropped. Example: for regions A, B and C with B
        /// inside A, the result is A and C.
        /// </summary>
        private static Vertex3Array RemoveInnerRegions(Vertex3Array regions)
        {
            var result = new Vertex3Array();
            for (int i = 0; i < regions.len(); i++)
            {
                Vertex2Array vi = regions.getVertex2Array(i);
                if (vi.len() > 0)
                {
                    bool isOuter = true;
                    for (int j = 0; j < regions.len(); j++)
                    {
                        Vertex2Array vj = regions.getVertex2Array(j);
                        if (i != j && vj.len() > 0 && Main.gVlVlInside(vi.getVertexArray(0), vj.getVertexArray(0), true))
                        {
                            isOuter = false; // Current region inside another one
                            break;
                        }
                    }
                    if (isOuter)
                    {
                        result.append(vi);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks several contour entities, using the base point as origin. Blocks contribute their
        /// outer regions; other entities must have valid outlines. Everything is flattened, built
        /// into regions in millimetres and reduced to outer regions. With `withOffset`, a second
        /// point becomes the origin and its offset is returned. Both results end up scaled from
        /// drawing to definition units. Returns null on cancel or error.
        /// </summary>
        private Tuple<Vertex3Array, Vector3d?>? SelectRegions(string promptMessage, out string errorMessage, bool withOffset = false, Vertex3Array? tempContour = null)
        {
            errorMessage = string.Empty;
            ACADScene scene = new ACADScene(AcadApplication.DocumentManager.MdiActiveDocument);

            Point3d? basePoint = scene.SelectPoint(BarDefEditorVM._MessageSelectBasePoint, HelpAction, out Scene3DErrorCode errorCode);
            if (basePoint is null)
            {
                return null;
            }

            // Moves the passed preview array itself to the chosen base point.
            tempContour?.move(basePoint.asVector());
            List<Drawable> temporyDrawables = DrawTemporaryContour(tempContour);

            ICollection<Ename>? enames = scene.SelectEntities($"\n{promptMessage}", HelpAction, out errorCode, SelectionFilterType.CONTOUR);
            EraseTemporaryContour(temporyDrawables);
            // A cancelled or empty selection returns null with `errorMessage` left empty.
            if (enames is null || enames.Count <= 0)
            {
                return null;
            }

            Vertex2Array outlines = new Vertex2Array();
            foreach (Ename ename in enames)
            {
                // One unacceptable entity aborts the whole selection, even if others were valid.
                if (!BarDefReader.IsAcceptableContourType(ename))
                {
                    errorMessage = _MessageInvalidObjectType;
                    return null;
                }
                string type = string.Empty;
                Main.objectType(ename, ref type);
                if (type == "INSERT")
                {
                    Tuple<Vertex3Array, Point3d>? blockRegions = ReadBlockRegions(ename);
                    if (blockRegions is not null)
                    {
                        for (int i = 0; i < blockRegions.Item1.len(); i++)
                        {
                            outlines.append(blockRegions.Item1.getVertex2Array(i));
                        }
                    }
                }
                else
                {
                    VertexArray outline = Main.gEVl(ename, false);
                    if (!Main.gVlChk(outline))
                    {
                        errorMessage = _MessageInvalidContour;
                        return null;
                    }

                    outlines.append(outline);
                }
            }
            Main.g2d(ref outlines);
            Vertex3Array regions = RemoveInnerRegions(Main.gVllRegions(outlines, true, (int)lUnit.wMillimeter));
            Vector3d translation = basePoint.asVector().scale(-1.0);
            regions.move(translation);
            Matrix3d mtxScaling = GetScalingFromDwg();
            Vector3d? offset = null;
            if (withOffset)
            {
                Point3d? secondPoint = scene.SelectPoint(BarDefEditorVM._MessageSelectPartBasePoint, HelpAction, out errorCode, basePoint);
                if (secondPoint is null)
                {
                    return null;
                }
                // Example: base (100,0), second point (120,30), offset (20,30). After the base
                // shift the regions move by (-20,-30), so the second point becomes the origin.
                offset = secondPoint.subtract(basePoint);
                regions.move(new Vector3d(offset).scale(-1.0));
                offset.transformBy(mtxScaling);
            }
            // Scaling runs after both shifts, so regions and offset end up in definition units
            // together.
            regions.transformBy(mtxScaling);

            return new Tuple<Vertex3Array, Vector3d?>(regions, offset);
        }

        /// <summary>
        /// Runs the selection inside the user-interaction wrapper. An out parameter cannot be
        /// assigned inside a lambda, so the message goes through a captured local first.
        /// </summary>
        protected override Tuple<Vertex3Array, Vector3d?>? SelectPartContour(out string errorMessage)
        {
            Tuple<Vertex3Array, Vector3d?>? contour = null;
            string errorMsg = string.Empty;
            this.ExecuteWithUserInteraction(() =>
            {
                using (EmbeddedInputContext embeddedInputContext = new EmbeddedInputContext())
                {
                    embeddedInputContext.Enable();
                    contour = SelectRegions(_MessageSelectContour, out errorMsg, true);

                }
            });

            errorMessage = errorMsg;
            return contour;
        }

        /// <summary>
        /// Shows the current cut contour, placed by the part matrix, as a preview, then replaces
        /// the cut contour with the picked outline. Returns false with the selection's message on
        /// failure, which is empty on cancel.
        /// </summary>
        private bool SelectAndSetCutContour(BarPartDefVM part, out string errorMessage)
        {
            VertexArray? contour = null;
            string errorMsg = string.Empty;
            this.ExecuteWithUserInteraction(() =>
            {

                using (EmbeddedInputContext embeddedInputContext = new EmbeddedInputContext())
                {
                    embeddedInputContext.Enable();
                    Vertex2Array? transformedContour = part.Model.CutContour is not null ? new Vertex2Array(part.Model.CutContour).transformBy(part.Model.Matrix) : null;

                    contour = SelectContour(_MessageSelectCutContour, out errorMsg, transformedContour);

                }
            });

            if (contour is null)
            {
                errorMessage = errorMsg;
                return false;
            }
            errorMessage = string.Empty;
            part.SetCutContour(new Vertex2Array(contour));
            return true;
        }
        /// <summary>
        /// Previews the simplified contour, or the full contour when none exists, placed by the
        /// part matrix and scaled to drawing units. The picked regions become the simplified
        /// contour; no offset is asked for.
        /// </summary>
        private bool SelectAndSetSimplifiedContour(BarPartDefVM part, out string errorMessage)
        {
            Tuple<Vertex3Array, Vector3d?>? contour = null;
            string errorMsg = string.Empty;
            this.ExecuteWithUserInteraction(() =>
            {
                using (EmbeddedInputContext embeddedInputContext = new EmbeddedInputContext())
                {
                    embeddedInputContext.Enable();
                    Vertex3Array? tempContour = part.Model.SimplifiedContour ?? part.Model.Contour;
                    Vertex3Array? transformedContour = null;
                    if (tempContour is not null)
                    {
                        Matrix3d scalingToDwg = GetScalingToDwg();
                        transformedContour = new Vertex3Array(tempContour).transformBy(part.Model.Matrix).transformBy(scalingToDwg);
                    }
                    contour = SelectRegions(_MessageSelectSimplifiedContour, out errorMsg, tempContour: transformedContour);

                }
            });

            if (contour is null)
            {
                errorMessage = errorMsg;
                return false;
            }
            errorMessage = string.Empty;
            part.SetSimplifiedContour(contour.Item1);
            return true;
        }
        private ICommand? _CmdEditCutContour;

        /// <summary>
        /// The parameter is the newly chosen cut-contour type. The previous type is kept so a
        /// failed or cancelled action can put the selector back. `Contour` and `DefaultBlock` need
        /// no action here.
        /// </summary>
        public ICommand CmdEditCutContour
        {
            get
            {
                if (_CmdEditCutContour is null)
                {
                    _CmdEditCutContour = new RelayCommand((o) =>
                    {
                        if (CurrentPartVM is BarPartDefVM partVM && o is ContourType ctChanged)
                        {
                            var ctBackup = partVM.SelectedCutContour.Value;
                            switch (ctChanged)
                            {
                                case ContourType.Contour:
                                case ContourType.DefaultBlock:
                                    break;
                                case ContourType.Manual:
                                    if (!SelectAndSetCutContour(partVM, out var statusTextCM))
                                    {
                                        StatusText = statusTextCM;
                                        partVM.SelectedCutContour.SetValue(ctBackup);
                                    }
                                    break;
                                case ContourType.Lav:
                                    bool isCutLineChanged = false;
                                    // Notch editing is chosen when the machining state is `Notch`;
                                    // otherwise the cut-line dialog opens for the part key.
                                    if (SelectedMachiningState.Value == MachiningState.Notch)
                                    {
                                        isCutLineChanged = LspDlg.BarEditNotch(partVM.Key, WindowHandle);
                                    }
                                    else
                                    {
                                        isCutLineChanged = LspDlg.BarEditCutline(partVM.Key, WindowHandle);
                                    }

                                    // After an external change the part is re-read from the reader
                                    // and its type is derived from the new data instead of the
                                    // requested one.
                                    if (isCutLineChanged)
                                    {
                                        SetChangedFlag(true);
                                        Reader.UpdateFromSource(partVM.Model, partVM.Key);
                                        partVM.SelectedCutContour.SetValue(partVM.DetermineCutContourType());
                                    }
                                    else
                                    {
                                        partVM.SelectedCutContour.SetValue(ctBackup);
                                    }
                                    break;
                                case ContourType.BlockRemoval:
                                    // Runs only when the requested type differs from the selected
                                    // one. The default cut contour, placed by the part matrix,
                                    // becomes the cut contour; without one, the previous type is
                                    // restored.
                                    if (ctChanged != partVM.SelectedCutContour.Value)
                                    {
                                        Vertex2Array? modelRemovalContour = partVM.GetDefaultCutContour(false)?.transformBy(partVM.Model.Matrix);
                                        if (modelRemovalContour is not null)
                                        {
                                            partVM.SetCutContour(modelRemovalContour);
                                        }
                                        else
                                        {
                                            partVM.SelectedCutContour.SetValue(ctBackup);
                                        }
                                    }
                                    break;
                                case ContourType.StubRemoval:
                                    if (ctChanged != partVM.SelectedCutContour.Value)
                                    {
                                        VertexArray outlinesUnion = new VertexArray();
                                        // Uses the existing cut contour, or the default one. All
                                        // of its outlines are merged into one array, replaced by
                                        // the result of `Main.gVlExtrect` with 0.0, and placed by
                                        // the part matrix.
                                        Vertex2Array cutContour = partVM.Model.CutContour ?? partVM.GetDefaultCutContour(false);

                                        for (int i = 0; i < cutContour.len(); ++i)
                                            outlinesUnion.append(cutContour.getVertexArray(i));

                                        VertexArray newContour = Main.gVlExtrect(outlinesUnion, 0.0);
                                        newContour.transformBy(partVM.Model.Matrix);
                                        partVM.SetCutContour(new Vertex2Array(newContour));
                                    }
                                    break;
                            }
                        }
                    }, new Predicate<object?>[] { (o) => CurrentPartVM is BarPartDefVM partVM && partVM.SelectedCutContour.IsEnabled });
                }
                return _CmdEditCutContour;
            }
        }

        private ICommand? _CmdEditSimpleContour;

        /// <summary>
        /// The parameter is the chosen simplified-contour type. `Manual` picks new regions and
        /// restores the previous type on failure. `DefaultBlock` clears the simplified contour when
        /// the type changes. Other types need no action.
        /// </summary>
        public ICommand CmdEditSimpleContour
        {
            get
            {
                if (_CmdEditSimpleContour is null)
                {
                    _CmdEditSimpleContour = new RelayCommand((o) =>
                    {
                        if (CurrentPartVM is BarPartDefVM partVM && o is ContourType ctChanged)
                        {
                            switch (ctChanged)
                            {
                                case ContourType.Contour:
                                case ContourType.Lav:
                                    break;
                                case ContourType.Manual:
                                    var ctPrevState = partVM.SelectedSimpleContour.Value;
                                    if (!SelectAndSetSimplifiedContour(partVM, out var statusTextCM))
                                    {
                                        StatusText = statusTextCM;
                                        partVM.SelectedSimpleContour.SetValue(ctPrevState);
                                    }
                                    break;
                                case ContourType.DefaultBlock:
                                    if (ctChanged != partVM.SelectedSimpleContour.Value)
                                    {
                                        partVM.SetSimplifiedContour(null);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }, new Predicate<object?>[] { (o) => CurrentPartVM is BarPartDefVM partVM && partVM.SelectedSimpleContour.IsEnabled });
                }
                return _CmdEditSimpleContour;
            }
        }

        #endregion

        #region Model Reset

        /// <summary>
        /// Resets the reader, records a navigation entry for the reset state, then reloads.
        /// `ReloadModel` calls this again when the user answers No to an unsupported definition.
        /// </summary>
        private void CreateNewDefinition()
        {
            Reader.Reset();
            AddNavigationEntry();
            ReloadModel();
        }

        /// <summary>
        /// Rebuilds `Model` from the reader's source and returns to the main tab. The changed flag
        /// is cleared first and then set from the reader's edited state. An unsupported definition
        /// completes with `EXTENDED`, starts a new definition, or completes with `CANCELLED`. Any
        /// other error is logged and completes with `ERROR`.
        /// </summary>
        private void ReloadModel()
        {
            SetChangedFlag(false);

            try
            {
                BarDef? newModel = Reader.ReadFromSource();
                Model = newModel;
                SetChangedFlag(Reader.SourceEdited);

                SelectedTabItem = TabItem.MAIN;
            }
            catch (BarDefinitionNotSupportedException)
            {
                switch (ExtendedMessageBox())
                {
                    case MessageBoxResult.Yes:
                        CompleteAction?.Invoke(ReturnCode.EXTENDED);
                        break;
                    case MessageBoxResult.No:
                        CreateNewDefinition();
                        break;
                    default:
                        CompleteAction?.Invoke(ReturnCode.CANCELLED);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
                CompleteAction?.Invoke(ReturnCode.ERROR);
            }
        }

        #endregion

        #region Model Updates

        /// <summary>
        /// Edits are written into the reader as they happen by the `Save*` methods, so apply adds
        /// nothing and is always allowed.
        /// </summary>
        protected override void OnApply() { }
        protected override bool CanApply()
        {
            return true;
        }

        /// <summary>
        /// Notifications are off while the reader refreshes the model. `NotifyAll` then announces
        /// everything once, which also triggers preview invalidation once.
        /// </summary>
        protected override void UpdateModel()
        {
            DisableNotifications();

            Reader.UpdateFromSource(Model);

            EnableNotifications();
            NotifyAll();
        }

        /// <summary>
        /// Every save override writes into the reader's source and marks the definition changed;
        /// `SaveModel` lets the caller skip the flag.
        /// </summary>
        protected override void SaveModel(bool setChangedFlag = true)
        {
            Reader.WriteToSource(Model);
            if (setChangedFlag)
            {
                SetChangedFlag(true);
            }
        }

        protected override void SavePart(IBarPartDef part)
        {
            Reader.WriteToSource(part, part.Key);
            SetChangedFlag(true);
        }

        protected override void SaveVariants()
        {
            Reader.WriteToSource(Model, Model.Variants);
            SetChangedFlag(true);
        }

        protected override void SaveGlazingPart(BarGlazingPart model, BarGlazing parent)
        {
            Reader.WriteToSource(model, parent);
            SetChangedFlag(true);
        }

        #endregion

        #region Outer

        /// <summary>
        /// A null definition throws. Navigation and reload happen only when the reader reports that
        /// it loaded the definition. Errors are logged and leave the editor as it was.
        /// </summary>
        protected override void LoadBarDefinition(BarDef barDef)
        {
            if (barDef is null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (Reader.LoadBarDefinition(barDef))
                {
                    AddNavigationEntry();
                    ReloadModel();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }
        }

        protected override bool SaveToDataBase(bool saveAs)
        {
            return SaveToDataBase(saveAs, true);
        }

        /// <summary>
        /// Plain save uses the window handle directly, while save-as passes it as `Int64`. The
        /// navigation entry is recorded after saving, so it picks up the identifier the reader
        /// holds afterwards.
        /// </summary>
        protected bool SaveToDataBase(bool saveAs, bool createNavigationEntry)
        {
            bool saved;
            if (!saveAs)
            {
                saved = LspDlg.ObjSaveMute(_StringBar, WindowHandle);
            }
            else
            {
                saved = LspDlg.ObjSaveAs(_StringBar, WindowHandle.ToInt64());
            }

            if (createNavigationEntry)
            {
                AddNavigationEntry();
            }

            return saved;
        }

        /// <summary>
        /// Converts parts into references to newly saved definitions. Each part is copied into the
        /// edit object and saved as a new library object, then re-read as a `BarDef`. After the
        /// reader data is put back, each converted part is replaced in the model by a reference
        /// part. An exception in the loop clears the mapping, so nothing is converted. Returns true
        /// when at least one part was converted.
        /// </summary>
        protected override bool ConvertToReference(List<IBarPartDef> parts)
        {
            DataItem? originalData = Reader.CopyData(); // Original bar definition when loaded
            Dictionary<IBarPartDef, BarDef> mapping = new Dictionary<IBarPartDef, BarDef>();
            try
            {
                foreach (var part in parts)
                {
                    if (BarDefReader.CopyToEditObj(originalData, part))
                    {
                        // The save-as passes false for navigation, so these temporary saves do not
                        // enter the history.
                        if (SaveToDataBase(true, false))
                        {
                            using (DtaFilePointer objPtr = DtaFilePointer.open(DtaType.OBJECT, DtaFilePointer.kRead, Reader.Source))
                            {
                                Ename? barDefID = null;
                                objPtr.get(_KeyBarObj, ref barDefID);
                                if (!Ename.isNullOrEmpty(barDefID))
                                {
                                    BarDef barDef = Reader.ReadFromXR(barDefID);
                                    mapping.Add(part, barDef);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
                mapping.Clear();
            }
            // Runs on success and failure alike, before any reference is added, so the reader
            // holds the definition's own data again.
            Reader.Restore(originalData);

            foreach (var pair in mapping) // Source barDefs are not modified in this scope!
            {
                string key = Reader.AddReferencePart(pair.Value, pair.Key);
                Model.RemovePart(pair.Key.Key);
                var referenceModel = new BarReferencePartDef(key, pair.Value, Model.DefinitionUnit);
                Reader.UpdateFromSource(referenceModel, key);
                // An extension part keeps its relation: the part it extended is looked up by
                // `ExtendedPartId` and set as the extension target of the new reference.
                if (pair.Key.IsExtension)
                {
                    var extendedPart = Model.Parts.Select(p => p.Value).Where(p => p.Key == pair.Key.ExtendedPartId).FirstOrDefault() as IExtendablePart;
                    Model.SetPartExtension(referenceModel, extendedPart);
                }
                Model.AddPart(referenceModel, key);
            }

            return mapping.Count > 0;
        }

        /// <summary>
        /// Opens the external object editor for object parts only; other parts and null are
        /// ignored. A null result from the editor means nothing changed. Otherwise the data is
        /// stored in the reader, the definition is marked changed and the part view refreshes.
        /// </summary>
        protected override void EditObjectPart(BarPartDefVM partVM)
        {
            if (partVM is null || !partVM.IsObjectPart)
            {
                return;
            }

            // For `BLECH` parts the global `*BENDED*` setting is cleared and then set to this
            // part's sheet data before the editor opens.
            if (partVM.Model.GenType == "BLECH")
            {
                // Restore previous settings
                Main.cfgSet("*BENDED*", null);
                DataItem? sheetData = Reader.GetSheetBended(partVM.Key);
                Main.cfgSet("*BENDED*", sheetData);
            }
            DataItem? genData = LspFcn.athObjEdit(Reader.GetPartGenData(partVM.Key), 1, WindowHandle);
            if (genData is not null)
            {
                Reader.SetPartGenData(partVM.Model, genData);
                SetChangedFlag(true);
                partVM.Refresh();
            }
        }

        /// <summary>
        /// A cancelled pick returns null without a message. An unsuitable definition, an
        /// unsupported one or any other error shows the unsuitable-reference message and returns
        /// null.
        /// </summary>
        protected override BarDef? SelectBarDefReference(BarDef? previous)
        {
            try
            {
                BarDef? barReference = SelectBarDefinition(previous);
                if (barReference is not null && !BarReferencePartDef.IsSuitableReference(barReference))
                {
                    System.Windows.MessageBox.Show(_MessageReferenceUnsuitable);
                    return null;
                }
                return barReference;
            }
            catch (BarDefinitionNotSupportedException) { }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }
            System.Windows.MessageBox.Show(_MessageReferenceUnsuitable);

            return null;
        }

        /// <summary>
        /// The previously chosen definition's cached identifier is passed as the picker's starting
        /// selection; a null `previous` passes null.
        /// </summary>
        private BarDef? SelectBarDefinition(BarDef? previous)
        {
            Ename? idTopDef = previous is null ? null : Reader.GetIdFromCache(previous);
            Ename? idDef = LibLoadCmd.SelectDefinition(LibraryType.Lib, LibraryObjectType.Definition, idTopDef);
            if (!Ename.isNullOrEmpty(idDef))
            {
                return Reader.ReadFromXR(idDef);
            }
            return null;
        }

        /// <summary>
        /// Adds a reference part. The picked definition's identifier is compared with the `OBJ`
        /// identifier of the reader's source to refuse self-reference. The reference is then added
        /// to the reader and the model, attached in the current glazing definition if that holds
        /// its key, saved, and selected in the list of the tab shown.
        /// </summary>
        protected override void AddReferencePart()
        {
            BarDef? barReference = SelectBarDefReference(null);

            if (barReference is null)
            {
                return; // No reference selected or wrongly selected
            }

            Ename referenceID = Reader.GetIdFromCache(barReference);
            Ename? currentReferenceID = null;

            using (DtaFilePointer objPtr = DtaFilePointer.open(DtaType.OBJECT, DtaFilePointer.kRead, Reader.Source))
            {
                objPtr.get(new DataKey("", "OBJ"), ref currentReferenceID);
            }

            if (referenceID.Equals(currentReferenceID))
            {
                System.Windows.MessageBox.Show(_MessageReferenceUnsuitable);
                return; // A Bar cannot reference itself
            }

            // Null means there is no existing part to replace, unlike `ConvertToReference`, which
            // passes the replaced part.
            string key = Reader.AddReferencePart(barReference, null);
            var referenceModel = new BarReferencePartDef(key, barReference, Model.DefinitionUnit);
            Reader.UpdateFromSource(referenceModel, key);
            Model.AddPart(referenceModel, key);

            if (CurrentGlazingDefinition is not null && CurrentGlazingDefinition.Parts.ContainsKey(key))
            {
                CurrentGlazingDefinition.Parts[key].Attach = AttachmentState.Attached;
            }

            SaveModel();

            BarPartDefVM? newPartVM = Parts.FirstOrDefault(p => p.Key == key);
            if (newPartVM is not null)
            {
                if (SelectedTabItem == TabItem.GLAZING)
                {
                    SelectedGlazingParts.Clear();
                    SelectedGlazingParts.Add(newPartVM);
                }
                else if (SelectedTabItem == TabItem.MAIN)
                {
                    SelectedParts.Clear();
                    SelectedParts.Add(newPartVM);
                }
            }
        }
        #endregion

        #region PickPoint

        /// <summary>
        /// Lets the user pick a point with the whole definition shown as background. The definition
        /// is made into a block scaled to drawing units. An empty unnamed block serves as the
        /// dragged marker, and each block gets a point at its origin. The marker is translated from
        /// `basePoint` with the pick-point options. Returns the position in drawing units, or null
        /// on cancel or error.
        /// </summary>
        protected override Point3d? PickPoint(Point3d? basePoint)
        {
            string definitionCs = CreateBlock(Reader.Source);
            string passiveBlock = BlockHelper.CreateScaledBlock(definitionCs, Model.DefinitionUnit, Main.acad_insunit());
            InsertOriginPoint(passiveBlock);
            string blockname;
            Autodesk.AutoCAD.DatabaseServices.Database database = AcadApplication.DocumentManager.CurrentDocument.Database;
            using (Transaction transaction = database.TransactionManager.StartTransaction())
            {
                var block = BlockHelper.CreateUnnamedBlock(transaction, database);
                blockname = block.Name;
                transaction.Commit();
            }
            InsertOriginPoint(blockname);

            Point3d? point = null;
            this.ExecuteWithUserInteraction(() =>
            {
                using (IsolatedInputContext isolatedInputContext = new IsolatedInputContext())
                {
                    try
                    {
                        isolatedInputContext.Emplace(passiveBlock);
                        TransformationResult result = isolatedInputContext.RequestTransform(blockname, basePoint, new Radians(0.0), new TransformationType[] { TransformationType.Translation }, _PickPointEditOptions);
                        if (!result.Canceled)
                        {
                            point = result.Position;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.logException(ex);
                    }
                }
            });
            return point;
        }
        #endregion
        #region Edit

        /// <summary>
        /// `GetScalingToDwg` and `GetScalingFromDwg` build uniform scaling matrices between the
        /// definition unit and the drawing's insertion unit, in opposite directions.
        /// </summary>
        private Matrix3d GetScalingToDwg()
        {
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, Model.DefinitionUnit, Main.acad_insunit());
            Matrix3d turnedIntoDwg = new Matrix3d();
            turnedIntoDwg.setToScaling(scalingFactor);

            return turnedIntoDwg;
        }

        private Matrix3d GetScalingFromDwg()
        {
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, Main.acad_insunit(), Model.DefinitionUnit);
            Matrix3d turnedIntoModel = new Matrix3d();
            turnedIntoModel.setToScaling(scalingFactor);

            return turnedIntoModel;
        }

        /// <summary>
        /// Moves or rotates one part. The background block is the default-glazing definition
        /// without this part; the dragged block holds only this part, at identity placement. Both
        /// are scaled to drawing units. Example: translation (100,0,0) with factor 0.1 inserts at
        /// (10,0,0); a result of (12,0,0) scaled back by 10 stores (120,0,0) together with the new
        /// rotation.
        /// </summary>
        private void Edit(BarPartDefVM partVM, TransformationType[] transformationTypes, TransformationOptions options)
        {
            if (partVM is null)
            {
                throw new ArgumentNullException();
            }
            string passiveBlock = CreateBlock(Model.DefaultGlazing, new List<string> { partVM.Key });
            string activeBlock = CreateBlock(partVM);


            // Scale blocks for interactive transformation
            lUnit acad_insunit = Main.acad_insunit();
            string scaledPassiveBlock = BlockHelper.CreateScaledBlock(passiveBlock, partVM.DefinitionUnit, acad_insunit);
            string scaledActiveBlock = BlockHelper.CreateScaledBlock(activeBlock, partVM.DefinitionUnit, acad_insunit);

            // Scale translation
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, partVM.DefinitionUnit, acad_insunit);
            Point3d scaledInsertPoint = new Vector3d(partVM.Translation.Value).scale(scalingFactor).asPoint();

            try
            {
                TransformationResult result = ExecuteEditing(scaledActiveBlock, scaledPassiveBlock, scaledInsertPoint, partVM.Rotation.Value, transformationTypes, options);
                if (!result.Canceled)
                {
                    // Restore to model scale
                    scalingFactor = 1.0; // mm to mm
                    Main.acad_unit_cv(ref scalingFactor, acad_insunit, partVM.DefinitionUnit);
                    // Update model
                    partVM.Translation.Value = result.Position.asVector().scale(scalingFactor);
                    partVM.Rotation.Value = result.Rotation;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }
        }

        /// <summary>
        /// Edits a glazing part. In the default glazing this is the same as editing its part.
        /// Otherwise the part matrix and the glazing matrix are combined to get the starting
        /// position and X-axis angle. The result is rebuilt as a matrix and moved back into the
        /// part's frame with the inverse part matrix, giving the glazing part's local translation
        /// and angle.
        /// </summary>
        private void Edit(BarGlazingPartVM glazingPartVM, TransformationType[] transformationTypes, TransformationOptions options)
        {
            if (glazingPartVM is null)
            {
                throw new ArgumentNullException();
            }

            BarPartDefVM? partVM = Parts.FirstOrDefault(p => p.Key == glazingPartVM.Key);

            if (CurrentGlazingDefinition == Model.DefaultGlazing)
            {
                Edit(partVM, transformationTypes, options);
            }
            else
            {   // Edit glazing part in similar manner (parameters) to default glazing

                // There is only one difference between moving a glazing in default or in a modified definition:
                // In the default definition the part is completely removed from the main set and moved to the glazing,
                // whereas in an extra-definition the part must remain in the main set.

                string passiveBlock = CreateBlock(CurrentGlazingDefinition, new List<string> { glazingPartVM.Key });
                string activeBlock = CreateBlock(glazingPartVM, CurrentGlazingDefinition);

                Matrix3d matrixPart = partVM.Model.Matrix;
                Matrix3d matrix = matrixPart.multiply(glazingPartVM.Model.Matrix);

                // The starting rotation is the angle of the combined matrix's X axis from the
                // origin.
                var angleX = new Radians(Main.angle(Point3d.kOrigin, matrix.axis(0).asPoint()));

                // Scale blocks for interactive transformation
                lUnit acad_insunit = Main.acad_insunit();
                string scaledPassiveBlock = BlockHelper.CreateScaledBlock(passiveBlock, glazingPartVM.DefinitionUnit, acad_insunit);
                string scaledActiveBlock = BlockHelper.CreateScaledBlock(activeBlock, glazingPartVM.DefinitionUnit, acad_insunit);

                // Scale translation
                double scalingFactor = 1.0; // mm to mm
                Main.acad_unit_cv(ref scalingFactor, glazingPartVM.DefinitionUnit, acad_insunit);
                Point3d scaledInsertPoint = matrix.translation().scale(scalingFactor).asPoint();

                try
                {
                    TransformationResult result = ExecuteEditing(scaledActiveBlock, scaledPassiveBlock, scaledInsertPoint, angleX, transformationTypes, options);
                    if (!result.Canceled)
                    {
                        // Restore to model scale
                        scalingFactor = 1.0; // mm to mm
                        Main.acad_unit_cv(ref scalingFactor, acad_insunit, glazingPartVM.DefinitionUnit);
                        var newMatrix = new Matrix3d();
                        newMatrix.setToSRM(glazingPartVM.Model.Scale, result.Rotation.Value, result.Position.asVector().scale(scalingFactor));
                        // Applying the inverse part matrix turns the drawn placement, which
                        // includes the part, into the glazing part's own placement relative to its
                        // part.
                        newMatrix = matrixPart.inverse().multiply(newMatrix);

                        Vector3d translation = newMatrix.translation();
                        Radians xAngle = new Radians(Main.angle(Point3d.kOrigin, newMatrix.axis(0).asPoint()));
                        // Update model
                        glazingPartVM.Translation.Value = translation;
                        glazingPartVM.Rotation.Value = xAngle;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionLogger.logException(ex);
                }
            }
        }

        /// <summary>
        /// Translates several glazing parts together. In the default glazing this goes to the
        /// part-list overload. Otherwise the first part's combined placement is the reference point
        /// and starts at rotation zero. The dragged displacement is turned into each part's local
        /// frame and applied with `Move`.
        /// </summary>
        private void Edit(List<BarGlazingPartVM> barGlazingPartVMs, TransformationType[] transformationTypes, TransformationOptions options)
        {
            if (barGlazingPartVMs is null)
            {
                throw new ArgumentNullException();
            }

            List<string> keys = barGlazingPartVMs.Select(p => p.Key).ToList();

            string passiveBlock;
            string activeBlock;
            Vector3d globalOffset;

            if (CurrentGlazingDefinition == Model.DefaultGlazing)
            {
                var barParts = Parts.Where(p => keys.Contains(p.Key));
                Edit(barParts.ToList(), transformationTypes, options);
                return;
            }

            var firstGlazingPartVM = barGlazingPartVMs.First();
            Point3d globalReferencePoint = Parts.FirstOrDefault(p => p.Key == firstGlazingPartVM.Key).Model.Matrix.multiply(firstGlazingPartVM.Model.Matrix).translation().asPoint();
            globalOffset = globalReferencePoint.asVector().scale(-1.0);
            passiveBlock = CreateBlock(CurrentGlazingDefinition, keys);
            activeBlock = CreateBlock(barGlazingPartVMs, globalOffset, CurrentGlazingDefinition);


            // Scale blocks for interactive transformation
            lUnit acad_insunit = Main.acad_insunit();
            string scaledPassiveBlock = BlockHelper.CreateScaledBlock(passiveBlock, CurrentGlazingDefinition.DefinitionUnit, acad_insunit);
            string scaledActiveBlock = BlockHelper.CreateScaledBlock(activeBlock, CurrentGlazingDefinition.DefinitionUnit, acad_insunit);

            // Scale Translation
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, CurrentGlazingDefinition.DefinitionUnit, acad_insunit);
            Point3d scaledGlobalInsertPoint = globalReferencePoint.asVector().scale(scalingFactor).asPoint();

            Radians baseXAxisAngle = new Radians(0.0); // No default value for case of single global transformation

            try
            {
                TransformationResult result = ExecuteEditing(scaledActiveBlock, scaledPassiveBlock, scaledGlobalInsertPoint, baseXAxisAngle, transformationTypes, options);
                if (!result.Canceled)
                {
                    // Restore to model scale
                    scalingFactor = 1.0; // mm to mm
                    Main.acad_unit_cv(ref scalingFactor, acad_insunit, CurrentGlazingDefinition.DefinitionUnit);
                    // Only the displacement is kept. Example: insertion (50,0,0), result (60,5,0),
                    // factor 1 gives (10,5,0), which is then turned into each part's local frame.
                    Vector3d globalTranslation = result.Position.subtract(scaledGlobalInsertPoint).scale(scalingFactor);
                    // Update model
                    barGlazingPartVMs.ForEach(gp =>
                    {
                        BarPartDefVM partVM = Parts.FirstOrDefault(p => p.Key == gp.Key);
                        Vector3d localTranslation = new Vector3d(globalTranslation); // Local position when transformed into default definition
                        localTranslation.transformBy(partVM.Model.Matrix.inverse()); // Default definition
                        gp.Move(localTranslation);
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }
        }

        /// <summary>
        /// Moves several parts together. The first part's translation is the reference: the dragged
        /// block is built shifted by its negative, so that part sits at the origin. The scaled
        /// displacement goes to every part. Example: first part at (100,0,0), factor 1, result
        /// (130,20,0) moves all parts by (30,20,0).
        /// </summary>
        private void Edit(List<BarPartDefVM> barPartVMs, TransformationType[] transformationTypes, TransformationOptions options)
        {
            if (barPartVMs is null)
            {
                throw new ArgumentNullException();
            }

            Point3d firstPartTranslation = barPartVMs.First().Translation.Value.asPoint();
            Vector3d offset = firstPartTranslation.asVector().scale(-1.0);

            List<string> keys = barPartVMs.Select(p => p.Key).ToList();

            string passiveBlock = CreateBlock(Model.DefaultGlazing, keys);
            string activeBlock = CreateBlock(barPartVMs, offset);

            // Scale blocks for interactive transformation
            lUnit acad_insunit = Main.acad_insunit();
            string scaledPassiveBlock = BlockHelper.CreateScaledBlock(passiveBlock, Model.DefinitionUnit, acad_insunit);
            string scaledActiveBlock = BlockHelper.CreateScaledBlock(activeBlock, Model.DefinitionUnit, acad_insunit);

            // Scale translation
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, Model.DefinitionUnit, acad_insunit);
            Point3d scaledInsertPoint = firstPartTranslation.asVector().scale(scalingFactor).asPoint();

            var baseXAxisAngle = new Radians(0.0); // No default value for case of single global transformation

            try
            {
                TransformationResult result = ExecuteEditing(scaledActiveBlock, scaledPassiveBlock, scaledInsertPoint, baseXAxisAngle, transformationTypes, options);
                if (!result.Canceled)
                {
                    // Restore to model scale
                    scalingFactor = 1.0; // mm to mm
                    Main.acad_unit_cv(ref scalingFactor, acad_insunit, Model.DefinitionUnit);
                    Vector3d translation = result.Position.subtract(scaledInsertPoint).scale(scalingFactor);
                    // Update model
                    barPartVMs.ForEach(p => p.Move(translation));
                }
            }

            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }

        }

        /// <summary>
        /// Moves or rotates a variant: the original definition is the background and the
        /// replacement is dragged. Returns without action when either has no cached identifier.
        /// Each block is scaled from its own definition unit; the position uses the variant's unit.
        /// </summary>
        private void Edit(BarDefVariantVM variantVM, TransformationType[] transformationTypes, TransformationOptions options)
        {
            if (variantVM is null)
            {
                throw new ArgumentNullException();
            }

            Ename idBarDef = Reader.GetIdFromCache(variantVM.Model.Original);
            Ename idReplacement = Reader.GetIdFromCache(variantVM.Model.Replacement);
            if (Ename.isNullOrEmpty(idBarDef) || Ename.isNullOrEmpty(idReplacement))
            {
                return;
            }
            string passiveBlock = CreateBlock(idBarDef);
            string activeBlock = CreateBlock(idReplacement);

            // Scale blocks for interactive transformation
            lUnit acad_insunit = Main.acad_insunit();
            string scaledPassiveBlock = BlockHelper.CreateScaledBlock(passiveBlock, variantVM.Model.Original.DefinitionUnit, acad_insunit);
            string scaledActiveBlock = BlockHelper.CreateScaledBlock(activeBlock, variantVM.Model.Replacement.DefinitionUnit, acad_insunit);

            // Scale translation
            double scalingFactor = 1.0; // mm to mm
            Main.acad_unit_cv(ref scalingFactor, variantVM.DefinitionUnit, acad_insunit);
            Point3d scaledInsertPoint = new Vector3d(variantVM.Translation.Value).scale(scalingFactor).asPoint();

            try
            {
                TransformationResult result = ExecuteEditing(scaledActiveBlock, scaledPassiveBlock, scaledInsertPoint, variantVM.Rotation.Value, transformationTypes, options);
                if (!result.Canceled)
                {
                    // Restore to model scale
                    scalingFactor = 1.0; // mm to mm
                    Main.acad_unit_cv(ref scalingFactor, acad_insunit, variantVM.DefinitionUnit);
                    // Update model
                    variantVM.Translation.Value = result.Position.asVector().scale(scalingFactor);
                    variantVM.Rotation.Value = result.Rotation;

                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.logException(ex);
            }
        }

        /// <summary>
        /// Adds an origin point to the background block, places it in an isolated input context and
        /// asks the user to transform the dragged block from `insertPoint` and `rotation`. Callers
        /// check `Canceled` before using the result.
        /// </summary>
        private TransformationResult ExecuteEditing(string activeBlock, string passiveBlock, Point3d insertPoint, Radians rotation, TransformationType[] transformationTypes, TransformationOptions options)
        {
            TransformationResult? result = null;
            InsertOriginPoint(passiveBlock);
            this.ExecuteWithUserInteraction(() =>
            {
                using (IsolatedInputContext isolatedInputContext = new IsolatedInputContext())
                {
                    isolatedInputContext.Emplace(passiveBlock);
                    result = isolatedInputContext.RequestTransform(activeBlock, insertPoint, rotation, transformationTypes, options);
                }
            });
            return result!;
        }

        /// <summary>
        /// Writes translation, rotation, scale and the matrix built from them, so all four entries
        /// stay consistent. A null target throws.
        /// </summary>
        private static void SetTransformation(DataItem where, Vector3d translation, Radians rotation, Point3d scale)
        {
            if (where is null)
            {
                throw new ArgumentNullException();
            }

            Matrix3d matrix = new Matrix3d();
            matrix.setToSRM(scale, rotation.Value, translation);
            where.set("MOV", translation);
            where.set("ROT", rotation.Value);
            where.set("SCAL", scale);
            where.set("MTX", matrix);
        }

        /// <summary>
        /// Base parameters for block creation; the overload below adds the glazing clamping under
        /// `GD1` and `GD2` when a glazing is given.
        /// </summary>
        private static DataItem GetParmData()
        {
            DataItem parmData = new DataItem();
            parmData.set("IS_VLC", true);
            parmData.set("NO_AXIS", false);
            return parmData;
        }

        private static DataItem GetParmData(BarGlazing glazing)
        {
            DataItem parmData = GetParmData();
            if (glazing is not null)
            {
                parmData.set("GD1", glazing.Clamping);
                parmData.set("GD2", glazing.Clamping);
            }
            return parmData;
        }

        /// <summary>
        /// Builds the dragged block for several parts from a copy of the reader data. `BT` is
        /// replaced by just these parts, each shifted by `offset` and without subtraction. The
        /// default glazing group is reduced to their entries, shifted the same way and attached.
        /// Returns the name `Main.barCsBlk0` gives the block.
        /// </summary>
        private string CreateBlock(List<BarPartDefVM> partsToInclude, Vector3d offset)
        {
            DataItem dataBarDef = Reader.CopyData() ?? new DataItem();
            DataItem dataParts = new DataItem();
            partsToInclude.ForEach(p =>
            {
                DataItem data = dataBarDef.get(new[] { "BT", p.Key });
                SetTransformation(data, p.Model.Translation.sum(offset), p.Model.Rotation, p.Model.Scale);
                data.set("SUBTRACT", null); // Remove subtraction explicitly and do not merge
                dataParts.set(p.Key, data);
            });
            dataBarDef.set("BT", dataParts);

            BarGlazing? glazing = Model.DefaultGlazing;
            if (glazing is not null)
            {
                DataItem dataGlazing = new DataItem();
                string GD = Main.strGdKey(glazing.Clamping);
                DataKey keyGlazing = new DataKey("GLAZING", "GD", GD);
                partsToInclude.ForEach(p =>
                {
                    DataItem data = dataBarDef.get(DataKey.concat(keyGlazing, p.Key));
                    SetTransformation(data, p.Model.Translation.sum(offset), p.Model.Rotation, p.Model.Scale);
                    data.set("ATTACH", 1); // Always move with part
                    dataGlazing.set(p.Key, data);
                });
                dataBarDef.set(keyGlazing, dataGlazing);
            }

            DataItem dataParm = GetParmData(glazing);
            return Main.barCsBlk0(dataBarDef, dataParm);
        }

        /// <summary>
        /// Builds the dragged block for one part from a copy of the reader data. `BT` and the
        /// default glazing group are cleared and refilled with only this part's entry, placed at
        /// the origin with zero rotation and its own scale. If the part has no `BT` entry, `BT` is
        /// left unchanged.
        /// </summary>
        private string CreateBlock(BarPartDefVM partVM)
        {
            DataItem dataBarDef = Reader.CopyData() ?? new DataItem();
            DataKey keyPart = new DataKey("BT", partVM.Key);
            DataItem dataPart = dataBarDef.get(keyPart);
            if (dataPart is not null)
            {
                dataBarDef.set("BT", null);
                SetTransformation(dataPart, new Vector3d(), new Radians(0.0), partVM.Model.Scale);
                dataPart.set("SUBTRACT", null); // Remove subtraction explicitly and do not merge
                dataBarDef.set(keyPart, dataPart);
            }

            BarGlazing? glazing = Model.DefaultGlazing;
            if (glazing is not null)
            {
                string GD = Main.strGdKey(glazing.Clamping);
                DataKey keyGlazing = new DataKey("GLAZING", "GD", GD, partVM.Key);
                DataItem dataGlazing = dataBarDef.get(keyGlazing);
                if (dataGlazing is not null)
                {
                    // The whole glazing group is cleared before the single entry is written back,
                    // leaving only this part's glazing entry.
                    dataBarDef.set(new DataKey("GLAZING", "GD", GD), null); // Remove glazing
                    SetTransformation(dataGlazing, new Vector3d(), new Radians(0.0), partVM.Model.Scale);
                    dataGlazing.set("ATTACH", 1); // Always move part
                    dataBarDef.set(keyGlazing, dataGlazing);
                }
            }

            DataItem dataParm = GetParmData(glazing);
            return Main.barCsBlk0(dataBarDef, dataParm);
        }

        /// <summary>
        /// Builds the dragged block for a glazing part of a non-default glazing; the default
        /// glazing goes through the part overload. The part's default glazing entry is reset to the
        /// origin and kept. The current glazing group is reduced to this part's entry at the origin
        /// and attached, and the part's subtraction is removed.
        /// </summary>
        private string CreateBlock(BarGlazingPartVM glazingPartVM, BarGlazing glazing)
        {
            var partVM = Parts.FirstOrDefault(p => p.Key == glazingPartVM.Model.Key);
            if (glazing == Model.DefaultGlazing)
            {
                return CreateBlock(partVM); // Same algorithm as part
            }

            DataItem dataBarDef = Reader.CopyData() ?? new DataItem();

            if (Model.DefaultGlazing is not null)
            {
                string GD_Main = Main.strGdKey(Model.DefaultGlazing.Clamping);
                DataKey keyGlazing = new DataKey("GLAZING", "GD", GD_Main, glazingPartVM.Key);
                DataItem dataGlazing = dataBarDef.get(keyGlazing);
                if (dataGlazing is not null)
                {
                    SetTransformation(dataGlazing, new Vector3d(), new Radians(0.0), glazingPartVM.Model.Scale);
                    dataBarDef.set(keyGlazing, dataGlazing);
                }
            }

            if (glazing is not null)
            {
                string GD = Main.strGdKey(glazing.Clamping);
                DataKey keyGlazingDefinition = new DataKey("GLAZING", "GD", GD, glazingPartVM.Key);
                DataItem dataGlazingDefinition = dataBarDef.get(keyGlazingDefinition);
                if (dataGlazingDefinition is not null)
                {
                    dataBarDef.set(new DataKey("GLAZING", "GD", GD), null); // Remove glazing
                    SetTransformation(dataGlazingDefinition, new Vector3d(), new Radians(0.0), glazingPartVM.Model.Scale);
                    dataGlazingDefinition.set("ATTACH", 1); // Always move part
                    dataBarDef.set(keyGlazingDefinition, dataGlazingDefinition);
                    dataBarDef.set(new DataKey("BT", partVM.Key, "SUBTRACT"), null);
                }
            }

            DataItem dataParm = GetParmData(glazing);
            return Main.barCsBlk0(dataBarDef, dataParm);
        }

        /// <summary>
        /// Builds the dragged block for several glazing parts of a non-default glazing. `BT`, the
        /// current glazing group and the default glazing group are each reduced to the selected
        /// keys. Current glazing entries are shifted by the global offset, turned into each part's
        /// local frame, and attached. Subtractions of the selected parts are removed.
        /// </summary>
        private string CreateBlock(List<BarGlazingPartVM> glazingPartVMs, Vector3d globalOffset, BarGlazing glazing)
        {
            // Create bar definition editing other parts -> pasive
            // Create bar definition editing relevant parts -> active
            if (glazing == Model.DefaultGlazing)
            {
                var keys = glazingPartVMs.Select(p => p.Key);
                var barParts = Parts.Where(p => keys.Contains(p.Key));
                CreateBlock(barParts.ToList(), globalOffset);
            }

            DataItem dataBarDef = Reader.CopyData() ?? new DataItem();
            var GD = Main.strGdKey(glazing.Clamping);
            DataKey keyGlazing = new DataKey("GLAZING", "GD", GD);
            DataKey keyDefaultGlazing = new DataKey("GLAZING", "GD", Model.DefaultGlazingKey);
            DataItem dataGlazingParts = new DataItem();
            DataItem dataDefaultGlazing = new DataItem();
            DataItem dataParts = new DataItem();
            glazingPartVMs.ForEach(gp =>
            {
                DataItem dataGlazingPart = dataBarDef.get(new[] { "GLAZING", "GD", GD, gp.Key });
                if (dataGlazingPart is not null)
                {
                    BarPartDefVM partVM = Parts.FirstOrDefault(p => p.Key == gp.Key);
                    Vector3d localOffset = new Vector3d(globalOffset); // Local position when transformed into default definition
                    localOffset.transformBy(partVM.Model.Matrix.inverse()); // Default definition

                    SetTransformation(dataGlazingPart, gp.Model.Translation.sum(localOffset), gp.Model.Rotation, gp.Model.Scale);
                    dataGlazingPart.set("ATTACH", 1); // Always move with part
                }
                dataBarDef.set(new[] { "BT", gp.Key, "SUBTRACT" }, null);
                // A key without a glazing entry is stored as null in the reduced glazing group.
                dataGlazingParts.set(gp.Key, dataGlazingPart);
                dataParts.set(gp.Key, dataBarDef.get(new[] { "BT", gp.Key }));
                dataDefaultGlazing.set(gp.Key, dataBarDef.get(DataKey.concat(keyDefaultGlazing, gp.Key)));
            });
            dataBarDef.set("BT", dataParts);
            dataBarDef.set(keyGlazing, dataGlazingParts);
            dataBarDef.set(keyDefaultGlazing, dataDefaultGlazing);

            DataItem dataParm = GetParmData(glazing);
            return Main.barCsBlk0(dataBarDef, dataParm);
        }

        /// <summary>
        /// Builds the background block: a copy of the reader data with the listed parts removed
        /// from `BT` and, when a glazing is given, from that glazing group. Its parameters match
        /// `GetParmData(glazing)`.
        /// </summary>
        private string CreateBlock(BarGlazing glazing, List<string>? partsToRemove = null)
        {
            DataItem dataBarDef = Reader.CopyData() ?? new DataItem();
            if (partsToRemove is not null)
            {
                partsToRemove.ForEach(p =>
                {
                    DataKey keyPart = new DataKey("BT", p);
                    dataBarDef.set(keyPart, null);
                    if (glazing is not null)
                    {
                        string GD = Main.strGdKey(glazing.Clamping);
                        DataKey keyGlazing = new DataKey("GLAZING", "GD", GD, p);
                        dataBarDef.set(keyGlazing, null);
                    }
                });
            }

            DataItem dataParm = new DataItem();
            dataParm.set("IS_VLC", true);
            dataParm.set("NO_AXIS", false);
            if (glazing is not null)
            {
                dataParm.set("GD1", glazing.Clamping);
                dataParm.set("GD2", glazing.Clamping);
            }
            return Main.barCsBlk0(dataBarDef, dataParm);
        }

        /// <summary>
        /// Builds a block from a stored definition object. It reads all of the object's data,
        /// closes the pointer, and uses the definition's `GLAZING`/`STD` value as clamping when
        /// that entry exists.
        /// </summary>
        private static string CreateBlock(Ename barDefId)
        {
            DtaFilePointer defPtr = DtaFilePointer.open(DtaType.OBJECT, DtaFilePointer.kRead, barDefId);
            DataItem barDefData = defPtr.get(null);
            DtaFilePointer.close(ref defPtr);

            DataItem parmData = new DataItem();
            parmData.set("IS_VLC", true);
            parmData.set("NO_AXIS", false);
            double stdGlazing = 0.0;
            if (barDefData.get(new object[] { "GLAZING", "STD" }, ref stdGlazing))
            {
                parmData.set("GD1", stdGlazing);
                parmData.set("GD2", stdGlazing);
            }
            return Main.barCsBlk0(barDefData, parmData);
        }

        /// <summary>
        /// Appends a point entity at (0,0,0) to the named block definition. Errors are logged, and
        /// the transaction is then disposed without commit, so AutoCAD discards the change.
        /// </summary>
        private static void InsertOriginPoint(string blockName)
        {
            Autodesk.AutoCAD.DatabaseServices.Database dBase = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (var transaction = dBase.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable? table = transaction.GetObject(dBase.BlockTableId, OpenMode.ForRead) as BlockTable;
                    if (table is not null)
                    {
                        ObjectId idblockDefinition = table[blockName];
                        BlockTableRecord? block = transaction.GetObject(idblockDefinition, OpenMode.ForWrite) as BlockTableRecord;
                        if (block is not null)
                        {
                            var origin = new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0);
                            var point = new Autodesk.AutoCAD.DatabaseServices.DBPoint(origin);
                            block.AppendEntity(point);
                            transaction.AddNewlyCreatedDBObject(point, true);
                        }
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    ExceptionLogger.logException(ex);
                }
            }
        }
        #endregion

        #region Preview

        /// <summary>
        /// Changes to placement, mirror, material, machining, cut or contour invalidate the main
        /// preview, and also the glazing and planar-angle previews when those features are enabled.
        /// </summary>
        protected override void OnPartPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnPartPropertyChanged(sender, e);

            if (e.PropertyName == "Translation"
                || e.PropertyName == "Rotation"
                || e.PropertyName == "SelectedMirrorAxis"
                || e.PropertyName == "Material"
                || e.PropertyName == "UseAsMachining"
                || e.PropertyName == "Cut"
                || e.PropertyName == "CutContour"
                || e.PropertyName == "SimplifiedContour"
                || e.PropertyName == "Contour"
            )
            {
                InvalidatePreview(NameOfCurrentPreview);
                if (IsGlazingEnabled)
                {
                    InvalidatePreview(nameof(GlazingPreview));
                }
                if (IsPlanarAngleEnabled)
                {
                    InvalidatePreview(nameof(PlanarAnglePreview));
                }
            }
        }

        /// <summary>
        /// Maps property names to the previews that depend on them; a view-mode change invalidates
        /// all four. The preview update methods notify their own names through here, but those
        /// names match none of these checks, so no loop arises.
        /// </summary>
        protected override void NotifyPropertyChanged(string propertyName)
        {
            base.NotifyPropertyChanged(propertyName);

            if (propertyName == "CurrentPartVM" || propertyName == NameOfGdxViewMode)
            {
                InvalidatePreview(NameOfCurrentPreview);
            }
            if (propertyName == "SelectedBarDefReference" || propertyName == "SelectedVariant" || propertyName == NameOfGdxViewMode)
            {
                InvalidatePreview(NameOfVariantPreview);
            }
            if (propertyName == "CurrentGlazingPartVM" || propertyName == "SelectedGlazingDefinition" || propertyName == NameOfGdxViewMode)
            {
                InvalidatePreview(nameof(GlazingPreview));
            }
            if (propertyName == "PlanarAngleVM" || propertyName == NameOfGdxViewMode)
            {
                InvalidatePreview(nameof(PlanarAnglePreview));
            }
        }

        /// <summary>
        /// Placement, attachment or reference changes redraw the glazing preview. The main preview
        /// is invalidated too when the sender's model belongs to the default glazing, because the
        /// main preview is drawn with the default glazing.
        /// </summary>
        protected override void OnGlazingPartPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnGlazingPartPropertyChanged(sender, e);

            if (e.PropertyName == "Rotation"
                || e.PropertyName == "SelectedMirrorAxis"
                || e.PropertyName == "Translation"
                || e.PropertyName == "Attach"
                || e.PropertyName == "Reference"
            )
            {
                InvalidatePreview(nameof(GlazingPreview));
                if (Model.DefaultGlazing is not null && Model.DefaultGlazing.Parts.Values.Contains((sender as BarGlazingPartVM).Model))
                {
                    InvalidatePreview(NameOfCurrentPreview);
                }
            }
        }

        protected override void OnPlanarAnglePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnPlanarAnglePropertyChanged(sender, e);
            InvalidatePreview(nameof(PlanarAnglePreview));
        }

        /// <summary>
        /// Only changes of the selected variant affect the variant preview.
        /// </summary>
        protected override void OnVariantPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            base.OnVariantPropertyChanged(sender, e);
            if ((sender as BarDefVariantVM) == SelectedVariant)
            {
                InvalidatePreview(NameOfVariantPreview);
            }
        }

        /// <summary>
        /// A change of `Parts` invalidates all previews. A tab change invalidates that tab's
        /// preview. This catches up on changes made while the tab was hidden, because
        /// `InvalidatePreview` ignores previews of tabs not shown. Unknown tabs map to the main
        /// preview, which is then ignored as well.
        /// </summary>
        protected override void UpdateDependencies(string propertyName)
        {
            base.UpdateDependencies(propertyName);

            if (propertyName == nameof(Parts))
            {
                InvalidatePreview(NameOfCurrentPreview);
                InvalidatePreview(NameOfVariantPreview);
                InvalidatePreview(nameof(GlazingPreview));
                InvalidatePreview(nameof(PlanarAnglePreview));
            }
            else if (propertyName == nameof(SelectedTabItem))
            {
                string nameOfProperty = SelectedTabItem == TabItem.MAIN ? NameOfCurrentPreview :
                                        SelectedTabItem == TabItem.VARIANTS ? NameOfVariantPreview :
                                        SelectedTabItem == TabItem.GLAZING ? nameof(GlazingPreview) :
                                        SelectedTabItem == TabItem.PLANAR_ANGLE ? nameof(PlanarAnglePreview) :
                                        NameOfCurrentPreview;
                InvalidatePreview(nameOfProperty);
            }
        }

        /// <summary>
        /// Schedules a rebuild on the current dispatcher only when the preview is still marked
        /// valid and its tab is shown. Clearing the flag collapses further invalidations until the
        /// rebuild runs. Example: three part changes in one update produce one rebuild.
        /// </summary>
        private void InvalidatePreview(string propertyName)
        {
            if (propertyName == NameOfCurrentPreview)
            {
                if (_CurrentPreviewIsValid && SelectedTabItem == TabItem.MAIN)
                {
                    _CurrentPreviewIsValid = false;
                    Dispatcher.CurrentDispatcher.InvokeAsync(() => UpdateCurrentPreview());
                }
            }
            else if (propertyName == NameOfVariantPreview)
            {
                if (_VariantPreviewIsValid && SelectedTabItem == TabItem.VARIANTS)
                {
                    _VariantPreviewIsValid = false;
                    Dispatcher.CurrentDispatcher.InvokeAsync(() => UpdateVariantPreview());
                }
            }
            else if (propertyName == nameof(GlazingPreview))
            {
                if (_GlazingPreviewIsValid && SelectedTabItem == TabItem.GLAZING)
                {
                    _GlazingPreviewIsValid = false;
                    Dispatcher.CurrentDispatcher.InvokeAsync(() => UpdateGlazingPreview());
                }
            }
            else if (propertyName == nameof(PlanarAnglePreview))
            {
                if (_PlanarAnglePreviewIsValid && SelectedTabItem == TabItem.PLANAR_ANGLE)
                {
                    _PlanarAnglePreviewIsValid = false;
                    Dispatcher.CurrentDispatcher.InvokeAsync(() => UpdatePlanarAnglePreview());
                }
            }
        }

        /// <summary>
        /// The validity check lets a queued rebuild return early when an earlier one already ran.
        /// The image is drawn from the reader's source with the default glazing, the selected
        /// parts, the view mode and coordinates.
        /// </summary>
        private void UpdateCurrentPreview()
        {
            if (_CurrentPreviewIsValid)
            {
                return;
            }

            CurrentPreview.clear();
            var selectedParts = SelectedParts.Select(p => p.Key); // Must not be omitted in case of glazing drag, as it causes the previous selection to be activated and removed from glazing
            DataItem? previewParm = GetPreviewParm(Model.DefaultGlazing, selectedParts, GdxViewMode, true);

            CurrentPreview.AddDisplayList(GetBarDefPreview(Reader.Source, previewParm));

            _CurrentPreviewIsValid = true;
            NotifyPropertyChanged(NameOfCurrentPreview);
        }

        /// <summary>
        /// Draws the host definition without selection or coordinates. When a reference is
        /// selected, its host parts are the reference parts pointing at that reference's model.
        /// With the original variant (or none), these parts are highlighted and marked. A null
        /// variant exchanges them for `NUL`. Any other variant exchanges them for the replacement,
        /// marks its placement and overlays the source definition at each part.
        /// </summary>
        private void UpdateVariantPreview()
        {
            if (_VariantPreviewIsValid)
            {
                return;
            }

            VariantPreview.clear();
            DataItem? parmAct = GetPreviewParm(Model.DefaultGlazing, null, GdxViewMode, false);

            if (SelectedBarDefReference is not null)
            {
                // The query is lazy and runs again at each `Count`, `ToArray` and loop.
                var hostActivePartKeys = Parts.Where(p =>
                    p.Model is BarReferencePartDef refPart && refPart.ReferencedDefinition == SelectedBarDefReference.Model
                ).Select(p => p.Key);

                if ((SelectedVariant is null || SelectedVariant.IsOriginal) && hostActivePartKeys.Count() > 0)
                {
                    parmAct.set("ACT", hostActivePartKeys.ToArray());
                    foreach (string key in hostActivePartKeys)
                    {
                        // A magenta marker is drawn at each host part's placement.
                        VariantPreview.imagePt(null, AthGdxBasics.flag_make(Gdx.color.magenta1), new Point3d(), null, Model.Parts[key].Matrix);
                    }
                }
                else if (SelectedVariant is not null)
                {
                    if (SelectedVariant.IsNullVariant)
                    {
                        foreach (string key in hostActivePartKeys)
                        {
                            parmAct.set(new[] { "EXCHG", key }, "NUL");
                        }
                    }
                    else
                    {
                        var idSourceBarDef = Reader.GetIdFromCache(SelectedBarDefReference.Model);
                        var idVarBarDef = Reader.GetIdFromCache(SelectedVariant.Model.Replacement);
                        var mtxVariant = SelectedVariant.Model.Matrix;

                        parmAct.set("ACT", hostActivePartKeys.ToArray());
                        foreach (string key in hostActivePartKeys)
                        {
                            var mtxPart = Parts.First(p => p.Key == key).Model.Matrix;
                            parmAct.set(new[] { "EXCHG", key }, idVarBarDef);
                            // The marker sits at the variant placement combined with the part
                            // placement.
                            VariantPreview.imagePt(null, AthGdxBasics.flag_make(Gdx.color.magenta1), new Point3d(), null, mtxPart.multiply(mtxVariant));

                            DataItem? parmAct2 = GetPreviewParm(null, null, GdxViewMode, false);
                            parmAct2.set("CMODE", 5);
                            parmAct2.set("MTX", mtxPart);
                            VariantPreview.AddDisplayList(GetBarDefPreview(idSourceBarDef, parmAct2));
                        }
                    }
                }

            }

            VariantPreview.AddDisplayList(GetBarDefPreview(Reader.Source, parmAct));

            _VariantPreviewIsValid = true;
            NotifyPropertyChanged(NameOfVariantPreview);
        }

        /// <summary>
        /// Uses the current glazing definition and the selected glazing parts, keeping the default
        /// coordinate display.
        /// </summary>
        private void UpdateGlazingPreview()
        {
            if (_GlazingPreviewIsValid)
            {
                return;
            }

            GlazingPreview.clear();
            var selectedParts = SelectedGlazingParts.Select(p => p.Key);
            DataItem? previewParm = GetPreviewParm(CurrentGlazingDefinition, selectedParts, GdxViewMode);

            GlazingPreview.AddDisplayList(GetBarDefPreview(Reader.Source, previewParm));

            _GlazingPreviewIsValid = true;
            NotifyPropertyChanged(nameof(GlazingPreview));
        }

        /// <summary>
        /// Draws the definition with the selected planar-angle parts, without coordinates. With a
        /// planar-angle model present, it adds a rotation sample for each current part that has a
        /// clockwise or counterclockwise direction. It then adds two red axis lines whose angles
        /// come from the angle definition and the mode.
        /// </summary>
        private void UpdatePlanarAnglePreview()
        {
            if (_PlanarAnglePreviewIsValid)
            {
                return;
            }

            PlanarAnglePreview.clear();
            var selectedParts = PlanarAngleVM?.SelectedPlanarAngleParts.Select(p => p.Key) ?? new List<string>();
            DataItem? previewParm = GetPreviewParm(Model.DefaultGlazing, selectedParts, GdxViewMode, false);

            PlanarAnglePreview.AddDisplayList(GetBarDefPreview(Reader.Source, previewParm));

            if (PlanarAngleVM is not null)
            {
                previewParm.set("PLANANG", PlanarAngleVM.AngleDefinition.Value);
                var vmParts = new List<PlanarAnglePartVM>();
                if (PlanarAngleVM.CurrentPlanarAnglePartVM is PlanarAnglePartVM pVM)
                {
                    vmParts.Add(pVM);
                }
                else if (PlanarAngleVM.CurrentPlanarAnglePartVM is MultiPlanarAnglePartVM mpVM)
                {
                    vmParts.AddRange(mpVM.Parts);
                }
                double scaleFactor = 1.0; // mm to definition unit
                Main.acad_unit_cv(ref scaleFactor, lUnit.wMillimeter, Model.DefinitionUnit);

                foreach (var vmPart in vmParts)
                {
                    // The sample radius and arc are drawn only for parts whose Direction is
                    // Counterclockwise or Clockwise.
                    if (vmPart.Model.Direction == RotationDirection.Counterclockwise || vmPart.Model.Direction == RotationDirection.Clockwise)
                    {
                        PlanarAnglePreview.imagePt(null, AthGdxBasics.flag_make(Gdx.color.magenta2), vmPart.Model.RotationPoint);

                        // The radius runs from the rotation point along the reference offset,
                        // scaled by the millimetre-to-definition-unit factor.
                        Vector3d vec = new Vector3d(vmPart.Model.ReferencePointOffset).scale(scaleFactor);
                        Vertex rotationRadius = new Vertex(vmPart.Model.RotationPoint, new Point3d(vmPart.Model.RotationPoint).move(vec));
                        PlanarAnglePreview.imageVl(null, AthGdxBasics.flag_make(Gdx.color.magenta2), new VertexArray(rotationRadius));
                        // The sample angle is 30 degrees times the integer value of `Direction`.
                        // The radius is rotated by it about the rotation point, and the bulge
                        // joins the two radius ends with an arc.
                        Radians full30 = new Degrees(30.0) * (int)vmPart.Model.Direction;
                        var rotationMatrix = new Matrix3d();
                        rotationMatrix.setToRotation(full30.Value, Vector3d.kZAxis, vmPart.Model.RotationPoint);

                        Vertex rotationArc = new Vertex(rotationRadius).transformBy(rotationMatrix);
                        var bulg = Main.gAngBulg(full30.Value);
                        var arc = new Vertex(rotationRadius.p2, rotationArc.p2, bulg);

                        PlanarAnglePreview.imageVl(null, AthGdxBasics.flag_make(Gdx.color.red), new VertexArray(rotationArc).append(arc));
                    }
                }
                var mode = PlanarAngleVM.Model.Mode;
                // Example: an angle definition of 120° gives a base of 60°. The symmetric mode
                // then starts at 30° and ends at -30°. `RIGHT` runs from 0 to -60°, and `LEFT`
                // from 60° to 0.
                Radians baseAngle = new Radians(Math.PI) - PlanarAngleVM.Model.AngleDefinition;
                Radians yStart = mode switch
                {
                    PlanarAngleSide.RIGHT => new Radians(0.0),
                    PlanarAngleSide.LEFT => baseAngle,
                    _ => 0.5 * baseAngle
                };
                Radians yEnd = mode switch
                {
                    PlanarAngleSide.RIGHT => -baseAngle,
                    PlanarAngleSide.LEFT => new Radians(0.0),
                    _ => -0.5 * baseAngle
                };

                Point3d min = new Point3d();
                Point3d max = new Point3d();
                // The axis lengths come from the drawn image's extents: the left line is as long
                // as |min.x| and the right line as |max.x|.
                PlanarAnglePreview.extmaxGet(ref min, ref max);
                double xLeft = Math.Abs(min.x);
                double xRight = Math.Abs(max.x);

                Matrix3d matrix = new Matrix3d();
                matrix.setToRotation(yStart.Value);
                // The left axis points along -X and is rotated by the start angle; the right axis
                // points along +X and is rotated by the end angle.
                var yAxis = new Vertex(new Point3d(0.0, 0.0), new Vector3d(Vector3d.kXAxis).scale(- xLeft).asPoint()).transformBy(matrix);
                matrix.setToRotation(yEnd.Value);
                var yAxisDropped = new Vertex(new Point3d(0.0, 0.0), new Vector3d(Vector3d.kXAxis).scale(xRight).asPoint()).transformBy(matrix);

                PlanarAnglePreview.imageVl(null, AthGdxBasics.flag_make(Gdx.color.red), new VertexArray(yAxis).append(yAxisDropped));
            }

            _PlanarAnglePreviewIsValid = true;
            NotifyPropertyChanged(nameof(PlanarAnglePreview));
        }

        /// <summary>
        /// Builds the image parameters. `SIMPLIFIED` is drawn as an isometric view plus a
        /// `SIMPLIFIED` flag. `COORD` is set when asked. The active group is always `BT`. One
        /// selected key is stored as a string, several as an array, and none leaves `ACT` unset.
        /// Glazing clamping goes under `GD1` and `GD2`.
        /// </summary>
        private static DataItem GetPreviewParm(BarGlazing? glazing = null, IEnumerable<string>? selectedParts = null, GdxView viewMode = GdxView.ISOMETRIC, bool showCoord = true)
        {
            DataItem parmAct = new DataItem();
            GdxView realViewMode = viewMode == GdxView.SIMPLIFIED ? GdxView.ISOMETRIC : viewMode;
            parmAct.set("VIEW", GdxPreviewImage.GdxViewToObject(realViewMode));
            if (showCoord)
            {
                parmAct.set("COORD", true);
            }
            parmAct.set("ACT_GRP", "BT");
            if (viewMode == GdxView.SIMPLIFIED)
            {
                parmAct.set("SIMPLIFIED", true);
            }
            // `selectedParts` may be a lazy query, so `Count` enumerates it each time it is
            // called.
            if (selectedParts is not null && selectedParts.Count() == 1)
            {
                parmAct.set("ACT", selectedParts.First());
            }
            else if (selectedParts is not null && selectedParts.Count() > 1)
            {
                parmAct.set("ACT", selectedParts.ToArray());
            }
            if (glazing is not null)
            {
                parmAct.set("GD1", glazing.Clamping);
                parmAct.set("GD2", glazing.Clamping);
            }

            return parmAct;
        }

        /// <summary>
        /// Returns null for a null or empty identifier. Otherwise it opens the definition for
        /// reading and the parameters for read-write, generates the image and closes both pointers.
        /// </summary>
        private static GdxInterface? GetBarDefPreview(Ename barDefId, DataItem? dataParm)
        {
            if (Ename.isNullOrEmpty(barDefId))
            {
                return null;
            }

            DtaFilePointer defPtr = DtaFilePointer.open(DtaType.OBJECT, DtaFilePointer.kRead, barDefId);
            DtaFilePointer parmPtr = DtaFilePointer.open(DtaType.DATAITEM, DtaFilePointer.kReadWrite, dataParm);

            GdxInterface gdx = Main.gdx_image_by_type(_StringBar, defPtr, parmPtr);

            DtaFilePointer.close(ref defPtr);
            DtaFilePointer.close(ref parmPtr);

            return gdx;
        }
        #endregion

    }

}
