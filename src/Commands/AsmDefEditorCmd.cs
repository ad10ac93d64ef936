/*
 * Runs the assembly editor as a resumable command. ProcessCommand is an iterator state machine
 * (enter, dialog, interactive, leave), and Run advances it step by step until it yields false. The
 * dialog state shows a modal editor bound to a view model built from the selected assembly. The
 * interactive state lets the user transform the chosen part in an isolated input context, then
 * asks how to insert the result and queues that insert command. While interactive, document event
 * hooks re-send this command's name after UCS, the insert Lisp commands, or a vetoed lock request,
 * so editing can resume.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using Ath_CSharp.CPL.VMs;
using Ath_CSharp.CPL.Views;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.AsmDefEditor;
using Ath_CSharp.VMs.AsmDefEditor;
using Ath_CSharp.Views.AsmDefEditor;
using RalvoNor.VMs;
using CPL;
using Cpl_CSharp;
using Cpl_Net;
using NetBase.VMs;
using NetCommands;

using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using ViewDirection = PLATIUM.ViewModels.GdxFolder.ViewDirection;
using ViewType = PLATIUM.ViewModels.GdxFolder.ViewType;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Implements the host's ICommand contract: Active reports whether Run is executing, and Run
    /// advances the shared state machine.
    /// </summary>
    internal class AsmDefEditorCmd : ICommand
    {
        /// <summary>
        /// Global name of this command; PostRestart sends it to the command line so the editor runs
        /// again after an interruption.
        /// </summary>
        internal const string Name = "ATH_BGR_EDIT_STD";

        /// <summary>
        /// Global command names compared against event arguments. UCS and AUTO_SAVE are let through
        /// by the lock-mode handler. The three insert commands are what GetInsertCommand returns
        /// and what OnLispWillStart watches for.
        /// </summary>
        private const string _CmdUcs = "UCS";
        private const string _CmdAutoSave = "AUTO_SAVE";
        private const string _CmdInsertProject = "CPL_BGR_INSERT_PROJECT";
        private const string _CmdInsertProjectFull = "CPL_BGR_INSERT_PROJECT_FULL";
        private const string _CmdInsertSolid = "CPL_BGR_INSERT_SOLID";

        /// <summary>
        /// Prompt texts as Message objects, each pairing a key with a German default text;
        /// GetInsertCommand uses the keyword messages as strings.
        /// </summary>
        private static readonly Message _MessageSelectInsertOption = new Message("ATH_BGR_EDIT_STD_072", "Einfügeoption wählen");
        private static readonly Message _KeywordProjection = new Message("ATH_BGR_EDIT_STD_073", "Projektion");
        private static readonly Message _KeywordSolid = new Message("ATH_BGR_EDIT_STD_074", "Solid");
        private static readonly Message _Title = new Message("ATH_BGR_EDIT_STD_075", "Baugruppeneditor");

        private static readonly List<string> _InsertCommands = new List<string> { _CmdInsertProject, _CmdInsertProjectFull, _CmdInsertSolid };

        /// <summary>
        /// Mode orders handed to the transformation request. The mode picked in the dialog comes
        /// first and the other two follow in the cycle translation, rotation, reflection; e.g.
        /// rotate gives rotation, reflection, translation.
        /// </summary>
        private static readonly TransformationType[] _TranslateFirstDescriptions = { TransformationType.translation, TransformationType.rotation, TransformationType.reflection };
        private static readonly TransformationType[] _RotateFirstDescriptions = { TransformationType.rotation, TransformationType.reflection, TransformationType.translation };
        private static readonly TransformationType[] _ReflectionFirstDescriptions = { TransformationType.reflection, TransformationType.translation, TransformationType.rotation };

        private string _HelpTopic = string.Empty;

        /// <summary>
        /// The iterator is created once per instance (and anew only after a failure), so each later
        /// Run resumes where the last one yielded instead of starting again at enter.
        /// </summary>
        private readonly IEnumerable<bool> EditStateMachine;
        private IEnumerator<bool> EditStateMachineEnumerator;

        /// <summary>
        /// CreateViews rebuilds these views when the language changes, while _EditorVM lives from a
        /// selection until the next enter state clears it.
        /// </summary>
        private EditView _MainView;
        private AsmDefParamsView _ParamsView;
        private AdditionalTaskView _AdditionalTaskView;
        private AsmDefEditorACADVM _EditorVM;
        /// <summary>
        /// True only while Run is executing; read by Active.
        /// </summary>
        private bool _Active;

        #region Konstruktor

        public AsmDefEditorCmd () : base()
        {
            EditStateMachine = ProcessCommand ();
            EditStateMachineEnumerator = EditStateMachine.GetEnumerator ();
            CreateViews ();

            // PropertyChangedEventManager subscribes weakly, so the settings singleton does not
            // keep this command alive and the finalizer can run to remove the handler.
            PropertyChangedEventManager.AddHandler(ApplicationSettingsVM.Instance,
                OnLanguageChanged, "CountryCode");
        }

        ~AsmDefEditorCmd()
        {
            PropertyChangedEventManager.RemoveHandler(ApplicationSettingsVM.Instance,
                OnLanguageChanged, "CountryCode");
        }

        private void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // CreateViews builds new views with the new language texts and binds them to the
            // current view model, if there is one, so the edited data is kept.
            if (_MainView != null)
                CreateViews();
        }

        #endregion

        #region ICommand implementieren

        /// <summary>
        /// Zeigt ob der Befehl noch aktiv ist.
        /// </summary>
        /// <returns>Ja bzw. Nein</returns>
        public bool Active()
        {
            return _Active;
        }

        /// <summary>
        /// Startet die Verarbeitung des Befehls.
        /// </summary>
        /// <returns>Ergebnis der Verarbeitung</returns>
        public int Run(string helpTopic)
        {
            _Active = true;
            _HelpTopic = helpTopic;

            try
            {
                // Each MoveNext performs one state step. The loop stops when the iterator yields
                // false in leave or runs out, so one Run can pass through several states, e.g.
                // enter, dialog, interactive, leave.
                while (EditStateMachineEnumerator.MoveNext() && EditStateMachineEnumerator.Current)
                { }
            }
            catch
            {
                // An exception ends the iterator for good, so the next run starts a new one at enter.
                EditStateMachineEnumerator = EditStateMachine.GetEnumerator();
                throw;
            }
            finally
            {
                // Runs even when the exception is rethrown, so Active reports false after a failed
                // run too.
                _Active = false;
            }
            // Returns 1 whenever no exception escaped, however the edit ended.
            return 1;
        }

        #endregion

        #region Hilfsfunktionen

        private void CreateViews()
        {
            _ParamsView = new AsmDefParamsView();
            _AdditionalTaskView = new AdditionalTaskView();
            _MainView = new EditView(_ParamsView, _AdditionalTaskView);

            // At construction no view model exists yet; on a language change the new views get the
            // current one.
            if (_EditorVM != null)
            {
                _ParamsView.DataContext = _EditorVM;
                _MainView.DataContext = _EditorVM;
                _AdditionalTaskView.DataContext = _EditorVM;
            }
        }

        private AsmDefEditorVM.ReturnCode CreateViewModel()
        {
            // Selektion des Elements
            Ename selectedEname = new Ename();

            // Main.editObj fills selectedEname; when it returns false the state machine goes to
            // leave through Abort.
            if (!Main.editObj(ref selectedEname, "BGR"))
                return AsmDefEditorVM.ReturnCode.Abort;

            AsmDefReader reader = new AsmDefReader(selectedEname);
            AssemblyDefinition asmDef;
            try
            {
                asmDef = reader.ReadFromSource();
            }
            catch (AssemblyNotSupportedException ex)
            {
                // Only a Yes answer to the reason message continues: default data is loaded and
                // the source read again. An exception from that second read is not caught here.
                var mbResult = AsmDefEditorVM.ShowMessageBox(AsmDefEditorACADVM.GetMessage(ex.Reason));
                if (mbResult != AsmDefEditorVM.ReturnCode.Yes)
                    return mbResult;
                reader.LoadDefaultData();
                asmDef = reader.ReadFromSource();
            }
            
            // The help topic passed to Run is copied into the new view model, and all three views
            // are bound to it.
            _EditorVM =
                new AsmDefEditorACADVM(reader, asmDef)
                {
                    HelpTopic = _HelpTopic
                };

            _MainView.DataContext = _EditorVM;
            _ParamsView.DataContext = _EditorVM;
            _AdditionalTaskView.DataContext = _EditorVM;

            return AsmDefEditorVM.ReturnCode.Continue;
        }

        private AsmDefEditorVM.ReturnCode OpenDialog()
        {
            // The view model is built once per selection at enter, so dialog state survives an
            // interactive round trip.
            if (_EditorVM == null)
            {
                // A return code other than Continue, such as Abort from a failed pick, is passed
                // on, and the state machine then goes to leave.
                AsmDefEditorVM.ReturnCode createVMResult = CreateViewModel();
                if (createVMResult != AsmDefEditorVM.ReturnCode.Continue)
                    return createVMResult;
            }

            // The modal window's integer result is cast to a ReturnCode; only Continue sends the
            // state machine into the interactive state.
            return (AsmDefEditorVM.ReturnCode)_MainView.ShowModalWindow(null, true, true);
        }

        /// <summary>
        /// Maps a location code to a mode order. Any other code throws NotImplementedException, so
        /// the interactive state needs LastReturnCode to be one of the three location codes.
        /// </summary>
        private static TransformationType[] GetEditModeOrder(AsmDefEditorVM.ReturnCode code)
        {
            switch (code)
            {
                case AsmDefEditorVM.ReturnCode.LocationMove:
                    return _TranslateFirstDescriptions;

                case AsmDefEditorVM.ReturnCode.LocationRotate:
                    return _RotateFirstDescriptions;

                case AsmDefEditorVM.ReturnCode.LocationReflection:
                    return _ReflectionFirstDescriptions;

                default:
                    throw new NotImplementedException(string.Format("{0} with parameter {1}, value {2}", "GetEditModeOrder", "code", code));
            }
        }

        /// <summary>
        /// Only the six axis views count as aligned; for other directions PrepareContext leaves the
        /// context's coordinate system unset.
        /// </summary>
        private static bool IsAlignedView(ViewDirection viewDirection)
        {
            return viewDirection == ViewDirection.Top ||
                   viewDirection == ViewDirection.Bottom ||
                   viewDirection == ViewDirection.Left ||
                   viewDirection == ViewDirection.Right ||
                   viewDirection == ViewDirection.Front ||
                   viewDirection == ViewDirection.Back;
        }

        /// <summary>
        /// Fills the isolated context with a block of the whole assembly and sets the viewing
        /// direction from the dialog. For aligned views it also sets a plane-to-world matrix built
        /// from that direction.
        /// </summary>
        private void PrepareContext(IsolatedInputContext context)
        {
            // Alle Solids des Baugruppe/Baugruppen  holen  
            string blockName = _EditorVM.CreateBlockWithOutSelection();
            context.Emplace(blockName);

            Vector3d viewVector = EditCommandVM.ViewDirection2Vector(_EditorVM.CurrentViewDirection);

            context.ViewDirection = viewVector;

            if (IsAlignedView(_EditorVM.CurrentViewDirection))
            {
                Matrix3d matrix = new Matrix3d().setToPlaneToWorld(viewVector);
                context.CoordinateSystem = matrix;
            }
        }

        /// <summary>
        /// Ausführung der Hauptfunktion des Kommandos
        /// </summary>
        private IEnumerable<bool> ProcessCommand()
        {
            // Local to the iterator, yet it survives between runs because the enumerator is kept;
            // leave resets it to enter.
            EditState _editState = EditState.enter;

            void VetoAutoSave(object sender, DocumentLockModeChangedEventArgs e)
            {
                if (e.GlobalCommandName == _CmdAutoSave)
                    e.Veto();
            }

            // Each pass handles one state and then yields true. Leave is the exception: it yields
            // false first.
            while (true)
            {
                switch (_editState)
                {
                    // Clearing the view model makes OpenDialog ask for a new selection.
                    case EditState.enter:
                        {
                            // Selektion des Elements
                            _EditorVM = null;
                            _editState = EditState.dialog;

                            break;
                        }

                    case EditState.dialog:
                        {
                            // Eingaben des Objektnamens, Teilenummer der Bauteile, alle Attribute
                            // Eingaben von Gewicht, Zahl der Bauteile, Leistungen, Pfad die der zu erstellenden Dateien
                            AsmDefEditorVM.ReturnCode result = OpenDialog();
                            _editState = (result == AsmDefEditorVM.ReturnCode.Continue) ? EditState.interactive : EditState.leave;
                            break;
                        }

                    case EditState.interactive:
                        {
                            // Verschieben der Baugruppe, Drehen der Baugruppe, Spiegeln der Baugruppe, Zeichnen der zusätzlichen Elemente
                            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                            // Prefixes the Ctrl+C character, which cancels whatever is running,
                            // and appends a space that acts as Enter.
                            void PostRestart(string globalCommandName)
                            {
                                doc.SendStringToExecute("\u0003" + globalCommandName + " ", false, false, false);
                            }

                            // One-shot: detaches on the first command that starts. Only when that
                            // command is UCS does it wait for it to end or be cancelled, then
                            // restart the editor and detach those handlers.
                            void OnCommandWillStart(object sender, CommandEventArgs evt)
                            {
                                doc.CommandWillStart -= OnCommandWillStart;
                                if (evt.GlobalCommandName == _CmdUcs)
                                {
                                    doc.CommandCancelled += OnUcsFinished;
                                    doc.CommandEnded += OnUcsFinished;
                                }
                            }

                            void OnUcsFinished(object sender, CommandEventArgs evt)
                            {
                                if (evt.GlobalCommandName == _CmdUcs)
                                {
                                    PostRestart(Name);
                                    doc.CommandCancelled -= OnUcsFinished;
                                    doc.CommandEnded -= OnUcsFinished;
                                }
                            }

                            // One-shot like OnCommandWillStart, but for Lisp. When the first line
                            // is one of the insert commands, the editor is restarted after that
                            // Lisp ends or is cancelled.
                            void OnLispWillStart(object sender, LispWillStartEventArgs evt)
                            {
                                doc.LispWillStart -= OnLispWillStart;
                                if (_InsertCommands.Contains(evt.FirstLine))
                                {
                                    doc.LispCancelled += OnLispFinished;
                                    doc.LispEnded += OnLispFinished;
                                }
                            }

                            void OnLispFinished(object sender, EventArgs evt)
                            {
                                PostRestart(Name);
                                doc.LispCancelled -= OnLispFinished;
                                doc.LispEnded -= OnLispFinished;
                            }

                            // Requests from AUTO_SAVE are ignored, and names starting with "#"
                            // pass without detaching. The first other request detaches the
                            // handler. Unless it is UCS, it is also vetoed and the editor
                            // restarted; e.g. LINE would be vetoed and this command queued.
                            void OnDocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
                            {
                                if (e.GlobalCommandName == _CmdAutoSave)
                                    return;

                                if (!e.GlobalCommandName.StartsWith("#"))
                                {
                                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged -= OnDocumentLockModeChanged;
                                }

                                if (e.GlobalCommandName != _CmdUcs && !e.GlobalCommandName.StartsWith("#"))
                                {
                                    e.Veto();
                                    PostRestart(Name);
                                }
                            }

                            // The lock-mode hook is removed in finally on every exit from this
                            // state. The other two hooks are removed on the specific paths below
                            // or by their own one-shot handlers.
                            doc.CommandWillStart += OnCommandWillStart;

                            doc.LispWillStart += OnLispWillStart;

                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged += OnDocumentLockModeChanged;

                            try
                            {
                                // The first keyword prompt acts as a gate: cancelling it leaves
                                // before any transformation. The answer is asked for again after
                                // the part has been moved.
                                string insertCmd = GetInsertCommand();

                                TransformationType[] editModeOrder = GetEditModeOrder(_EditorVM.LastReturnCode);

                                if (string.IsNullOrWhiteSpace(insertCmd))
                                {
                                    doc.LispWillStart -= OnLispWillStart;
                                    _editState = EditState.leave;
                                    // This break leaves the switch, not a loop; finally still
                                    // removes the lock-mode hook.
                                    break;
                                }

                                // The context is disposed when this block ends, after the insert
                                // has been queued or the loop left.
                                using (var context = new IsolatedInputContext())
                                {
                                    // Kontextobjekt erstellen
                                    PrepareContext(context);

                                    // Runs at most once, since every path through the body ends
                                    // with break.
                                    while (true)
                                    {
                                        // Block des gewählten Bauteils und seine Lage
                                        var selection = _EditorVM.CreateBlockWithSelection();

                                        // Solids an die Cpl-Funktion zur Manipulation übergeben
                                        using (var request = context.CreateTransformationRequest(editModeOrder))
                                        {
                                            // Item1 is the block name of the chosen part and Item2
                                            // its transformation. The request starts from this
                                            // transformation and it is read back after a finished
                                            // step.
                                            request.BlockName = selection.Item1;
                                            request.Transformation = selection.Item2;

                                            // An exception from a step is logged and turned into
                                            // Error. _editState is also set to dialog, so the code
                                            // below returns to the dialog.
                                            TransformationStepResult NextStep()
                                            {
                                                try
                                                {
                                                    return request.Next();
                                                }
                                                catch (Exception ex)
                                                {
                                                    ExceptionLogger.logException(ex);
                                                    _editState = EditState.dialog;
                                                    return TransformationStepResult.Error;
                                                }
                                            }

                                            var rc = TransformationStepResult.Continue;
                                            // Steps repeat while Continue comes back; any other
                                            // result, such as finished or Error, ends the loop.
                                            while (rc == TransformationStepResult.Continue)
                                            {
                                                rc = NextStep();
                                            }

                                            // Only a finished step moves the part; a cancelled one
                                            // leaves it where it was.
                                            if (rc == TransformationStepResult.finished)
                                            {
                                                _EditorVM.ApplyPartTransformation(request.Transformation);
                                            }
                                        }

                                        // A failed step goes back to the dialog without asking for
                                        // an insert.
                                        if (_editState == EditState.dialog)
                                        {
                                            // Detaches the command and Lisp hooks here; finally
                                            // removes the lock-mode hook.
                                            doc.CommandWillStart -= OnCommandWillStart;
                                            doc.LispWillStart -= OnLispWillStart;
                                            break;
                                        }

                                        // Removed before the second prompt and the queued strings,
                                        // so the lock request of the insert command is not vetoed
                                        // by this handler.
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged -= OnDocumentLockModeChanged;

                                        // Einfügen in das Model als Projekt

                                        insertCmd = GetInsertCommand();

                                        // A cancelled second prompt also leaves; the part's
                                        // transformation has already been applied to the view
                                        // model.
                                        if (string.IsNullOrWhiteSpace(insertCmd))
                                        {
                                            doc.LispWillStart -= OnLispWillStart;
                                            _editState = EditState.leave;
                                            break;
                                        }

                                        // The restart string is queued before the insert string;
                                        // OnLispWillStart stays attached while the insert string
                                        // is sent.
                                        PostRestart(Name);

                                        // kommt hier nach Erkennung des Befehls

                                        TransformationType[] mode = GetEditModeOrder(AsmDefEditorVM.ReturnCode.LocationMove);

                                        _EditorVM.CreateBlock();

                                        // EditorStuff supplies the leading escape and the trailing
                                        // return around the insert command name.
                                        doc.SendStringToExecute(EditorStuff.ESC() + insertCmd + EditorStuff.RTN(), false, false, false);

                                        // The command ends, so the queued insert runs.
                                        _editState = EditState.leave;
                                        break;
                                    }

                                }


                                // Leaves the switch with _editState set to dialog or leave; the
                                // yield below lets Run continue into that state within the same
                                // call.
                                break;
                            }

                            catch (Exception ex)
                            {
                                throw ex;
                            }
                            finally
                            {
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentLockModeChanged -= OnDocumentLockModeChanged;
                            }

                        }

                    case EditState.leave:
                        // False tells Run to stop. The next run starts again at enter.
                        _editState = EditState.enter;
                        yield return false;

                        break;
                }

                yield return true;
            }
        }

        /// <summary>
        /// Prompts for one of two localized keywords, with Solid as default and AllowNone false.
        /// Any status other than OK, e.g. Cancel after Escape, returns null, which the interactive
        /// state treats as leave.
        /// </summary>
        private string GetInsertCommand()
        {
            string projectKeywordName = _KeywordProjection;
            string solidKeywordName = _KeywordSolid;

            Editor edit = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;


            PromptKeywordOptions options = new PromptKeywordOptions(_MessageSelectInsertOption);

            options.AllowNone = false;
            options.Keywords.Add(projectKeywordName);
            options.Keywords.Add(solidKeywordName);
            options.Keywords.Default = solidKeywordName;
            options.AppendKeywordsToMessage = true;

            PromptResult result = edit.GetKeywords(options);
            if (result.Status != PromptStatus.OK)
                return null;

            if (string.Equals(result.StringResult, projectKeywordName))
            {
                // Projection maps to the full project insert when the view type is Model, and to
                // the plain project insert otherwise.
                if (_EditorVM.CurrentViewType == ViewType.Model)
                    return _CmdInsertProjectFull;
                else
                    return _CmdInsertProject;
            }

            if (string.Equals(result.StringResult, solidKeywordName))
                return _CmdInsertSolid;

            return null;
        }

        #endregion

        /// <summary>
        /// Command interner Statuszustände
        /// </summary>
        private enum EditState
        {
            enter,
            dialog,
            interactive,
            leave
        }
    }
}
