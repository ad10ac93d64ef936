/*
 * Provides two AutoCAD commands for bar definitions. BarBgrCmd drives a resumable iterator: the
 * user picks a bar, the raster entries in its library feed a view model, and a modal dialog leads
 * either to an interactive transformation of the background block or back to selection. When
 * another command interrupts that transformation, the iterator yields and document event handlers
 * resend the command name, so the next Run resumes at the same step. BarDefEditorCmd checks that
 * the current bar definition can be read, asks the user what to do if it cannot, and shows a modal
 * editor. It also loads a default surface library before showing the editor and highlights picked
 * entities to add as parts.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Ath_CSharp.Interfaces;
using Ath_CSharp.Models.BarBgr;
using Ath_CSharp.Models.BarDefEditor;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.BarBgr;
using Ath_CSharp.VMs.BarDefEditor;
using Cpl_Net;
using NetBase.VMs;
using NetBase.VMs.General;
using NetCommands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Keeps the selected bar, view model, view and iterator position across Run calls, so one
    /// instance must serve every restart of the command.
    /// </summary>
    internal class BarBgrCmd : CPL.ICommand
    {
        /// <summary>
        /// enter selects a bar, dialog shows the modal window, interactive runs the transformation
        /// request, and leave yields once and starts over at enter.
        /// </summary>
        private enum EditState
        {
            enter,
            dialog,
            interactive,
            leave
        };
        internal const string Name = "ATH_BAR_BGR_STD";
        private Ath_CSharp.Views.BarBgr.BarBgrView _MainView = null;
        private RalvoNor.VMs.BarBgrACADVM _EditorVM = null;
        private readonly LibLoadCmd _LibLoadCmd = null;
        /// <summary>
        /// True only while Run executes; the finally block resets it even when Run throws.
        /// </summary>
        private bool _Active = false;

        /// <summary>
        /// The iterator from ProcessCommand; its body does not run until the enumerator's first
        /// MoveNext.
        /// </summary>
        private readonly IEnumerable<bool> EditStateMachine;
        private IEnumerator<bool> EditStateMachineEnumerator;

        public BarBgrCmd(LibLoadCmd libLoadCmd)
        {
            _LibLoadCmd = libLoadCmd;
            // The iterator is created once per command object (and anew only after a failure), so the
            // edit state, the selected bar and the view model carry over when the command is
            // restarted after an interruption.
            EditStateMachine = this.ProcessCommand();
            this.EditStateMachineEnumerator = this.EditStateMachine.GetEnumerator();
            CreateViews();
            // PropertyChangedEventManager subscribes weakly, so this subscription does not keep
            // the command alive; the finalizer removes it.
            PropertyChangedEventManager.AddHandler(NetBase.VMs.ApplicationSettingsVM.Instance, this.OnLanguageChanged, nameof(NetBase.VMs.ApplicationSettingsVM.CountryCode));
        }

        ~BarBgrCmd()
        {
            PropertyChangedEventManager.RemoveHandler(NetBase.VMs.ApplicationSettingsVM.Instance, this.OnLanguageChanged, nameof(NetBase.VMs.ApplicationSettingsVM.CountryCode));
        }

        /// <summary>
        /// Rebuilds the view only if one exists; CreateViews reattaches the current view model so
        /// the dialog keeps its data in the new language.
        /// </summary>
        private void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_MainView != null)
            {
                this.CreateViews();
            }
        }

        public bool Active()
        {
            return _Active;
        }

        private string _HelpTopic = string.Empty;
        /// <summary>
        /// Every yield in ProcessCommand returns false, so each call resumes the iterator once,
        /// runs it to its next yield and returns 1. The loop body never repeats.
        /// </summary>
        public int Run(string helpTopic)
        {
            _Active = true;
            _HelpTopic = helpTopic;

            try
            {
                // MoveNext cannot return false here because ProcessCommand loops forever, so only
                // Current ends the loop.
                while (EditStateMachineEnumerator.MoveNext() && EditStateMachineEnumerator.Current)
                {
                    // Just a "do while true" loop
                }
            }
            catch
            {
                // An exception ends the iterator for good, so the next run starts a new one at enter.
                EditStateMachineEnumerator = EditStateMachine.GetEnumerator();
                // The original exception still reaches the caller after the enumerator has been
                // replaced.
                throw;
            }
            finally
            {
                _Active = false;
            }
            return 1;
        }

        /// <summary>
        /// Replaces the view but keeps the existing view model, if any, as its data context.
        /// </summary>
        private void CreateViews()
        {
            _MainView = new Ath_CSharp.Views.BarBgr.BarBgrView();
            if (_EditorVM != null)
            {
                _MainView.DataContext = _EditorVM;
            }
        }

        private const string _CmdUcs = "UCS";
        private const string _CmdAutoSave = "AUTO_SAVE";

        private static readonly Cpl_Net.Message _Title = new Message("ATH_BAR_BGR_001", "Anordnungseditor");
        private static readonly Message _MessageSelectBar = new Message("ATH_BAR_BGR_002", "Bitte wählen Sie die Anordnung, deren Hintergrundbild Sie bearbeiten möchten.");
        private static readonly Message _MessageInvalidBar = new Message("ATH_BAR_BGR_003", "Die von Ihnen gewählte Anordnung ist nicht kompatibel.");
        private static readonly Message _MessageInvalidObject = new Message("ATH_BAR_BGR_004", "Das von Ihnen gewählte Objekt enthält keine Anordnung.");

        /// <summary>
        /// Compared exactly against the first line of a starting Lisp expression; any other text
        /// does not arm the restart.
        /// </summary>
        static readonly System.Collections.Generic.List<string> _InsertCommands = ((new[] { "_-INSERT", "_INSERT", "_-INSERTCONTENTSHERE" })).ToList();
        private static readonly Cpl_Net.TransformationType[] _TranslateFirstDescriptions = { Cpl_Net.TransformationType.translation, Cpl_Net.TransformationType.rotation, Cpl_Net.TransformationType.reflection };
        private static readonly Cpl_Net.TransformationType[] _RotateFirstDescriptions = { Cpl_Net.TransformationType.rotation, Cpl_Net.TransformationType.reflection, Cpl_Net.TransformationType.translation };
        private static readonly Cpl_Net.TransformationType[] _ReflectionFirstDescriptions = { Cpl_Net.TransformationType.reflection, Cpl_Net.TransformationType.translation, Cpl_Net.TransformationType.rotation };

        /// <summary>
        /// Set in the enter state and read by CreateViewModel to open the bar's library.
        /// </summary>
        private BarSelection _SelectedBar = null;

        /// <summary>
        /// Reads every entry of each preset in the order BGRS, BGRE, RASTER, so the definitions
        /// list keeps that grouping. It always returns leave, which OpenDialog treats as success
        /// before showing the window.
        /// </summary>
        private BarBgrVM.ReturnCode CreateViewModel()
        {
            List<RasterDefinition> rasterDefinitions = new List<RasterDefinition>();

            // Read Raster format object presentation.
            string[] presets = { "BGRS", "BGRE", "RASTER" };
            using (var fp = DtaFilePointer.open(DtaType.Library, DtaFilePointer.kRead, _SelectedBar.BarId))
            {
                foreach (string preset in presets)
                {
                    // Starts empty; dir fills it with the entry ids stored under the preset, and
                    // an empty result adds nothing.
                    object[] ids = new object[0];
                    fp.dir(preset, ref ids);
                    foreach (object id in ids)
                    {
                        // Each entry is addressed by the pair of preset name and id.
                        var attributes = fp.@get(new object[] { preset, id });
                        RasterDefinition rasterDefinition = RasterDefinition.Read(attributes);
                        rasterDefinitions.Add(rasterDefinition);
                    }
                }
            }

            _EditorVM = new RalvoNor.VMs.BarBgrACADVM(rasterDefinitions, _SelectedBar, _LibLoadCmd)
            {
                HelpTopic = _HelpTopic,
                WindowTitle = _Title
            };
            _MainView.DataContext = _EditorVM;
            return BarBgrVM.ReturnCode.leave;
        }

        /// <summary>
        /// The view model is built lazily: enter clears it for each new bar, so only the first
        /// dialog after a selection reads the library. Returns from the interactive step reuse it
        /// with the applied transformation.
        /// </summary>
        private BarBgrVM.ReturnCode OpenDialog()
        {
            if (_EditorVM == null)
            {
                BarBgrVM.ReturnCode code = this.CreateViewModel();
                if (code != BarBgrVM.ReturnCode.leave)
                {
                    return code;
                }
            }

            // The window's integer result is cast straight to a return code, so the view and
            // BarBgrVM.ReturnCode must agree on values.
            return (BarBgrVM.ReturnCode)_MainView.ShowModalWindow(null, true, true);
        }

        /// <summary>
        /// Maps the dialog's choice to the order in which transformation types are offered. For
        /// example, rotateFirst gives rotation, reflection, translation. Any other code throws.
        /// </summary>
        private static Cpl_Net.TransformationType[] GetEditModeOrder(BarBgrVM.ReturnCode code)
        {
            switch (code)
            {
                case BarBgrVM.ReturnCode.translateFirst:
                    return _TranslateFirstDescriptions;
                case BarBgrVM.ReturnCode.rotateFirst:
                    return _RotateFirstDescriptions;
                default:
                    throw new NotImplementedException(string.Format("{0} with parameter {1}, value {2}",
                        nameof(GetEditModeOrder), nameof(code), code));
            }
        }

        /// <summary>
        /// Places the bar block in the isolated context; if CreateBarBlock gives null, the context
        /// stays empty and the transformation still runs.
        /// </summary>
        private void PrepareContext(Cpl_Net.IsolatedInputContext context)
        {
            string bgrBlockName = _EditorVM.CreateBarBlock();
            if (bgrBlockName == null)
            {
                return;
            }
            context.Emplace(bgrBlockName);
        }

        /// <summary>
        /// Local functions capture doc, so the restart handlers act on the document that was active
        /// at the first Run.
        /// </summary>
        private IEnumerable<bool> ProcessCommand()
        {

            // Runs on the first MoveNext only; doc is not looked up again on later resumes.
            DocumentCollection documentManager = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = documentManager.MdiActiveDocument;

            // A local of the iterator, so its value survives every yield between Run calls.
            EditState _editState = EditState.enter;

            // Removes itself at the first command start after an interruption; only UCS arms the
            // restart on its end or cancellation.
            void Pass_Commands(object sender, CommandEventArgs evt)
            {
                doc.CommandWillStart -= Pass_Commands;

                if (evt.GlobalCommandName == _CmdUcs)
                {
                    doc.CommandCancelled += ResetCommand;
                    doc.CommandEnded += ResetCommand;
                }
            }

            // Restarts this command once UCS ends or is cancelled, then unhooks both events so
            // later UCS runs do nothing.
            void ResetCommand(object sender, CommandEventArgs evt)
            {
                // Neustart des eigenen Kommandos.
                if (evt.GlobalCommandName == _CmdUcs)
                {
                    SendCommandMessage(Name);

                    doc.CommandCancelled -= ResetCommand;
                    doc.CommandEnded -= ResetCommand;
                }
            }

            // Removes itself at the first Lisp start; only the insert commands arm the restart.
            void Pass_LispCommands(object sender, LispWillStartEventArgs evt)
            {
                doc.LispWillStart -= Pass_LispCommands;

                if (_InsertCommands.Contains(evt.FirstLine))
                {
                    doc.LispCancelled += ResetLispCommand;
                    doc.LispEnded += ResetLispCommand;
                }
            }

            // Fires for any Lisp end or cancel after arming, restarts the command and unhooks both
            // events.
            void ResetLispCommand(object sender, EventArgs evt)
            {
                SendCommandMessage(Name);

                // Neustart des eigenen Kommandos.
                doc.LispCancelled -= ResetLispCommand;
                doc.LispEnded -= ResetLispCommand;
            }

            // Auto-save is ignored and keeps this handler hooked. Names starting with "#" are also
            // ignored and keep it hooked. Any other name unhooks it; for those, anything but UCS
            // is vetoed and this command is resent. UCS is let through, because Pass_Commands
            // restarts the command after it.
            void Pass_CommandLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
            {
                if (e.GlobalCommandName == _CmdAutoSave)
                {
                    return;
                }

                // Neustart des eigenen Kommandos
                if (!e.GlobalCommandName.StartsWith("#"))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged -= Pass_CommandLockModeChanged;
                }

                if (e.GlobalCommandName != _CmdUcs && !e.GlobalCommandName.StartsWith("#"))
                {
                    e.Veto();
                    SendCommandMessage(Name);
                }
            }

            // The string queued to the document's command line starts with the control character
            // U+0003 (Ctrl+C); the trailing space ends the command name.
            void SendCommandMessage(string globalCommandName)
            {
                doc.SendStringToExecute(
                    "\u0003" + globalCommandName + " ",
                    false, // bool bActivate
                    false, // bool bWrapUpInactiveDoc
                    false); // bool bEchoString
            }

            // Hooked only around request.Next, so auto-save is blocked only while a transformation
            // step runs.
            void VetoAutoSave(object sender, DocumentLockModeChangedEventArgs e)
            {
                if (e.GlobalCommandName == _CmdAutoSave)
                {
                    e.Veto();
                }
            }

            while (true)
            {
                switch (_editState)
                {
                    case EditState.enter:
                        // A cancelled selection yields with the state still enter, so the next Run
                        // prompts for a bar again.
                        _SelectedBar = SelectBar(doc);
                        if (_SelectedBar == null)
                        {
                            yield return false;
                            break;
                        }

                        // Cleared so OpenDialog builds a view model for the newly selected bar.
                        _EditorVM = null;
                        _editState = EditState.dialog;
                        break;
                    case EditState.dialog:
                        // Only translateFirst and rotateFirst lead to the interactive step; any
                        // other result ends the edit.
                        BarBgrVM.ReturnCode code = this.OpenDialog();
                        switch (code)
                        {
                            case BarBgrVM.ReturnCode.translateFirst:
                            case BarBgrVM.ReturnCode.rotateFirst:
                                _editState = EditState.interactive;
                                break;
                            default:
                                _editState = EditState.leave;
                                break;
                        }
                        break;
                    case EditState.interactive:
                        // The order is taken from the view model's current code, so this step
                        // depends on the dialog having set it to translateFirst or rotateFirst.
                        BarBgrVM.ReturnCode returnCode = _EditorVM.CurrentReturnCode;
                        Cpl_Net.TransformationType[] order = GetEditModeOrder(returnCode);
                        // The context lives across the yields below and is disposed only when the
                        // transformation loop ends.
                        using (Cpl_Net.IsolatedInputContext context = new Cpl_Net.IsolatedInputContext())
                        {
                            PrepareContext(context);
                            TransformationTypePolicy policy = TransformationTypePolicy.CreateFromDescriptions(order);
                            Cpl_Net.TransformationRequest request = new Cpl_Net.TransformationRequest(policy) { BlockName = _EditorVM.CreateAsmBlock(), Transformation = _EditorVM.GetAssemblyTransformation() };

                            // An exception from a step is logged and treated like a user cancel,
                            // returning to the dialog instead of ending the command.
                            Cpl_Net.TransformationStepResult NextStep()
                            {
                                try
                                {
                                    return request.Next();
                                }
                                catch (Exception ex)
                                {
                                    Cpl_Net.ExceptionLogger.logException(ex);
                                    _editState = EditState.dialog;
                                    return Cpl_Net.TransformationStepResult.cancelled;
                                }
                            }

                            Cpl_Net.TransformationStepResult result;
                            do
                            {
                                documentManager.DocumentLockModeChanged += VetoAutoSave;
                                result = NextStep();
                                documentManager.DocumentLockModeChanged -= VetoAutoSave;

                                // On interruption, the restart handlers are armed and Run returns.
                                // The next Run resumes here and calls Next again on the same
                                // request. The Lisp handler is removed first so it is never
                                // subscribed twice.
                                if (result == Cpl_Net.TransformationStepResult.interrupted)
                                {
                                    doc.CommandWillStart += Pass_Commands;
                                    // Restart command after INSERT or INSERTCONTENTSHERE
                                    doc.LispWillStart -= Pass_LispCommands;
                                    doc.LispWillStart += Pass_LispCommands;
                                    documentManager.DocumentLockModeChanged += Pass_CommandLockModeChanged;
                                    yield return false;
                                }
                            } while (result != Cpl_Net.TransformationStepResult.cancelled && result != Cpl_Net.TransformationStepResult.finished);
                            // Only a finished request changes the view model; a cancelled one
                            // leaves the earlier transformation, and both go back to the dialog.
                            if (result == Cpl_Net.TransformationStepResult.finished)
                            {
                                _EditorVM.ApplyAssemblyTransformation(request.Transformation);
                            }
                        }

                        _editState = EditState.dialog;
                        break;
                    // Leave yields once, so Run returns, and the following Run starts with a new
                    // bar selection.
                    case EditState.leave:
                        _editState = EditState.enter;
                        yield return false;
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the pickfirst set so a previous selection is not taken, then prompts until a
        /// usable bar is picked or the prompt is cancelled. Null or erased picks are retried
        /// silently, and non-bar objects and bars that BarSelection rejects each print a message
        /// and prompt again.
        /// </summary>
        private static Ath_CSharp.VMs.BarBgr.BarSelection SelectBar(Document doc)
        {
            doc.Editor.SetImpliedSelection(new ObjectId[0]);
            PromptSelectionOptions options = new PromptSelectionOptions
            {
                SinglePickInSpace = true,
                SingleOnly = true,
                MessageForAdding = string.Format("\n{0}", _MessageSelectBar)
            };

            while (true)
            {
                PromptSelectionResult result = doc.Editor.GetSelection(options);
                if (result.Status != PromptStatus.OK)
                {
                    return null;
                }

                ObjectId id = result.Value.GetObjectIds().FirstOrDefault();
                if (id == ObjectId.Null || id.IsErased)
                {
                    continue;
                }

                Cpl_Net.Ename ent = ACADScene.ToEname(id);
                // The object is accepted if either bar-type test passes.
                if (!Cpl_Net.Main.barType(ent) && !Cpl_Net.Main.normBarType(ent))
                {
                    doc.Editor.WriteMessage(string.Format("\n{0}", _MessageInvalidObject));
                    continue;
                }

                BarSelection selection = BarSelection.Create(ent);
                if (selection != null)
                {
                    return selection;
                }

                doc.Editor.WriteMessage(string.Format("\n{0}", _MessageInvalidBar));
            }
        }
    }

    /// <summary>
    /// Shows the bar definition editor either as a command or through Edit with a parent window.
    /// Each call builds a fresh reader and view model but reuses the view.
    /// </summary>
    internal class BarDefEditorCmd : CPL.ICommand, Ath_CSharp.VMs.Interfaces.IBarEditCmd
    {
        private readonly LibLoadCmd _LibLoadCmd = null;
        private Ath_CSharp.Views.BarDefEditor.BarDefEditorView _MainView = null;
        private bool _Active = false;

        #region Surface fallback to sample surface

        /// <summary>
        /// Static field initializers run before the static constructor, so the formatted keys
        /// become "ATE@SURFACE@Sample\Surface\RAL9000" and "LIB@SURFACE@Sample\Surface\RAL9000".
        /// </summary>
        private static readonly string _DefaultAteKey = "ATE@SURFACE@{0}";
        private static readonly string _DefaultLibKey = "LIB@SURFACE@{0}";

        private static readonly string _DefaultSurfaceName = "Sample\\Surface\\RAL9000";

        static BarDefEditorCmd()
        {
            _DefaultAteKey = string.Format(_DefaultAteKey, _DefaultSurfaceName);
            _DefaultLibKey = string.Format(_DefaultLibKey, _DefaultSurfaceName);
        }
        #endregion

        public BarDefEditorCmd(LibLoadCmd libLoadCmd)
        {
            _LibLoadCmd = libLoadCmd;
            PropertyChangedEventManager.AddHandler(NetBase.VMs.ApplicationSettingsVM.Instance, this.OnLanguageChanged, nameof(NetBase.VMs.ApplicationSettingsVM.CountryCode));
        }

        ~BarDefEditorCmd()
        {
            PropertyChangedEventManager.RemoveHandler(NetBase.VMs.ApplicationSettingsVM.Instance, this.OnLanguageChanged, nameof(NetBase.VMs.ApplicationSettingsVM.CountryCode));
        }

        /// <summary>
        /// Replaces the view only if one exists; Run sets its data context again on the next show.
        /// </summary>
        private void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_MainView != null)
            {
                _MainView = new Ath_CSharp.Views.BarDefEditor.BarDefEditorView();
            }
        }

        public bool Active()
        {
            return _Active;
        }

        /// <summary>
        /// Overwritten by the argument of every Run call, so the initial value is used only by Edit
        /// before any Run.
        /// </summary>
        private string _HelpTopic = "~_BAR_EDIT_STD";

        /// <summary>
        /// For an unreadable bar, Yes runs BAR_EDIT and returns 0, Cancel returns 0, and No
        /// continues with a reset reader. Otherwise the dialog's code is returned as an int, after
        /// running BAR_EDIT when it is translateFirst.
        /// </summary>
        public int Run(string helpTopic)
        {
            _Active = true;
            _HelpTopic = helpTopic;

            try
            {
                BarDefEditorVM.ReturnCode code = BarDefEditorVM.ReturnCode.leave;
                // An incompatible bar asks the user what to do. Yes opens BAR_EDIT and Cancel returns;
                // No resets the reader and goes on with an empty definition.
                if (!IsCompatible())
                {
                    code = ShowMessageBox();
                    if (code != BarDefEditorVM.ReturnCode.emptyBar)
                    {
                        if (code == BarDefEditorVM.ReturnCode.translateFirst)
                        {
                            NetCommands.ACADScene.ExecuteCommandStatic("BAR_EDIT", null);
                        }
                        return 0;
                    }
                }

                // Reset only after the user chose No; a readable bar leaves code at leave, so
                // nothing is reset.
                BarDefEditorVM vm = CreateVM(code == BarDefEditorVM.ReturnCode.emptyBar, allowInteraction: true);
                code = Run(vm);
                if (code == BarDefEditorVM.ReturnCode.translateFirst)
                {
                    NetCommands.ACADScene.ExecuteCommandStatic("BAR_EDIT", null);
                }
                return (int)code;
            }
            finally
            {
                _Active = false;
            }
        }

        /// <summary>
        /// Interaction is allowed only without a parent window. An unreadable bar or a
        /// translateFirst result hands over to LspDlg.BarEdit, leave returns true, and any other
        /// code returns false.
        /// </summary>
        public bool Edit(IntPtr parentWindow)
        {
            bool interactive = parentWindow == IntPtr.Zero;
            if (!IsCompatible())
            {
                return Ath_Net.LspDlg.BarEdit(true, parentWindow.ToInt64());
            }

            var vm = CreateVM(false, interactive);
            var code = Run(vm);

            if (code == BarDefEditorVM.ReturnCode.leave)
            {
                return true;
            }
            else if (code == BarDefEditorVM.ReturnCode.translateFirst)
            {
                return Ath_Net.LspDlg.BarEdit(true, parentWindow.ToInt64());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The surface library is loaded before every show, so the editor always finds the default
        /// surface.
        /// </summary>
        private BarDefEditorVM.ReturnCode Run(BarDefEditorVM vm)
        {
            LoadDefaultSurfaceLibrary();
            if (_MainView == null)
            {
                _MainView = new Ath_CSharp.Views.BarDefEditor.BarDefEditorView();
            }
            _MainView.DataContext = vm;
            return (BarDefEditorVM.ReturnCode)_MainView.ShowModalWindow(null, true, true);
        }

        /// <summary>
        /// If the first lookup of the current BAR object fails, it is repeated with the extra true
        /// argument.
        /// </summary>
        private BarDefReader GetReader()
        {
            Ename bar = new Ename();
            if (!Cpl_Net.Main.editObj(ref bar, "BAR"))
            {
                Cpl_Net.Main.editObj(ref bar, "BAR", true);
            }
            return new BarDefReader(bar);
        }

        /// <summary>
        /// Each call reads the current bar again through a new reader; reset clears that reader
        /// before the view model gets it.
        /// </summary>
        private BarDefEditorVM CreateVM(bool reset, bool allowInteraction)
        {
            BarDefReader reader = GetReader();
            if (reset)
            {
                reader.Reset();
            }

            return new RalvoNor.VMs.BarDefEditorVM(reader, allowInteraction, _LibLoadCmd)
            {
                HelpTopic = _HelpTopic
            };
        }

        /// <summary>
        /// Any result other than Yes, No or Cancel is treated as cancel.
        /// </summary>
        private BarDefEditorVM.ReturnCode ShowMessageBox()
        {
            var result = RalvoNor.VMs.BarDefEditorVM.ExtendedMessageBox();
            switch (result)
            {
                case PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult.Yes:
                    return BarDefEditorVM.ReturnCode.translateFirst;
                case PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult.No:
                    return BarDefEditorVM.ReturnCode.emptyBar;
                case PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult.Cancel:
                    return BarDefEditorVM.ReturnCode.cancel;
            }

            return BarDefEditorVM.ReturnCode.cancel;
        }

        /// <summary>
        /// Reads the whole definition once to test it. An unsupported definition returns false
        /// without logging, and any other exception is logged and also returns false. The reader is
        /// then discarded.
        /// </summary>
        private bool IsCompatible()
        {
            BarDefReader reader = GetReader();
            try
            {
                reader.ReadFromSource();
                return true;
            }
            catch (BarDefinitionNotSupportedException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Cpl_Net.ExceptionLogger.logException(ex);
                return false;
            }
        }

        #region Segement highlight

        /// <summary>
        /// Verschiedene Elemente einer Anordnung in der Grafik auswählen und markieren.
        /// </summary>
        /// <param name="helpTopic"></param>
        public void BarEditObjects(string helpTopic)
        {
            // Repeats entity selection until the scene reports a non-OK code, usually when the
            // user ends picking. Entities that cannot join a bar definition are counted per round
            // and skipped. Accepted ones are highlighted and gathered in a set, so picking one
            // twice counts it once.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            NetBase.VMs.General.HelpAction helpAction = new NetBase.VMs.General.HelpAction(helpTopic);
            ACADScene scene = new ACADScene(doc);
            Scene3DErrorCode scene3DError;
            var entHandles = new HashSet<Ename>();


            // Highlight bar items.
            using (var trans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                scene3DError = Scene3DErrorCode.OK;
                while (scene3DError == Scene3DErrorCode.OK)
                {
                    var cnt = 0;
                    var ents = scene.SelectEntities(null, null, out scene3DError, SelectionFilterType.var, null, true);
                    if (scene3DError == Scene3DErrorCode.OK && ents.Count > 0)
                    {
                        foreach (var ent in ents)
                        {
                            if (!BarDefReader.CanAddToBarDefinition(ent))
                            {
                                cnt++;
                                continue;
                            }
                            var data = trans.GetObject(NetCommands.ACADScene.ToObjectId(ent), OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                            if (data != null)
                            {
                                data.Highlight();
                            }
                            entHandles.Add(ent);
                        }
                        // The found count is cumulative while the unsuitable count is per round.
                        // For example, 3 good and 1 bad pick shows 3 and 1; a later pick of 2 new
                        // good ones shows 5 and 0.
                        var message = $"{entHandles.Count} {Cpl_Net.Main.msgGet("ATH_BAR_068", "Objekt(e) gefunden")} {cnt} {Cpl_Net.Main.msgGet("ATH_BAR_069", "Objekt(e) nicht geeignet")}";
                        scene.DisplayMessage(message);
                    }
                }

                // Highlights are removed before commit, so they last only while the user is
                // selecting.
                foreach (var ent in entHandles)
                {
                    var data = trans.GetObject(NetCommands.ACADScene.ToObjectId(ent), OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                    if (data != null)
                    {
                        data.Unhighlight();
                    }
                }
                trans.Commit();
            }

            // With nothing selected, no base point is asked and no parts are added.
            if (entHandles.Count <= 0)
            {
                return;
            }

            // Reference point of new BGR block.
            var origin = scene.SelectPoint(new Message("ST3D076", "Basispunkt der Baugruppe angeben"), helpAction.Execute, out scene3DError, null);
            if (scene3DError != Scene3DErrorCode.OK)
            {
                return;
            }

            // The reader is built from the current BAR object without the fallback lookup
            // GetReader uses.
            Ename bar = new Ename();
            Cpl_Net.Main.editObj(ref bar, "BAR", false);
            var reader = new BarDefReader(bar);
            string messageOut;
            RalvoNor.VMs.BarDefEditorVM.AddParts(entHandles, origin, scene, reader, helpAction.Execute, out messageOut);
        }

        #endregion

        /// <summary>
        /// Runs only when the surface library has at most one entry. The dialog stack is drained
        /// before the import and restored afterwards in the same order. For example, a stack A over
        /// B is popped into a local stack with B on top, and pushing back B then A leaves A on top
        /// again.
        /// </summary>
        private void LoadDefaultSurfaceLibrary()
        {
            if (IsSurfaceLibraryInitialized())
            {
                return;
            }

            var stack = new Stack<IntPtr>();
            var item = Cpl_Net.Dlg.stackPop();
            while (item != IntPtr.Zero)
            {
                stack.Push(item);
                item = Cpl_Net.Dlg.stackPop();
            }

            try
            {
                // Overwrite stays on only for the import; the finally block always switches it
                // off.
                LibraryHelper.SetOwrite(OWrite.ON);

                DataItem data = new DataItem();
                // The import fills data, and the surface id is looked up there under the LIB key;
                // if it is not found, nothing is restored.
                Cpl_Net.Main.lib_obj_import(_StringSurface, _DefaultAteKey, data, IntPtr.Zero);
                Ename surfaceId = null;
                if (data.get(_DefaultLibKey, ref surfaceId))
                {
                    Ath_Net.LspDlg.ObjRestoreDirect(_StringSurface, surfaceId);
                }
            }
            finally
            {
                LibraryHelper.SetOwrite(OWrite.OFF);
                item = stack.Count > 0 ? stack.Pop() : IntPtr.Zero;
                while (item != IntPtr.Zero)
                {
                    Cpl_Net.Dlg.stackPush(item);
                    item = stack.Count > 0 ? stack.Pop() : IntPtr.Zero;
                }
            }
        }

        private const string _StringSurface = "SURFACE";

        /// <summary>
        /// If no surface object is found, the lookup is repeated with the true argument and false
        /// is returned. Otherwise every entry is listed with a null filter, and the library counts
        /// as initialized only with more than one entry, so a single entry still triggers loading.
        /// </summary>
        private bool IsSurfaceLibraryInitialized()
        {
            Ename databaseEname = null;
            Cpl_Net.Main.editObj(ref databaseEname, _StringSurface);
            if(Ename.isNullOrEmpty(databaseEname))
            {
                Cpl_Net.Main.editObj(ref databaseEname, _StringSurface, true);
                return false;
            }

            using (var source = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Library, Cpl_Net.DtaFilePointer.kReadWrite, databaseEname))
            {
                object[] all = new object[0];
                source.dir(null, ref all);
                return all.Length > 1;
            }
        }
    }
}
