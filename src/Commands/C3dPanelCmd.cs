/*
 * Runs an interactive AutoCAD command that places panels into the free fields of a plan frame. The
 * user picks a panel definition from a library, then a bar entity belonging to the frame, then
 * which of its unoccupied fields to fill. Run drives a small state machine: HandleState dispatches
 * on CommandState, and each step returns the next state until Apply or Cancel. The choices build
 * up in instance fields, which ResetCommand clears after every run. On Apply, CreatePanels calls a
 * Lisp function once per chosen field inside a transaction that is committed only if no exception
 * occurs.
 */
using Ath_CSharp.Interfaces;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.Views.Interfaces;
using Ath_Net;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CPL;
using Cpl_Net;
using NetBase.Model.General;
using NetBase.VMs.General;
using NetCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;
using Point3d = Autodesk.AutoCAD.Geometry.Point3d;
using Vector3d = Autodesk.AutoCAD.Geometry.Vector3d;
using LispDataType = Autodesk.AutoCAD.Runtime.LispDataType;

namespace RalvoNor.Commands
{
    /// <summary>
    /// A single instance can be reused across invocations, because Run always puts the state back
    /// to SelectPanel once the selection loop has started.
    /// </summary>
    internal class C3dPanelCmd : ICommand
    {
        /// <summary>
        /// Printed upper-cased as the command banner at the start of Run.
        /// </summary>
        private static readonly Message _CommandTitle =
            new Message("C:ATH_C3D_PANEL", "Füllung bestimmen");
        /// <summary>
        /// Prompt for SelectBarEntity's entity pick.
        /// </summary>
        private static readonly Message _MessageSelectBorderObject =
            new Message("ATH_C3D_PANEL_001", "Grenzobjekt der 3D-Position wählen oder");
        /// <summary>
        /// Prompt for MarkFields' keyword choice.
        /// </summary>
        private static readonly Message _MessageSelectFields =
            new Message("ATH_C3D_PANEL_002", "Felder für Füllungen wählen");
        /// <summary>
        /// Prompt for SelectFields' entity/keyword loop.
        /// </summary>
        private static readonly Message _MessageRemoveFields =
            new Message("ATH_C3D_PANEL_003", "Füllungen entfernen oder");

        /// <summary>
        /// Shown when a pick yields no frame or axis, or the frame has no unoccupied field, before
        /// prompting again.
        /// </summary>
        private static readonly Message _MessageInvalidObject = new Message("ATH_C3D_002", "Objekt nicht geeignet");

        /// <summary>
        /// Keyword texts are cast to string once per prompt, and those same strings are compared
        /// with StringResult, so prompt and comparison stay consistent.
        /// </summary>
        private static readonly Message _KeywordAll =
            new Message("ATH_C3D_PANEL_004", "ALle");
        private static readonly Message _KeywordNeighbouring =
            new Message("ATH_C3D_PANEL_005", "ANgrenzende");
        private static readonly Message _KeywordBackwards =
            new Message("ATH_C3D_PANEL_006", "Zurück");

        /// <summary>
        /// Used only in SelectFields; it has its own message id even though its text matches
        /// _KeywordBackwards.
        /// </summary>
        private static readonly Message _KeywordAccept =
            new Message("ATH_C3D_PANEL_007", "Übernehmen");
        private static readonly Message _KeywordRemoveBackwards =
            new Message("ATH_C3D_PANEL_008", "Zurück");

        /// <summary>
        /// Run when the user enters "?" in either keyword prompt, and passed as a callback to
        /// SelectEntity.
        /// </summary>
        private static readonly HelpAction _HelpAction = new HelpAction("~_C3D_PANEL");

        /// <summary>
        /// Passed to commandTracing at the start of Run.
        /// </summary>
        internal const string Name = "ATH_C3D_PANEL";
        private const string _HelpTopic = "~_C3D_PANEL";
        /// <summary>
        /// Supplies the panel definition in SelectPanelDefinition.
        /// </summary>
        private readonly ILibLoadCmd _LibLoad;
        /// <summary>
        /// Current step of the state machine; Apply and Cancel end the loop in Run.
        /// </summary>
        private CommandState _State = CommandState.SelectPanel;
        private Ename _SelectedPanelDefinition;
        /// <summary>
        /// Axis of the picked bar; in MarkFields it selects the neighbouring fields.
        /// </summary>
        private FrameAxis _SelectedAxis;
        /// <summary>
        /// Cached between steps, so a return to SelectBar can reuse it when the same frame is
        /// picked again.
        /// </summary>
        private Frame _SelectedFrame;
        /// <summary>
        /// First the candidate fields from MarkFields, then replaced by the accepted subset in
        /// SelectFields; CreatePanels iterates over it.
        /// </summary>
        private List<FrameField> _SelectedFields;

        internal C3dPanelCmd(ILibLoadCmd libLoad)
        {
            this._LibLoad = libLoad;
        }

        public bool Active()
        {
            return true;
        }

        /// <summary>
        /// Returns 1 only when panels were created and the transaction committed, otherwise 0. The
        /// first try block covers the authorization check, tracing and banner. Its early returns
        /// happen before the second try, so ResetCommand is not needed there: no state has changed
        /// yet.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            try
            {
                if (!LspFcn.dlAuthorized(AthenaFeatures.Library_extended, true))
                    return 0;

                LspFcn.commandTracing(Name);

                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.
                    DocumentManager.MdiActiveDocument;

                doc.Editor.WriteMessage(_CommandTitle.get().ToUpper() + "\n");
            }
            catch (Exception exc)
            {
                ExceptionLogger.logException(exc);
                return 0;
            }

            try
            {
                // Backward keywords send the state to earlier steps, so the loop may visit a step
                // several times before reaching Apply or Cancel.
                while (_State != CommandState.Apply && _State != CommandState.Cancel)
                    _State = HandleState(_State);

                if (_State != CommandState.Apply)
                    return 0;

                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.
                    DocumentManager.MdiActiveDocument;

                // If CreatePanels throws partway through, the transaction is aborted rather than
                // committed, and the exception is logged.
                using (var transaction = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        CreatePanels();
                        transaction.Commit();
                        return 1;
                    }
                    catch (Exception exc)
                    {
                        ExceptionLogger.logException(exc);
                        transaction.Abort();
                        return 0;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionLogger.logException(exc);
                return 0;
            }
            finally
            {
                // Runs on every exit from the second try, including exceptions thrown by the state
                // handlers, so the next invocation starts at SelectPanel with no stale selection.
                ResetCommand();
            }
        }

        private void ResetCommand()
        {
            _State = CommandState.SelectPanel;
            _SelectedPanelDefinition = null;
            _SelectedAxis = null;
            _SelectedFrame = null;
            _SelectedFields = null;
        }

        /// <summary>
        /// Apply and Cancel never reach this method because the loop in Run stops on them; any
        /// other unhandled value throws.
        /// </summary>
        private CommandState HandleState(CommandState currentState)
        {
            switch (currentState)
            {
                case CommandState.SelectPanel:
                    return SelectPanelDefinition();
                case CommandState.SelectBar:
                    return SelectBarEntity();
                case CommandState.MarkFields:
                    return MarkFields();
                case CommandState.SelectFields:
                    return SelectFields();
                default:
                    throw new InvalidOperationException("invalid command state");
            }
        }

        /// <summary>
        /// An empty or null definition, for example a cancelled library dialog, cancels the whole
        /// command.
        /// </summary>
        private CommandState SelectPanelDefinition()
        {
            var definition = _LibLoad.SelectDefinition(LibraryType.PANEL, LibraryObjectType.ELEMENT_TYPE, null);
            if (Ename.isNullOrEmpty(definition))
                return CommandState.Cancel;

            _SelectedPanelDefinition = definition;

            return CommandState.SelectBar;
        }

        /// <summary>
        /// Prompts again until the pick is usable. A scene error or an empty pick cancels. An
        /// unsuitable entity shows _MessageInvalidObject and loops.
        /// </summary>
        private CommandState SelectBarEntity()
        {
            var scene = new ACADScene(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);

            while (true)
            {
                var selected = scene.SelectEntity((string)_MessageSelectBorderObject, _HelpAction.Execute, out Scene3DErrorCode errorCode);
                if (errorCode != Scene3DErrorCode.NoError)
                    return CommandState.Cancel;
                if (Ename.isNullOrEmpty(selected))
                    return CommandState.Cancel;

                // A frame whose fields are all occupied is rejected here, which guarantees that
                // MarkFields' "All" choice yields at least one field.
                if (TryGetFrameAndAxis(selected, out Frame frame, out FrameAxis axis) &&
                    frame.HasUnOccupiedFields)
                {
                    _SelectedAxis = axis;
                    _SelectedFrame = frame;

                    return CommandState.MarkFields;
                }
                else
                {
                    scene.DisplayMessage(string.Format("{0}\n", _MessageInvalidObject));
                }
            }
        }

        /// <summary>
        /// Resolves the frame through the bar's "TOP" reference. The axis id comes from "GL_BAS"
        /// when present, otherwise the bar entity itself is the axis. Returns false for non-bar
        /// entities or bars without a frame. Throws if the referenced frame is not of type "PLAN".
        /// </summary>
        private bool TryGetFrameAndAxis(Ename entity, out Frame frame, out FrameAxis axis)
        {
            frame = null;
            axis = null;

            if (!Main.barType(entity))
                return false;

            using (var pd = DtaFilePointer.open(DtaType.LINE, DtaFilePointer.kRead, entity))
            {
                DataHelper.TryGetValue(pd, new DataKey("TOP"), out Ename frameId);
                if (Ename.isNullOrEmpty(frameId))
                    return false;

                DataHelper.TryGetValue(pd, new DataKey("GL_BAS"), out Ename axisOfFrameId);

                var axisId = Ename.isNullOrEmpty(axisOfFrameId) ? entity : axisOfFrameId;

                // Reuses the cached frame when the same frame is picked again after stepping back.
                // If the axis is not found in it, the code falls through and rebuilds the frame
                // from data.
                if (_SelectedFrame != null && _SelectedFrame.Id.Equals(frameId))
                {
                    frame = _SelectedFrame;
                    axis = frame.FindAxis(axisId);
                    if (frame != null && axis != null)
                        return true;
                }

                using (var pd2 = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kRead, frameId))
                {
                    DataHelper.TryGetValue(pd2, DataKeys.Type, out string type);
                    // This exception escapes SelectBarEntity and the state loop; Run's outer catch
                    // logs it and returns 0.
                    if (type != "PLAN")
                        throw new Exception("unexpected format");

                    frame = Frame.Create(frameId);
                    axis = frame?.FindAxis(axisId);

                    return frame != null && axis != null;
                }
            }
        }

        /// <summary>
        /// Offers "All", "Neighbouring" (only when the picked axis borders unoccupied fields), a
        /// backward keyword and "?". "?" shows help and asks again. "All" is the default keyword.
        /// </summary>
        private CommandState MarkFields()
        {
            var all = (string)_KeywordAll;
            var neighbouring = (string)_KeywordNeighbouring;
            var backwards = (string)_KeywordBackwards;

            var ed = Autodesk.AutoCAD.ApplicationServices
                .Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var options = new PromptKeywordOptions((string)_MessageSelectFields)
            {
                AllowNone = false,
                AppendKeywordsToMessage = true
            };

            var unOccupiedNeighbours = _SelectedFrame.FindUnOccupiedNeighbours(_SelectedAxis);

            options.Keywords.Add(all);
            if (unOccupiedNeighbours.Count > 0)
                options.Keywords.Add(neighbouring);
            options.Keywords.Add(backwards);
            options.Keywords.Add("?");
            options.Keywords.Default = all;

            PromptResult result;
            bool showOptions;
            do
            {
                result = ed.GetKeywords(options);
                if (result.Status == PromptStatus.OK && result.StringResult == "?")
                {
                    _HelpAction.Execute();
                    showOptions = true;
                }
                else
                {
                    showOptions = false;
                }
            } while (showOptions);

            // Any non-OK status, such as an Escape, cancels the command.
            if (result.Status != PromptStatus.OK)
                return CommandState.Cancel;

            // Goes back to the bar pick; _SelectedFrame stays set, so TryGetFrameAndAxis can reuse
            // it.
            if (result.StringResult == backwards)
                return CommandState.SelectBar;

            if (result.StringResult == all)
                _SelectedFields = _SelectedFrame.GetUnOccupiedFields();
            else if (result.StringResult == neighbouring)
                _SelectedFields = unOccupiedNeighbours;
            else
                throw new Exception("unknown keyword");
                
            // A single candidate needs no further choice, so the selection step is skipped and the
            // command goes straight to Apply.
            if (_SelectedFields.Count <= 1)
                return CommandState.Apply;

            return CommandState.SelectFields;
        }

        /// <summary>
        /// Shows each candidate field as a selectable transient and prompts repeatedly. An entity
        /// pick only writes a newline and prompts again; the user's changes live in the selectables
        /// collection. Accepting copies its CurrentSelection into _SelectedFields. The backward
        /// keyword returns to MarkFields, which recomputes the candidates. The transients are
        /// disposed whenever the method exits.
        /// </summary>
        private CommandState SelectFields()
        {
            // Repeats MarkFields' check so that this step stays correct even if it is entered with
            // one or no field.
            if (_SelectedFields.Count <= 1)
                return CommandState.Apply;

            using (var selectables = new TransientSelectableCollection<FrameField>())
            {
                PrepareSelection(selectables, _SelectedFields);

                var accept = (string)_KeywordAccept;
                var backwards = (string)_KeywordRemoveBackwards;

                var options = new PromptEntityOptions((string)_MessageRemoveFields)
                {
                    AllowNone = true,
                    AppendKeywordsToMessage = true
                };

                options.Keywords.Add(accept);
                options.Keywords.Add(backwards);
                options.Keywords.Add("?");
                options.Keywords.Default = accept;

                var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                while (true)
                {
                    var result = document.Editor.GetEntity(options);
                    // Statuses other than OK or Keyword, for example None or Cancel, end the
                    // command.
                    if (result.Status != PromptStatus.OK && result.Status != PromptStatus.Keyword)
                        return CommandState.Cancel;

                    if (result.Status == PromptStatus.Keyword)
                    {
                        switch (result.StringResult)
                        {
                            case "?":
                                _HelpAction.Execute();
                                continue;
                            // The keyword texts are only known at runtime, so guarded patterns are
                            // used instead of constant case labels.
                            case var _ when result.StringResult == accept:
                                _SelectedFields = selectables.CurrentSelection.ToList();
                                return CommandState.Apply;
                            case var _ when result.StringResult == backwards:
                                return CommandState.MarkFields;
                            default:
                                throw new Exception("unknown keyword");
                        }
                    }

                    document.Editor.WriteMessage("\n");
                }
            }
        }

        /// <summary>
        /// Builds, for each field, a marker (a circle of radius 80 and a vertical line of length
        /// 100, both converted from millimetres into the drawing's insertion units) and a closed
        /// outline drawn with colour index 3. The marker and outline are placed with the field's
        /// WorldToField matrix. The transient is registered with its field, so the current
        /// selection maps back to FrameField objects.
        /// </summary>
        private static void PrepareSelection(
            TransientSelectableCollection<FrameField> selectables,
            List<FrameField> selectedFields)
        {
            var displayRadius = 80.0;
            var displayLength = 100.0;
            Main.acad_unit_cv(ref displayRadius, lUnit.mm, Main.acad_insunit());
            Main.acad_unit_cv(ref displayLength, lUnit.mm, Main.acad_insunit());
            // These template entities stay at the origin and are disposed at the end; only their
            // transformed copies go into the transients.
            using var displayCircle = new Circle(Point3d.Origin, Vector3d.ZAxis, displayRadius);
            using var displayLine = new Line(Point3d.Origin, new Point3d(0.0, 0.0, displayLength));

            foreach (var field in selectedFields)
            {
                var fieldPolyline = CreatePolyline(field.Geometry);
                fieldPolyline.ColorIndex = 3;
                // The outline is built from the field's vertex coordinates and then moved by the
                // same matrix as the marker, so both appear at the field's position.
                fieldPolyline.TransformBy(field.WorldToField);

                var transient = new SelectableTransient(
                    true,
                    false,
                    new Entity[]
                    {
                        displayCircle.GetTransformedCopy(field.WorldToField),
                        displayLine.GetTransformedCopy(field.WorldToField)
                    },
                    new Entity[]
                    {
                        fieldPolyline
                    });

                selectables.Add(transient, field);
            }
        }

        /// <summary>
        /// Takes the p1 point of each vertex in order and returns a closed simple 3D polyline
        /// through them.
        /// </summary>
        private static Polyline3d CreatePolyline(VertexArray geometry)
        {
            var positions = new Point3dCollection();
            for (int i = 0; i < geometry.len(); ++i)
            {
                var vertex = geometry.getVertex(i);
                var position = new Point3d(vertex.p1.x, vertex.p1.y, vertex.p1.z);
                positions.Add(position);
            }

            return new Polyline3d(Poly3dType.SimplePoly, positions, true);
        }

        /// <summary>
        /// Calls the Lisp function "ath_c3d_panel_make" once per selected field. Each call receives
        /// the field's ObjectId, the panel type's ObjectId and the list built by AddPanelVtData.
        /// The invoke result is disposed without being read. Run supplies the enclosing
        /// transaction.
        /// </summary>
        private void CreatePanels()
        {
            var panelTypeId = ACADScene.ToObjectId(_SelectedPanelDefinition);
            foreach (var field in _SelectedFields)
            {
                using (var args = new ResultBuffer())
                {
                    args.Add(new TypedValue((int)LispDataType.Text, "ath_c3d_panel_make"));
                    args.Add(new TypedValue((int)LispDataType.ObjectId, ACADScene.ToObjectId(field.Id)));
                    args.Add(new TypedValue((int)LispDataType.ObjectId, panelTypeId));

                    AddPanelVtData(args);

                    using (var result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(args))
                    { }
                }
            }
        }

        /// <summary>
        /// Appends a single list argument holding three sublists, each pairing a key ("VT", "GE",
        /// "SIDE") with a fixed value (0.0, 0.0, "W"). The ListBegin and ListEnd markers must stay
        /// balanced for the argument to form one list.
        /// </summary>
        private void AddPanelVtData(ResultBuffer args)
        {
            args.Add(new TypedValue((int)LispDataType.ListBegin));
            args.Add(new TypedValue((int)LispDataType.ListBegin));
            args.Add(new TypedValue((int)LispDataType.Text, "VT"));
            args.Add(new TypedValue((int)LispDataType.DottedPair));
            args.Add(new TypedValue((int)LispDataType.Double, 0.0));
            args.Add(new TypedValue((int)LispDataType.ListEnd));
            args.Add(new TypedValue((int)LispDataType.ListBegin));
            args.Add(new TypedValue((int)LispDataType.Text, "GE"));
            args.Add(new TypedValue((int)LispDataType.DottedPair));
            args.Add(new TypedValue((int)LispDataType.Double, 0.0));
            args.Add(new TypedValue((int)LispDataType.ListEnd));
            args.Add(new TypedValue((int)LispDataType.ListBegin));
            args.Add(new TypedValue((int)LispDataType.Text, "SIDE"));
            args.Add(new TypedValue((int)LispDataType.DottedPair));
            args.Add(new TypedValue((int)LispDataType.Text, "W"));
            args.Add(new TypedValue((int)LispDataType.ListEnd));
            args.Add(new TypedValue((int)LispDataType.ListEnd));
        }

        /// <summary>
        /// Read-only snapshot of a plan frame, built by Create from frame data: its fields, with
        /// occupancy, outline and transform, and the axes that bound them.
        /// </summary>
        private class Frame
        {
            internal static Frame Create(Ename frameId)
            {
                // Returns null for an empty id or a frame that is not of type "PLAN". Otherwise
                // reads every field under "BOT" and each field's bounding axes under "LIM".
                if (Ename.isNullOrEmpty(frameId))
                    return null;

                // Keeps exactly one FrameAxis per axis id across all fields. FrameAxis does not
                // override Equals, so the Contains in FindUnOccupiedNeighbours compares by
                // reference and relies on this sharing.
                var idToAxis = new Dictionary<Ename, FrameAxis>();
                var fields = new List<FrameField>();

                using (var pd = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kRead, frameId))
                {
                    DataHelper.TryGetValue(pd, DataKeys.Type, out string type);
                    if (type != "PLAN")
                        return null;

                    // If "BOT" is absent, the array stays empty and the frame has no fields, so
                    // HasUnOccupiedFields is false.
                    var fieldIds = new Ename[0];
                    pd.get("BOT", ref fieldIds);
                    foreach (var fieldId in fieldIds)
                    {
                        using (var pdf = DtaFilePointer.open(DtaType.FRAME, DtaFilePointer.kRead, fieldId))
                        {
                            var axesIds = new Ename[0];
                            pdf.get("LIM", ref axesIds);
                            var axes = new List<FrameAxis>();
                            foreach (var axisId in axesIds)
                            {
                                if (!idToAxis.TryGetValue(axisId, out FrameAxis axis))
                                {
                                    axis = new FrameAxis(axisId);
                                    idToAxis.Add(axisId, axis);
                                }

                                axes.Add(axis);
                            }

                            Ename[] panelIds = null;
                            pdf.get("PANEL", ref panelIds);
                            // A field counts as occupied only if "PANEL" holds at least one
                            // non-empty id; a missing, empty or all-empty list means it is free.
                            var occupied = panelIds != null && panelIds.Any(id => !Ename.isNullOrEmpty(id));

                            Cpl_Net.Matrix3d transformationMatrix = null;
                            // A field without "MTX" gets the identity transform, so its outline
                            // and marker are drawn at their stored coordinates.
                            if (!pdf.get("MTX", ref transformationMatrix))
                                transformationMatrix = Cpl_Net.Matrix3d.kIdentity;
                            VertexArray vertexArray = null;
                            pdf.get("VL", ref vertexArray);

                            var worldToField = Convert(transformationMatrix);

                            var field = new FrameField(fieldId, vertexArray, occupied, axes, worldToField);
                            fields.Add(field);
                        }
                    }

                    return new Frame(frameId, idToAxis.Values.ToList(), fields);
                }
            }

            /// <summary>
            /// Reads the origin and the three axis vectors from the library matrix and builds a
            /// row-major AutoCAD matrix with the axes as its first three columns and the origin as
            /// the translation column. For example, unit axes and origin (10, 20, 0) give a pure
            /// translation by (10, 20, 0).
            /// </summary>
            private static Matrix3d Convert(Cpl_Net.Matrix3d transformation)
            {
                Cpl_Net.Point3d origin = null;
                Cpl_Net.Vector3d xAxis = null;
                Cpl_Net.Vector3d yAxis = null;
                Cpl_Net.Vector3d zAxis = null;
                transformation.getCoordSystem(ref origin, ref xAxis, ref yAxis, ref zAxis);

                return new Matrix3d(new double[]
                {
                    xAxis.x, yAxis.x, zAxis.x, origin.x,
                    xAxis.y, yAxis.y, zAxis.y, origin.y,
                    xAxis.z, yAxis.z, zAxis.z, origin.z,
                    0.0, 0.0, 0.0, 1.0
                });
            }

            /// <summary>
            /// Null lists are rejected, so Axes and Fields are never null for LINQ queries.
            /// </summary>
            private Frame(
                Ename frameId,
                List<FrameAxis> axes,
                List<FrameField> fields)
            {
                this.Id = frameId;
                this.Axes = axes ?? throw new ArgumentNullException("axes");
                this.Fields = fields ?? throw new ArgumentNullException("fields");
            }

            internal Ename Id { get; }

            internal IReadOnlyCollection<FrameAxis> Axes { get; }

            internal IReadOnlyCollection<FrameField> Fields { get; }

            public bool HasUnOccupiedFields => Fields.Any(f => !f.IsOccupied);

            /// <summary>
            /// Matches by Id equality rather than by reference, so an id read from bar data finds
            /// the shared instance.
            /// </summary>
            internal FrameAxis FindAxis(Ename axisId)
            {
                return Axes.FirstOrDefault(ax => ax.Id.Equals(axisId));
            }

            /// <summary>
            /// Returns the free fields whose LIM axes include this exact axis instance.
            /// </summary>
            internal List<FrameField> FindUnOccupiedNeighbours(FrameAxis axis)
            {
                return Fields.Where(f => f.BorderAxes.Contains(axis))
                    .Where(f => !f.IsOccupied)
                    .ToList();
            }

            internal List<FrameField> GetUnOccupiedFields()
            {
                return Fields.Where(f => !f.IsOccupied).ToList();
            }
        }

        /// <summary>
        /// Carries only its id; identity comparisons on it are by reference.
        /// </summary>
        private class FrameAxis
        {
            internal FrameAxis(Ename axisId)
            {
                this.Id = axisId;
            }

            internal Ename Id { get; }
        }

        /// <summary>
        /// One field of a frame: its outline vertices, whether a panel is already present, the axes
        /// bounding it, and the matrix that places its geometry.
        /// </summary>
        private class FrameField
        {
            internal FrameField(
                Ename fieldId,
                VertexArray geometry,
                bool isOccupied,
                List<FrameAxis> borderAxes,
                Matrix3d worldToField)
            {
                this.Id = fieldId;
                this.IsOccupied = isOccupied;
                this.BorderAxes = borderAxes;
                this.WorldToField = worldToField;
                this.Geometry = geometry;
            }

            public bool IsOccupied { get; }

            public Matrix3d WorldToField { get; }

            public VertexArray Geometry { get; }

            internal IReadOnlyCollection<FrameAxis> BorderAxes { get; }

            internal Ename Id { get; }
        }

        /// <summary>
        /// Apply and Cancel are terminal; the other four each have a handler in HandleState.
        /// </summary>
        private enum CommandState
        {
            SelectPanel,
            SelectBar,
            MarkFields,
            SelectFields,
            Apply,
            Cancel
        }
    }
}
