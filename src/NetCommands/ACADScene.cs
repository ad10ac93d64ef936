/*
 * Wraps one AutoCAD document behind the scene interface used by the rest of the program. It
 * converts between AutoCAD object ids and Cpl_Net enames, runs point, direction, distance and
 * entity prompts, zooms and selects in the current viewport, and renders entities to an offscreen
 * bitmap. A single shared transaction and a single document lock are held in fields.
 * StartTransaction and LockDocument refuse to open a second one, and EndLastTransaction commits
 * and releases both. Entity selection can attach SelectionAdded handlers that drop picked objects
 * by their attached data, and static selection filters narrow what each selection type may pick.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;
using System.Collections;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Drawing;
using RalvoNor.GUI;
using NetBase.VMs;
using NetCommands.Utilities;
using NetBase;
using Cpl_Net;

using Cpl_Point3d = Cpl_Net.Point3d;
using Cpl_Vector3d = Cpl_Net.Vector3d;

using Ath_Scene3DErrorCode= Ath_CSharp.Interfaces.Scene3DErrorCode;
using Ath_DWGItemChangeType = Ath_CSharp.Interfaces.DWGItemChangeType;
using Ath_SelectionFilterType = Ath_CSharp.Interfaces.SelectionFilterType;
using Ath_ViewType = Ath_CSharp.Interfaces.ViewType;

using Message = Cpl_Net.Message;
using DataKey = Cpl_Net.DataKey;
using DWGItemChangeType = Ath_CSharp.Interfaces.DWGItemChangeType;
using Point3d = Cpl_Net.Point3d;
using Vector3d = Cpl_Net.Vector3d;
using AD=Autodesk.AutoCAD.DatabaseServices;

namespace NetCommands
{
    /// <summary>
    /// Each instance is bound to the one document given to its constructor, and every editor,
    /// database and graphics call goes to that document.
    /// </summary>
    public class ACADScene : Ath_CSharp.Interfaces.IScene3D
    {
        /// <summary>
        /// The document all prompts, transactions and views act on.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document _MyDoc;
        /// <summary>
        /// The shared open transaction, or null when none is open. CurrentTransaction, GetEntities,
        /// GetSnapshot and NavigateTo read through it, and only EndLastTransaction commits and
        /// clears it.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.Transaction _CurrentTransaction = null;
        /// <summary>
        /// The lock from LockDocument, or null. Only one is held at a time, and UnlockDocument
        /// disposes and clears it.
        /// </summary>
        DocumentLock _CurrentLock = null;
        /// <summary>
        /// Created on the first GetProgressBar call and reused afterwards.
        /// </summary>
        ACADProgressBar _ProgressBar = null;

        /// <summary>
        /// Layer name shared by EntityLock in SelectEntities and by the NOT clauses of the default,
        /// bar and panel filters, so entities on this layer cannot be picked with those filters.
        /// </summary>
        const string _LockedLayerName = "PB_LOCKED_LAYER";
        const string _StringCmdActive = "CMDACTIVE";
        const string _StringPanel = "PANEL";
        const string _StringBar = "BAR";
        const string _StringExtr = "EXTR";
        const string _StringBGR = "BGR";
        const string _StringSystem = "SYSTEM";

        /// <summary>
        /// Keys of the per-entity data read through DtaFilePointer in the SelectionAdded handlers,
        /// plus the config key holding the modified-pieces table.
        /// </summary>
        static readonly DataKey _KeyType = new DataKey("TYPE");
        static readonly DataKey _KeyName = new DataKey("NAME");
        static readonly DataKey _KeyBGR = new DataKey("BGR");
        static readonly DataKey _KeyMat = new DataKey("MAT");
        static readonly DataKey _KeyPiecesModified = new DataKey("*PIECES_MODIFIED*");
        /// <summary>
        /// TYPE values whose entities must also carry a NAME to stay in a selection made with the
        /// Default or Barcad filter.
        /// </summary>
        static readonly IReadOnlyList<string> _TypesToCheck = new List<string> { _StringPanel, _StringBar };

        /// <summary>
        /// Matches entity type names (DXF code 0, wildcards allowed) CPL*, ATH*, 3DSOLID or INSERT,
        /// except CPL_ELEVATION and CPL_LEADER and anything on the locked layer.
        /// </summary>
        static readonly SelectionFilter _PBSelectionFilterDefault = new SelectionFilter(
        new TypedValue[] {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<AND"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<OR"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "CPL*"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "ATH*"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "3DSOLID"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "INSERT"),
                 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "OR>"),
				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<NOT"),
				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<OR"),

	            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "CPL_ELEVATION"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "CPL_LEADER"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                    _LockedLayerName),
				    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "OR>"),
				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "NOT>"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "AND>")
        }
        );

        /// <summary>
        /// Matches only ATH_BAR entities that are not on the locked layer.
        /// </summary>
        static readonly SelectionFilter _PBSelectionFilterBar = new SelectionFilter(
        new TypedValue[] {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<AND"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "ATH_BAR"),

				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<NOT"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                    _LockedLayerName),
				    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "NOT>"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "AND>")
        }
        );

        /// <summary>
        /// Matches CPL_PLATE or ATH_POLY entities that are not on the locked layer.
        /// </summary>
        static readonly SelectionFilter _PBSelectionFilterPanel = new SelectionFilter(
        new TypedValue[] {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<AND"),

                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<OR"),
	            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "CPL_PLATE"),
	            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                    "ATH_POLY"),
				    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "OR>"),

				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "<NOT"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                    _LockedLayerName),
				 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "NOT>"),
				new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                    "AND>")
        }
        );

        /// <summary>
        /// Matches ATH* entities, CPL_REGION, 2D and 3D polylines, circles, splines and block
        /// references, but excludes ATH_BAR even though it matches ATH*.
        /// </summary>
        static readonly SelectionFilter _BarEditSelectionFilter = new SelectionFilter(
        new TypedValue[] {
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<AND"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH*"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CPL_REGION"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LWPOLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "POLYLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "SPLINE"),
		    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "INSERT"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>"),

            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<NOT"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_BAR"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "NOT>"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "AND>")
        }
        );

        /// <summary>
        /// Contour curves plus block references, with no layer restriction.
        /// </summary>
        static readonly SelectionFilter _BarEditContourSelectionFilter = new SelectionFilter(
        new TypedValue[] {
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LWPOLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "POLYLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "SPLINE"),
		    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "INSERT"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>")
        }
        );

        /// <summary>
        /// Contour curves only: LWPOLYLINE, POLYLINE, CIRCLE and SPLINE.
        /// </summary>
        static readonly SelectionFilter _ContourTypesSelectionFilter = new SelectionFilter(
        new TypedValue[] {
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LWPOLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "POLYLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "SPLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>")
        }
        );

        /// <summary>
        /// A single OR of the listed entity types, with no layer exclusion.
        /// </summary>
        static readonly SelectionFilter _BgrEditSelectionFilter = new SelectionFilter(
             new TypedValue[] {
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_INSERT"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_BAR"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_RECT"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_VERTEX"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_LINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ATH_CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CPL_EXTR"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CPL_REGION"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CPL_DRILL"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LWPOLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "POLYLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "SPLINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>")
        }
        );

        /// <summary>
        /// Requires both an entity on a layer literally named 1, 2, 3 or 4 and a curve type among
        /// polylines, splines, circles, lines, arcs and ellipses.
        /// </summary>
        static readonly SelectionFilter _BlkSelectionFilter = new SelectionFilter(
        new TypedValue[] {
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<AND"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                "1"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                "2"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                "3"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName,
                "4"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>"),

            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "<OR"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "POLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LWPOLYLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "SPLINE"),
	        new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "CIRCLE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "LINE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ARC"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start,
                "ELLIPSE"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "OR>"),
            new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,
                "AND>")
        }
        );

        /// <summary>
        /// Its string form serves in SelectPoint as both the keyword and the default keyword that
        /// accepts the supplied default point.
        /// </summary>
        static readonly Message _MessageUseDefault =
                                   new Message("CPL_USER_INTERACTION_009",
                                               "Übernehmen");

        /// <summary>
        /// Maps a selection type to one of the static filters.
        /// </summary>
        static Autodesk.AutoCAD.EditorInput.SelectionFilter GetSelectionFilter(
        Ath_SelectionFilterType selectionFilterType)
        {
            // Two types share no filter. Rebar uses the layer and curve filter, and BarEditContour
            // and ContourTypes differ only in whether INSERT is allowed.
            switch (selectionFilterType)
            {
                case Ath_SelectionFilterType.Barcad:
                    return _PBSelectionFilterBar;
                case Ath_SelectionFilterType.PieceCad:
                    return _PBSelectionFilterPanel;
                case Ath_SelectionFilterType.Default:
                    return _PBSelectionFilterDefault;
                case Ath_SelectionFilterType.BarEdit:
                    return _BarEditSelectionFilter;
                case Ath_SelectionFilterType.BarEditContour:
                    return _BarEditContourSelectionFilter;
                case Ath_SelectionFilterType.BGREdit:
                    return _BgrEditSelectionFilter;
                case Ath_SelectionFilterType.ContourTypes:
                    return _ContourTypesSelectionFilter;
                case Ath_SelectionFilterType.Rebar:
                    return _BlkSelectionFilter;
                // Any other value, such as None, yields null, and GetSelection then runs with no
                // filter.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only stores the document; no transaction or lock is taken here.
        /// </summary>
        public ACADScene(Document doc)
        {
            _MyDoc = doc;
        }


        /// <summary>
        /// Is ACAD in state where we can use it?
        /// </summary>
        /// <returns></returns>
        public bool IsBusy()
        {
            // Reports busy unless the CMDACTIVE system variable reads as the integer 0 and no
            // shared transaction is open.
            object oCmdActive = null;
            try
            {
                // A failure to read the variable counts as busy rather than propagating.
                oCmdActive = Application.GetSystemVariable(_StringCmdActive);
            }
            catch
            {
                //we are busy but we need to keep Transaction
                return true;
            }
            // A null value or a value that does not parse as an integer is treated as busy too.
            // For example, a value of 1 returns true at the next check.
            int CmdActive = -1;
            if (oCmdActive == null)
            {
                return true;
            }
            if (!Int32.TryParse(oCmdActive.ToString(), out CmdActive))
            {
                return true;
            }
            if (CmdActive != 0)
            {
                return true;
            }
            // When no command is active, the result still depends on this object's own
            // transaction.
            return _CurrentTransaction != null;

        }


        /// <summary>
        /// true if ACAD view is locked to view type; no user interactions with viewer shell are processed
        /// </summary>
        public bool LockedView
        {
            get
            {
                // With no database the view counts as locked, so ZoomWin does nothing.
                if (_MyDoc.Database == null)
                    return true;
                // TileMode is false when a paper space layout is current. Only in model space is
                // the view free for ZoomWin.
                return !_MyDoc.Database.TileMode;
            }
        }

        //conversion of data types

        /// <summary>
        /// conversion between Cpl.NET ID and AutoCAD ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static Ename ToEname(ObjectId id)
        {
            // A null id maps to a null Ename, not to an empty one.
            if (id.IsNull)
                return null;
            Ename ret = new Ename();
            // The Ename is filled from the id's native pointer value through fromOldId.
            ret.fromOldId(id.OldIdPtr.ToInt64());
            return ret;
        }


        /// <summary>
        /// conversion between Cpl.NET Ename and AutoCAD ObjectId
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static ObjectId ToObjectId(Ename e)
        {
            // A null or empty Ename maps to ObjectId.Null, which callers test with IsNull before
            // opening.
            if (Ename.isNullOrEmpty(e))
                return ObjectId.Null;
            // The ObjectId is rebuilt from the Ename's e0 field taken as a native pointer.
            System.IntPtr id = new IntPtr(e.e0);
            return new ObjectId(id);

        }

        /// <summary>
        /// Returns an array of the same length and order. Entries that ToObjectId treats as null or
        /// empty become ObjectId.Null rather than being dropped.
        /// </summary>
        public static ObjectId[] ToObjectIds(Ename[] enames)
        {
            ObjectId[] ret = new ObjectId[enames.Length];
            for (int i = 0; i < enames.Length; i++)
            {
                ret[i] = ToObjectId(enames[i]);
            }
            return ret;

        }

        //viewer shell support
        /// <summary>
        /// getter for the current view matrix
        /// </summary>
        /// <returns>current view matrix</returns>
        Autodesk.AutoCAD.GraphicsSystem.View GetCurrentView()
        {
            // Builds a fresh View filled from the active viewport number read from CVPORT. The
            // caller owns it and disposes it.
            Autodesk.AutoCAD.GraphicsSystem.View view = new Autodesk.AutoCAD.GraphicsSystem.View();
            // CVPORT gives the number of the active viewport, which SetViewFromViewport needs to
            // copy the right camera.
            int active_vport = (int)Cpl_Net.Main.acadGetVar("CVPORT");
            _MyDoc.GraphicsManager.SetViewFromViewport(view, active_vport);
            return view;
        }

        /// <summary>
        /// setter for the current view matrix
        /// </summary>
        /// <param name="view"></param>
        void SetCurrentView(Autodesk.AutoCAD.GraphicsSystem.View view)
        {
            // DISPLAYVIEWCUBEIN2D is saved, set to 0 while the viewport is updated, and then
            // restored to the saved value.
            int displNavBar = (int)Cpl_Net.Main.acadGetVar("DISPLAYVIEWCUBEIN2D");
            Cpl_Net.Main.acadSetVar("DISPLAYVIEWCUBEIN2D", 0);
            // Writes the view back into the same active viewport that GetCurrentView reads.
            int active_vport = (int)Cpl_Net.Main.acadGetVar("CVPORT");
            _MyDoc.GraphicsManager.SetViewportFromView(active_vport, view, false, true, false);
            Cpl_Net.Main.acadSetVar("DISPLAYVIEWCUBEIN2D", displNavBar);
        }

        /// <summary>
        /// Centres the current viewport on an extents box and sizes the field so the whole box fits
        /// at the viewport's aspect ratio.
        /// </summary>
        void ZoomWin(Extents3d extents)
        {
            // Leaves the view untouched when LockedView is true, meaning a layout is current or
            // there is no database.
            if (LockedView)
                return;
            Autodesk.AutoCAD.GraphicsSystem.View view = GetCurrentView();
            // Width-to-height ratio of the current field. A 200 by 100 field gives 2.0.
            double w2h = view.FieldWidth / view.FieldHeight;
            // Unit viewing direction, so the new camera keeps the current view angle.
            Autodesk.AutoCAD.Geometry.Vector3d dir = (view.Target - view.Position).GetNormal();

            // Midpoint of the box becomes the new target.
            Autodesk.AutoCAD.Geometry.Point3d center = extents.MinPoint + 0.5 * (extents.MaxPoint - extents.MinPoint);
            // The camera sits one unit back from the target along the viewing direction. Only the
            // direction matters for the fit below.
            Autodesk.AutoCAD.Geometry.Point3d pos = center - dir;
            // The box is moved into the view's coordinate system so that X and Y measure across
            // and up the screen.
            Autodesk.AutoCAD.Geometry.CoordinateSystem3d csView = view.ViewingMatrix.CoordinateSystem3d;
            Autodesk.AutoCAD.Geometry.Matrix3d to_csView = Autodesk.AutoCAD.Geometry.Matrix3d.AlignCoordinateSystem(
                Autodesk.AutoCAD.Geometry.Point3d.Origin, Autodesk.AutoCAD.Geometry.Vector3d.XAxis, Autodesk.AutoCAD.Geometry.Vector3d.YAxis, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis, csView.Origin, csView.Xaxis, csView.Yaxis, csView.Zaxis);
            // Extents3d is a value type, so this changes only the local copy and not the caller's
            // box.
            extents.TransformBy(to_csView);
            // Width and height of the transformed box as seen on screen.
            double width = extents.MaxPoint.X - extents.MinPoint.X;
            double height = extents.MaxPoint.Y - extents.MinPoint.Y;
            // Grows whichever side is too short so the field matches w2h. With w2h 2.0 and a box
            // 10 wide and 8 high, 10/2=5 is not above 8, so width becomes 8*2=16 and the field is
            // 16 by 8.
            if (w2h >= 1.0d)
            {
                if (width / w2h > height)
                    height = width / w2h;
                else
                    width = height * w2h;
            }
            else //h2w > 1.0d
            {
                // Tall viewport: with w2h 0.5 and a box 10 wide and 8 high, 8*0.5=4 is not above
                // 10, so height becomes 10/0.5=20 and the field is 10 by 20.
                if (height * w2h > width)
                    width = height * w2h;
                else
                    height = width / w2h;
            }
            // Keeps the current up vector and applies the fitted field.
            view.SetView(pos, center, view.UpVector, width, height);
            // A factor of 0.9 leaves a margin around the fitted box.
            view.Zoom(0.90);
            // Pushes the view into the active viewport. The View object is disposed afterwards
            // because GetCurrentView created it.
            SetCurrentView(view);
            view.Dispose();
        }

        /// <summary>
        /// lock gui and focus on entity
        /// </summary>
        /// <param name="enames"></param>
        public void NavigateTo(System.Collections.Generic.ICollection<Ename> enames, bool WithSelection)
        {
            // A null or empty collection returns without touching the view or the selection.
            if (enames == null || enames.Count < 1)
                return;
            //Transaction scope is necessary for the ZoomWin that is executed by an own Transaction.

            //Database scope is necessary because of Autodesk.AutoCAD.DatabaseServices.Entity.GeometricExtents
            if (!StartTransaction(true))
                return;

            // Gives the drawing window focus before its view is changed.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            // Collects the union of the geometric extents of every entity that can be opened. The
            // first entity seeds the box and later ones widen it.
            Extents3d extents = new Extents3d();
            // bFirst stays true until an entity contributes, so the default constructed box is
            // overwritten rather than merged.
            bool bFirst = true;
            foreach (Ename e in enames)
            {
                try
                {
                    // Null, erased or non-entity ids are skipped, and any exception while opening
                    // or measuring one entity is swallowed, so one bad ename does not stop the
                    // zoom.
                    ObjectId oid = ToObjectId(e);
                    if (oid.IsNull || oid.IsErased)
                        continue;
                    Autodesk.AutoCAD.DatabaseServices.Entity acadEnt =
                        CurrentTransaction().GetObject(oid, OpenMode.ForRead) as
Entity;
                    if (acadEnt != null)
                    {
                        if (bFirst)
                            extents = acadEnt.GeometricExtents;
                        else
                            extents.AddExtents(acadEnt.GeometricExtents);
                        bFirst = false;
                    }
                }
                catch
                {

                }
            }
            // If no entity contributed, the box is still the default one built above.
            ZoomWin(extents);
            // Commits and closes the transaction, and releases the lock, opened at the start of
            // the method.
            EndLastTransaction();

            // Selection runs after the transaction and lock are released.
            if (WithSelection) {
                SelectEntities(enames);
            }
        }


        /// <summary>
        /// provides access to the open transaction
        /// </summary>
        /// <param name="withLock">True if the DocumentLock should be set</param>
        /// <returns>Open transaction or a new one</returns>
        Transaction CurrentTransaction(bool withLock = false)
        {
            // Reuses the shared transaction if one is open. Otherwise it starts one that stays
            // open until EndLastTransaction, and null is returned if that start fails.
            if (_CurrentTransaction != null)
                return _CurrentTransaction;
            // The withLock flag matters only when no transaction is open yet.
            return StartTransaction(withLock) ? _CurrentTransaction : null;
        }


        /// <summary>
        /// Transaction scope is necessary for the ZoomWin that is executed by an own Transaction.
        ///
        /// Database scope is necessary because of Autodesk.AutoCAD.DatabaseServices.Entity.GeometricExtents
        /// </summary>
        /// <returns>True if a transaction was started</returns>
        public bool StartTransaction(bool withLock = false)
        {
            // Refuses to nest: with a transaction already open it returns false and starts
            // nothing, so callers such as NavigateTo treat false as "do nothing".
            if (_CurrentTransaction != null)
                return false;
            // The lock is taken before the transaction. If the lock is already held, LockDocument
            // returns false and no transaction starts.
            if (withLock)
            {
                if (!LockDocument())
                    return false;
            }
            // The transaction is started on the document's database and stored in the shared field
            // for later callers.
            _CurrentTransaction = _MyDoc.Database.TransactionManager.StartTransaction();
            return _CurrentTransaction != null;
        }


        /// <summary>
        /// To be usefull in this method some commands cannot work in a transaction.
        /// </summary>
        public void EndLastTransaction()
        {
            // Commits rather than aborts, so changes made through the shared transaction are kept.
            if (_CurrentTransaction != null)
            {
                // The field is cleared after disposal so StartTransaction can open a new
                // transaction.
                _CurrentTransaction.Commit();
                _CurrentTransaction.Dispose();
                _CurrentTransaction = null;
            }
            // Runs even when no transaction was open, so this call also releases a lock taken on
            // its own by LockDocument.
            UnlockDocument();
        }

        /// <summary>
        /// Takes the document lock only if this object holds none. A second call returns false
        /// while the first lock is still held.
        /// </summary>
        public bool LockDocument()
        {
            // The held lock is not counted, so a single UnlockDocument releases it no matter how
            // many callers relied on it.
            if (_CurrentLock != null)
                return false;
            // The returned lock is stored in the shared field so UnlockDocument can dispose it.
            _CurrentLock = _MyDoc.LockDocument();
            return _CurrentLock != null;
        }

        /// <summary>
        /// Safe to call with no lock held; it then does nothing.
        /// </summary>
        public void UnlockDocument()
        {
            if (_CurrentLock != null)
            {
                _CurrentLock.Dispose();
                _CurrentLock = null;
            }
        }

        //Point querying
        /// <summary>
        /// Ask for a 3D point
        /// </summary>
        /// <param name="promptText"></param>
        /// <param name="HelpAction"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public Cpl_Point3d SelectPoint(string promptText, Action helpAction, out Ath_Scene3DErrorCode e,
                                    Cpl_Point3d defaultValue = null)
        {
            // Prompts for one point and returns it in world coordinates. A default point can be
            // accepted by keyword, and "?" runs the help action and asks again.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            Editor usrInpt = _MyDoc.Editor;
            // The current UCS matrix maps UCS coordinates to world coordinates. Its inverse goes
            // the other way.
            Autodesk.AutoCAD.Geometry.Matrix3d matrix = usrInpt.CurrentUserCoordinateSystem;

            // The localized default-keyword text, compared below against the keyword the user
            // typed.
            String defVal = (string)_MessageUseDefault;

            // Keywords, the base point and the newline-prefixed message are set only when
            // promptText is not blank. With a blank prompt the default and help keywords are never
            // offered.
            PromptPointOptions pPtOptions = new PromptPointOptions(promptText);
            if (!string.IsNullOrWhiteSpace(promptText))
            {
                pPtOptions.Message = "\n" + promptText;
                // The rubber-band base point and default keyword appear only when a default point
                // is supplied.
                if (defaultValue != null)
                {
                    Autodesk.AutoCAD.Geometry.Point3d dPt = new Autodesk.AutoCAD.Geometry.Point3d
                                                        (
                        defaultValue.x, defaultValue.y, defaultValue.z
                                                        );
                    // The default is stored in world coordinates, while GetPoint's BasePoint is in
                    // UCS, so it is converted with the inverse matrix.
                    dPt = dPt.TransformBy(matrix.Inverse());
                    pPtOptions.BasePoint = dPt;
                    pPtOptions.UseBasePoint = true;
                    pPtOptions.UseDashedLine = true;
                    // The same text is both added as a keyword and set as the default, so pressing
                    // Enter selects it.
                    pPtOptions.Keywords.Add(defVal);
                    pPtOptions.Keywords.Default = defVal;
                }
                // The "?" keyword is offered only when there is a help action to run.
                if (helpAction != null)
                {
                    pPtOptions.Keywords.Add("?");
                }
            }
            PromptPointResult pPtRes;
            Cpl_Point3d result = null;
            // Starting from InvalidInput makes the loop prompt at least once. Only help or an
            // unrecognized keyword leave the code at InvalidInput and prompt again.
            e = Ath_Scene3DErrorCode.InvalidInput;
            while (e == Ath_Scene3DErrorCode.InvalidInput)
            {
                pPtRes = usrInpt.GetPoint(pPtOptions);
                PromptStatus prStatus = pPtRes.Status;
                // Keyword results are checked for "?" first, then for the default keyword. Any
                // other keyword keeps InvalidInput and prompts again.
                if (prStatus == PromptStatus.Keyword)
                {
                    // After the help action runs, the loop prompts again.
                    if (pPtRes.StringResult == "?" && helpAction != null)
                    {
                        helpAction();
                        continue;
                    }
                    else if (pPtRes.StringResult == defVal)
                    {
                        e = Ath_Scene3DErrorCode.NoError;
                        // Returns a new Cpl_Point3d built from defaultValue rather than the
                        // instance the caller passed in.
                        return new Cpl_Point3d(defaultValue);
                    }
                    e = Ath_Scene3DErrorCode.InvalidInput;
                }
                else if (prStatus == PromptStatus.Cancel)
                    e = Ath_Scene3DErrorCode.UserInterrupt;
                else
                {
                    // Any status other than OK, Keyword or Cancel ends the loop with PromptError
                    // and a null result.
                    if (prStatus != PromptStatus.OK)
                        e = Ath_Scene3DErrorCode.PromptError;
                    else
                    {
                        // GetPoint returns UCS coordinates, and the matrix converts them to world
                        // coordinates. With the world UCS this is the identity.
                        Autodesk.AutoCAD.Geometry.Point3d picked = pPtRes.Value;
                        picked = picked.TransformBy(matrix);
                        result = new Cpl_Point3d(picked.X, picked.Y, picked.Z);
                        e = Ath_Scene3DErrorCode.NoError;
                    }
                }
            }
            return result;

        }
        /// <summary>
        /// Ask for a 3D view plane direction. User is expected to pick two points.
        /// </summary>
        /// <param name="basePoint"></param>
        /// <param name="promptText"></param>
        /// <param name="helpAction"></param>
        /// <param name="e"></param>
        /// <returns>The relative 3D "difference" vector of the two input points.</returns>
        public Cpl_Vector3d SelectDirection(Cpl_Point3d basePoint, string promptText, Action helpAction, out Ath_Scene3DErrorCode e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

            // Prompts for a second point from basePoint and returns the world-space difference
            // vector. A null basePoint cannot be used because its coordinates are read
            // unconditionally.
            PromptPointOptions pPtOptions = new PromptPointOptions(promptText);
            // The "?" keyword is added only for a non-blank prompt with a help action. The base
            // point below is set in every case.
            if (!string.IsNullOrWhiteSpace(promptText))
            {
                pPtOptions.Message = promptText;
                if (helpAction != null)
                {
                    pPtOptions.Keywords.Add("?");
                }
            }
            // basePoint is given in world coordinates and converted into UCS for the rubber band.
            Autodesk.AutoCAD.Geometry.Matrix3d mat = _MyDoc.Editor.CurrentUserCoordinateSystem;
            Autodesk.AutoCAD.Geometry.Point3d basePt = new Autodesk.AutoCAD.Geometry.Point3d(basePoint.x, basePoint.y, basePoint.z);
            basePt = basePt.TransformBy(mat.Inverse());
            // Draws a dashed line from the base point while the user picks.
            pPtOptions.UseBasePoint = true;
            pPtOptions.UseDashedLine = true;
            pPtOptions.BasePoint = basePt;
            PromptPointResult pPtRes;
            Cpl_Vector3d result = null;
            e = Ath_Scene3DErrorCode.InvalidInput;
            // Every keyword result, including "?" after its help action, leaves InvalidInput and
            // prompts again. Cancel gives UserInterrupt and other non-OK statuses give
            // PromptError, each with a null result.
            while (e == Ath_Scene3DErrorCode.InvalidInput)
            {
                pPtRes = _MyDoc.Editor.GetPoint(pPtOptions);
                PromptStatus prStatus = pPtRes.Status;
                // Unlike SelectPoint, there is no default keyword here; any keyword reprompts.
                if (prStatus == PromptStatus.Keyword)
                {
                    if (pPtRes.StringResult == "?" && helpAction != null)
                    {
                        helpAction();
                    }
                    e = Ath_Scene3DErrorCode.InvalidInput;
                }
                else if (prStatus == PromptStatus.Cancel)
                    e = Ath_Scene3DErrorCode.UserInterrupt;
                else
                {
                    if (prStatus != PromptStatus.OK)
                        e = Ath_Scene3DErrorCode.PromptError;
                    else
                    {
                        // The difference is taken in UCS and then transformed as a vector, so the
                        // UCS origin drops out. With base (0,0,0) and pick (3,4,0) in the world
                        // UCS the result is (3,4,0).
                        Autodesk.AutoCAD.Geometry.Vector3d direction = pPtRes.Value - basePt;
                        direction = direction.TransformBy(mat);
                        result = new Cpl_Vector3d(direction.X, direction.Y, direction.Z);
                        e = Ath_Scene3DErrorCode.NoError;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Asks for a distance, either typed or picked as two points.
        /// </summary>
        public double SelectDistance(string promptText,
                                       out Ath_Scene3DErrorCode e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            // Only an empty string is replaced by the fallback prompt. A null prompt just shows
            // the newline.
            if (promptText == "")
                promptText = "Pick two points:";
            // The newline starts the prompt on a fresh command line.
            PromptDoubleResult dstRes = _MyDoc.Editor.GetDistance("\n" + promptText);
            PromptStatus prStatus = dstRes.Status;
            if (prStatus == PromptStatus.Cancel)
            {
                e = Ath_Scene3DErrorCode.UserInterrupt;
                // -1 is returned only on cancel; any other non-OK status reports PromptError
                // with the prompt's value.
                return -1.0d;
            }
            double result = dstRes.Value;
            e = prStatus == PromptStatus.OK ? Ath_Scene3DErrorCode.NoError : Ath_Scene3DErrorCode.PromptError;
            return result;
        }

        /// <summary>
        /// Same as the overload above, except that pressing Enter accepts DefaultValue.
        /// </summary>
        public double SelectDistance(string promptText, double DefaultValue, string HelpID,
                                       out Ath_Scene3DErrorCode e)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            if (promptText == "")
                promptText = "Pick two points:";
            PromptDistanceOptions pOpt = new PromptDistanceOptions
("\n" + promptText);
            // With UseDefaultValue set, an empty response returns DefaultValue with status OK.
            pOpt.DefaultValue = DefaultValue;
            pOpt.UseDefaultValue = true;
            PromptDoubleResult dstRes = _MyDoc.Editor.GetDistance(pOpt);
            PromptStatus prStatus = dstRes.Status;
            // Cancel returns -1 with UserInterrupt. Any other non-OK status returns the prompt's
            // value with PromptError.
            if (prStatus == PromptStatus.Cancel)
            {
                e = Ath_Scene3DErrorCode.UserInterrupt;
                return -1.0d;
            }
            double result = dstRes.Value;
            e = prStatus == PromptStatus.OK ? Ath_Scene3DErrorCode.NoError : Ath_Scene3DErrorCode.PromptError;
            return result;
        }

        /// <summary>
        /// Attaches the SelectionAdded handler that belongs to a filter type. Types without a
        /// handler attach nothing.
        /// </summary>
        void RegisterSelectionAddedHandler(Ath_SelectionFilterType selectionFilterType)
        {
            switch (selectionFilterType)
            {
                case Ath_SelectionFilterType.Default:
                case Ath_SelectionFilterType.Barcad:
                    _MyDoc.Editor.SelectionAdded += OnSelectionAddedInvalidObjectFilter;
                    break;
                case Ath_SelectionFilterType.PieceCad:
                    _MyDoc.Editor.SelectionAdded += OnSelectionAddedPanelOnlyFilter;
                    break;
                case Ath_SelectionFilterType.BarEdit:
                    _MyDoc.Editor.SelectionAdded += OnSelectionAddedBarEditFilter;
                    break;
            }
        }

        /// <summary>
        /// Must be called with the same type used in RegisterSelectionAddedHandler, or the handler
        /// stays attached to the editor.
        /// </summary>
        void RemoveSelectionAddedHandler(Ath_SelectionFilterType selectionFilterType)
        {
            switch (selectionFilterType)
            {
                case Ath_SelectionFilterType.Default:
                case Ath_SelectionFilterType.Barcad:
                    _MyDoc.Editor.SelectionAdded -= OnSelectionAddedInvalidObjectFilter;
                    break;
                case Ath_SelectionFilterType.PieceCad:
                    _MyDoc.Editor.SelectionAdded -= OnSelectionAddedPanelOnlyFilter;
                    break;
                case Ath_SelectionFilterType.BarEdit:
                    _MyDoc.Editor.SelectionAdded -= OnSelectionAddedBarEditFilter;
                    break;
            }
        }

        /// <summary>
        /// When drawing items are added to the selection set, this handler is called (it is necessary because there's no possibility to reject filter rule if a more complex condition than a logical AND/OR is required).
        /// TYPE must be Panel/Bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnSelectionAddedInvalidObjectFilter(object sender, SelectionAddedEventArgs e)
        {
            // For each newly added object, reads its TYPE from the entity data.
            ObjectId[] items = e.AddedObjects.GetObjectIds();
            if (items == null)
                return;
            // PANEL or BAR objects are removed when they carry no NAME readable as an Ename. EXTR
            // objects are removed when their MAT is SYSTEM.
            for (int i = 0; i < items.Length; i++)
            {
                Ename ename = ToEname(items[i]);
                // Each object's data is opened for read and closed again at the end of the
                // iteration.
                var dtaId = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kRead, ename);
                string type = "";
                // If TYPE cannot be read, type stays empty, matches neither branch, and the object
                // is kept.
                dtaId.get(_KeyType, ref type);
                Ename piece = null;

                if (_TypesToCheck.Contains(type)) //panel or bar
                {
                    if (!dtaId.get(_KeyName, ref piece))
                        e.Remove(i);
                }
                else if (type == _StringExtr)
                {
                    // SYSTEM is the starting value, so an EXTR entity without a MAT entry is
                    // removed just like one whose MAT is SYSTEM.
                    string extrType = _StringSystem;
                    dtaId.get(_KeyMat, ref extrType);
                    if (extrType == _StringSystem)  //axis
                    {
                        e.Remove(i);
                    }
                }

                DtaFilePointer.close(ref dtaId);
            }
        }

        /// <summary>
        /// Keeps an added object only if its TYPE contains PANEL and it carries a NAME readable as
        /// an Ename.
        /// </summary>
        void OnSelectionAddedPanelOnlyFilter(object sender, SelectionAddedEventArgs e)
        {
            ObjectId[] items = e.AddedObjects.GetObjectIds();
            if (items == null)
            {
                return;
            }

            for (int i = 0; i < items.Length; i++)
            {
                Ename piece = ToEname(items[i]);
                var dtaId = DtaFilePointer.open(DtaType.Entity, DtaFilePointer.kRead, piece);
                string type = "";
                Ename name = new Ename();
                dtaId.get(_KeyType, ref type);

                // IndexOf finds PANEL anywhere in the string, so a missing TYPE (left as "") gives
                // -1 and the object is removed.
                if (type.IndexOf(_StringPanel) < 0 ||
                    !dtaId.get(_KeyName, ref name))
                {
                    e.Remove(i);
                }

                DtaFilePointer.close(ref dtaId);
            }
        }

        /// <summary>
        /// Keeps an added object if BarDefReader accepts it either as a contour type or as
        /// something that can be added to a bar definition. Only objects rejected by both checks
        /// are removed.
        /// </summary>
        void OnSelectionAddedBarEditFilter(object sender, SelectionAddedEventArgs e)
        {
            ObjectId[] items = e.AddedObjects.GetObjectIds();
            if (items == null)
                return;

            for (int i = 0; i < items.Length; i++)
            {
                var ename = ToEname(items[i]);
                if (!Ath_CSharp.Models.BarDefEditor.BarDefReader.IsAcceptableContourType(ename) &&
                    !Ath_CSharp.Models.BarDefEditor.BarDefReader.CanAddToBarDefinition(ename))
                {
                    e.Remove(i);
                }
            }
        }

        /// <summary>
        /// Ask for an Entity, checks for accepted picking positions
        /// </summary>
        /// <param name="PromptText"></param>
        /// <param name="HelpAction"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public Ename SelectEntity(string PromptText, System.Action HelpAction, out Ath_Scene3DErrorCode errCode)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

            Ename result = null;
            Editor acadEditor = _MyDoc.Editor;
            // Prompts for a single pick with no type filter. Help and other keywords reprompt, and
            // the result is null unless a pick succeeds.
            PromptEntityOptions opts = new PromptEntityOptions(PromptText);
            if (HelpAction != null)
            {
                opts.Keywords.Add("?");
            }
            // errCode starts at NoError, so an OK pick leaves it unchanged.
            errCode = Ath_Scene3DErrorCode.NoError;
            PromptEntityResult entResult = null;
            // The loop repeats only while the result is a keyword. OK, Cancel and any other status
            // end it.
            do
            {
                entResult = acadEditor.GetEntity(opts);
                if (entResult.Status == PromptStatus.OK)
                {
                    // The newline written after a successful pick moves the command line past the
                    // prompt.
                    result = ToEname(entResult.ObjectId);
                    acadEditor.WriteMessage("\n");
                }
                else if (entResult.Status == PromptStatus.Cancel)
                {
                    errCode = Ath_Scene3DErrorCode.UserInterrupt;
                }
                else if (entResult.Status == PromptStatus.Keyword)
                {
                    if (entResult.StringResult == "?" && HelpAction != null)
                    {
                        HelpAction();
                    }
                }
                else
                {
                    // Any other status returns null with PromptError.
                    errCode = Ath_Scene3DErrorCode.PromptError;
                }
            } while (entResult.Status == PromptStatus.Keyword);
            return result;
        }

        /// <summary>
        /// Runs an interactive selection with an optional filter and SelectionAdded handler. While
        /// selecting, excludedEntities are held by EntityLock, and the current pickfirst set is set
        /// aside. The result contains only non-erased entities.
        /// </summary>
        public ICollection<Ename> SelectEntities(string PromptText, System.Action HelpAction, out Ath_Scene3DErrorCode e,
                                                       Ath_SelectionFilterType selectionFilterType = Ath_SelectionFilterType.
                                                       None, ICollection<Ename> excludedEntities=null, bool singlePick=false )
        {
            // A help action needs a non-blank prompt to attach the "?" keyword to. Without one the
            // method returns null with ParameterError before touching the editor.
            if (HelpAction != null && string.IsNullOrWhiteSpace(PromptText))
            {
                e = Ath_Scene3DErrorCode.ParameterError;
                return null;
            }
            //view needs restore for filter Barcad after EntityLock, because - probably - ScrollBar will restore to old position, if we filter with  ACADScene._PBSelectionFilterBar.
            //ACADScene._PBSelectionFilter is perfectly fine without this restore.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

            // With singlePick true, the selection ends after the first pick.
            PromptSelectionOptions pOpt = new PromptSelectionOptions();
            pOpt.SingleOnly = singlePick;
            if (PromptText != "")
                pOpt.MessageForAdding = PromptText;

            // MessageForRemoval is set to null here.
            pOpt.MessageForRemoval = null;
            // With help, "?" is added as a keyword and handled in KeywordInput, so help runs
            // inside the same selection prompt. The keyword display string is appended to the
            // prompt.
            if (HelpAction != null && PromptText != "")
            {
                pOpt.Keywords.Add("?");
                pOpt.KeywordInput += (sender, eventArgs) =>
                {
                    if (eventArgs.Input == "?")
                    {
                        HelpAction();
                    }
                };
                pOpt.MessageForAdding += " " + pOpt.Keywords.GetDisplayString(true);
            }
            // An existing pickfirst selection is saved and cleared so GetSelection does not take
            // it as the answer.
            PromptSelectionResult pRes = _MyDoc.Editor.SelectImplied();
            SelectionSet preSel = null;
            bool restoreImplied = false;
            if (pRes.Status == PromptStatus.OK)
            {
                preSel = pRes.Value;
                // An empty id array clears the implied selection.
                _MyDoc.Editor.SetImpliedSelection(new ObjectId[0]);
                restoreImplied = true;
            }
            // Stays null unless entities were locked. In that case the view read before the abort
            // is put back after the transaction closes.
            Autodesk.AutoCAD.GraphicsSystem.View currView = null;

            var ret = new System.Collections.ObjectModel.Collection<Ename>();

            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = _MyDoc.Database.TransactionManager.StartTransaction())
            {
                // Entities are locked only when a non-empty excluded collection is passed.
                bool lockedEntities = excludedEntities != null && excludedEntities.Count > 0;
                //lock entities while selecting
                using (EntityLock eLock = new EntityLock(_MyDoc, acTrans, excludedEntities, _LockedLayerName))
                {
                    // A null filter for types without one lets every entity be picked.
                    SelectionFilter selFilter = GetSelectionFilter(selectionFilterType);

                    // Register SelectionAdded event handler if required
                    RegisterSelectionAddedHandler(selectionFilterType);

                    // The SelectionAdded handler is attached only around this call, so it affects
                    // this prompt alone.
                    PromptSelectionResult selRes = _MyDoc.Editor.GetSelection(pOpt, selFilter);

                    // Deregister SelectionAdded event handler if required
                    RemoveSelectionAddedHandler(selectionFilterType);

                    // Cancel restores the saved pickfirst set. OK returns the picked entities, and
                    // any other status returns an empty collection with PromptError.
                    PromptStatus stat = selRes.Status;
                    if (stat == PromptStatus.Cancel)
                    {
                        e = Ath_Scene3DErrorCode.UserInterrupt;
                        if (restoreImplied && preSel != null)
                        {
                            _MyDoc.Editor.SetImpliedSelection(preSel);
                        }
                    }
                    else if (stat == PromptStatus.OK)
                    {
                        // Ids that are null, erased or not entities are skipped, and so are enames
                        // that convert to null or empty.
                        foreach (ObjectId itemId in selRes.Value.GetObjectIds())
                        {
                            if (itemId.IsNull || itemId.IsErased)
                                continue;
                            Autodesk.AutoCAD.DatabaseServices.Entity itemEnt = acTrans.GetObject(itemId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                            if (itemEnt != null && !itemEnt.IsErased)
                            {
                                Ename ename = ToEname(itemId);
                                if (!Ename.isNullOrEmpty(ename))
                                    ret.Add(ename);
                            }
                        }
                        e = Ath_Scene3DErrorCode.NoError;
                    }
                    else
                    {
                        e = Ath_Scene3DErrorCode.PromptError;
                    }
                }
                // When entities were locked, the transaction is aborted, discarding everything
                // changed under it during selection. Otherwise it is committed.
                if (lockedEntities)
                {
                    // The view is read before the abort so it can be reapplied after the
                    // transaction is gone.
                    currView = GetCurrentView();
                    acTrans.Abort();
                }
                else
                {
                    acTrans.Commit();
                }

            }

            // Applies the saved view only in the locked-entities case, then disposes it.
            if (currView != null)
            {
                SetCurrentView(currView);
                currView.Dispose();
            }

            return ret;
        }

        /// <summary>
        /// Select entities and make them selected
        /// </summary>
        /// <param name="enames"></param>
        public void SelectEntities(ICollection<Ename> enames)
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();

            // Makes the given entities the editor's selection. Null or erased ids are skipped, and
            // nothing is selected if none remain.
            List<ObjectId> oIds = new List<ObjectId>();
            foreach (var e in enames)
            {
                ObjectId oId = ToObjectId(e);
                // Erased or unresolvable enames are silently dropped.
                if (oId.IsNull || oId.IsErased)
                    continue;
                oIds.Add(oId);
            }
            // SelectObjects is not called with an empty array.
            if (oIds.Count > 0)
                Autodesk.AutoCAD.Internal.Utils.SelectObjects(oIds.ToArray());
        }

        //2D file support
        public ReadOnlyCollection<Ename> GetEntities()
        {
            // Records whether a shared transaction was already open. Only a transaction started
            // inside this method is ended here.
            bool startedTrans = _CurrentTransaction == null;
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
            // Selects every entity in the drawing whose type name starts with CPL or ATH, with no
            // prompt.
            var sFilter = new SelectionFilter(
                new[] { new TypedValue((int)DxfCode.Operator, "<OR"),
                        new TypedValue((int)DxfCode.Start,    "CPL*"),
                        new TypedValue((int)DxfCode.Start,    "ATH*"),
                        new TypedValue((int)DxfCode.Operator, "OR>")});

            // SelectAll runs over the whole drawing without asking the user.
            PromptSelectionResult selection = _MyDoc.Editor.SelectAll(sFilter);
            var ret = new Collection<Ename>();
            // If nothing matches, an empty read-only collection is returned. No transaction has
            // been started at that point.
            if (selection.Status != PromptStatus.OK)
                return new ReadOnlyCollection<Ename>(ret);

            ObjectIdCollection itemIds = new ObjectIdCollection(selection.Value.GetObjectIds());
            foreach (ObjectId itemId in itemIds)
            {
                // The first call here starts the shared transaction when none was open. Each
                // object is opened for read, but the opened object itself is not used.
                CurrentTransaction().GetObject(itemId, OpenMode.ForRead);
                var ename = ToEname(itemId);
                if (!Ename.isNullOrEmpty(ename))
                    ret.Add(ename);
            }
            // A transaction the caller already had open stays open.
            if (startedTrans)
                EndLastTransaction();
            return new ReadOnlyCollection<Ename>(ret);
        }

        //asynchronous messaging
        /// <summary>
        /// outputs a message via command line
        /// </summary>
        /// <param name="message"></param>
        public void DisplayMessage(String message)
        {
            // Writes the text as given; no newline is added.
            _MyDoc.Editor.WriteMessage(message);
        }

        //progress bar support
        public Ath_CSharp.Interfaces.IProgressBar GetProgressBar()
        {
            // Created on the first call; later calls return the same bar.
            return _ProgressBar ?? (_ProgressBar = new ACADProgressBar());
        }

        /// <summary>
        /// Renders copies of the given entities to a bitmap of the requested size on an offscreen
        /// device, using 2D wireframe and a camera chosen by vType. The drawing itself is not
        /// modified.
        /// </summary>
        public Bitmap GetSnapshot(ICollection<Ename> e, Size size, Ath_ViewType vType, System.Drawing.Color backgroundColor, bool keepTransaction = false)
        {
            Manager gManager = _MyDoc.GraphicsManager;
            Bitmap img = null;
            // Only a transaction started by this method is ended at the end, and only when
            // keepTransaction is false.
            bool startedTrans = _CurrentTransaction == null;
            using (Autodesk.AutoCAD.GraphicsSystem.View view = new Autodesk.AutoCAD.GraphicsSystem.View())
            {
                // The view starts from the active viewport's settings before the camera is
                // replaced below.
                short active_vport = (short)Application.GetSystemVariable("CVPORT");
                _MyDoc.GraphicsManager.SetViewFromViewport(view, active_vport);
                // The snapshot always uses the 2D wireframe visual style, whatever the viewport
                // shows.
                view.VisualStyle = new VisualStyle(Autodesk.AutoCAD.GraphicsInterface.VisualStyleType.Wireframe2D);

                // The graphics kernel is requested with the "3D Drawing" requirement and used for
                // both the device and the model.
                KernelDescriptor gd = new KernelDescriptor();
                gd.addRequirement(Autodesk.AutoCAD.UniqueString.Intern("3D Drawing"));
                GraphicsKernel acgsKernel = Manager.AcquireGraphicsKernel(gd);
                // An offscreen device is created from the kernel and disposed by the using block
                // below.
                Device device = gManager.CreateAutoCADOffScreenDevice(acgsKernel);
                using (device)
                {
                    // The device is sized to the target bitmap before the view is added, and its
                    // background is set to the requested color.
                    device.OnSize(size);
                    device.DeviceRenderType = Autodesk.AutoCAD.GraphicsSystem.RendererType.Default;
                    device.BackgroundColor = backgroundColor;
                    device.Add(view);
                    device.Update();

                    // Clones are tracked here so the finally block can dispose them whatever
                    // happens.
                    List<Autodesk.AutoCAD.DatabaseServices.Entity> clones = new List<Autodesk.AutoCAD.DatabaseServices.Entity>();
                    try
                    {
                        using (Autodesk.AutoCAD.GraphicsSystem.Model model = gManager.CreateAutoCADModel(acgsKernel))
                        {
                            // Default camera: on +Z looking at the origin with Y up, used for any
                            // vType other than TopView or FrontView.
                            Autodesk.AutoCAD.Geometry.Point3d camPos = new Autodesk.AutoCAD.Geometry.Point3d(0.0d, 0.0d, 1.0d);
                            Autodesk.AutoCAD.Geometry.Point3d target = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                            Autodesk.AutoCAD.Geometry.Vector3d camUpVector = Autodesk.AutoCAD.Geometry.Vector3d.YAxis;
                            // TopView places the camera at (1,-1,1). The up vector is the Z axis
                            // tilted 45 degrees about X and then turned 45 degrees about Z.
                            if (vType == Ath_ViewType.TopView)
                            {
                                camPos = new Autodesk.AutoCAD.Geometry.Point3d(1.0d, -1.0d, 1.0d);
                                camUpVector = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                                camUpVector = camUpVector.RotateBy(Math.PI * 0.25d, Autodesk.AutoCAD.Geometry.Vector3d.XAxis);
                                camUpVector = camUpVector.RotateBy(Math.PI * 0.25d, Autodesk.AutoCAD.Geometry.Vector3d.ZAxis);
                            }
                            else if (vType == Ath_ViewType.FrontView)
                            {
                                // FrontView looks from -X toward the origin with Z up.
                                camPos = new Autodesk.AutoCAD.Geometry.Point3d(-1.0d, 0.0d, 0.0d);
                                camUpVector = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
                            }

                            // The first entity opened sets one shared transform, and every clone
                            // gets the same one, so the clones keep their positions relative to
                            // each other.
                            bool bFirst = true;
                            // Starts as the identity until the first clone replaces it.
                            Autodesk.AutoCAD.Geometry.Matrix3d toOrigin = Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
                            Extents3d ext = new Extents3d();
                            bool bFirstExt = true;
                            // Entities that are null, erased, not entities or that throw are
                            // skipped silently. If none remain, the extents stay as constructed.
                            foreach (Ename ent in e)
                            {
                                try
                                {
                                    ObjectId oid = ToObjectId(ent);
                                    if (oid.IsNull || oid.IsErased)
                                        continue;
                                    // Starting the shared transaction without a lock when none is
                                    // open.
                                    Autodesk.AutoCAD.DatabaseServices.Entity acadEnt = CurrentTransaction().GetObject(oid, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                                    if (acadEnt != null)
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.Entity clone = acadEnt.Clone() as Autodesk.AutoCAD.DatabaseServices.Entity;
                                        clones.Add(clone);
                                        if (bFirst)
                                        {
                                            // The inverse of the first clone's ECS moves that
                                            // clone's own coordinate system onto the world origin
                                            // and axes, which the fixed camera positions above
                                            // look at.
                                            toOrigin = clone.Ecs.Inverse(); // put into 0/0/0
                                            bFirst = false;
                                        }
                                        // Only the clone is transformed; the database entity is
                                        // untouched.
                                        clone.TransformBy(toOrigin);

                                        // Extents are measured after the transform, so they are in
                                        // the same space the camera looks at.
                                        Extents3d en = clone.GeometricExtents;
                                        if (bFirstExt)
                                            ext = en;
                                        else
                                            ext.AddExtents(en);
                                        bFirstExt = false;

                                        // Each clone is drawn through the model created on the
                                        // kernel.
                                        view.Add(clone, model);
                                    }
                                }
                                catch
                                {
                                }
                            }
                            // A unit field is set first; ZoomExtents then fits the combined box,
                            // and the 0.9 zoom leaves a margin.
                            view.SetView(camPos, target, camUpVector, 1.0d, 1.0d);
                            view.ZoomExtents(ext.MinPoint, ext.MaxPoint);
                            view.Zoom(0.9);
                            // The capture rectangle runs from 0 to size minus 1 in each direction,
                            // matching the device size set earlier.
                            img = view.GetSnapshot(new Rectangle(0, 0, size.Width - 1, size.Height - 1));
                        }
                    }
                    finally
                    {
                        // Clones are removed from the view and the view from the device even if
                        // rendering throws, so the shared view is not left holding temporary
                        // geometry; the clones, which no database owns, are disposed.
                        view.EraseAll();
                        // The clones belong to no database, so they are disposed here after being
                        // removed from the view.
                        foreach (Autodesk.AutoCAD.DatabaseServices.Entity clone in clones)
                            clone.Dispose();
                        // The view is detached from the device before the device is disposed at
                        // the end of its using block.
                        device.Erase(view);
                    }
                }
            }
            // The non-short-circuit & still evaluates both booleans; the transaction is ended only
            // when it was started here and keepTransaction is false.
            if (!keepTransaction & startedTrans)
            {
                EndLastTransaction();
            }
            return img;
        }

        /// <summary>
        /// For each key that Main.dictDir lists under Path, looks up [Path, key] with Main.dictXRec
        /// and adds the ename on success. Res is filled in place and also returned.
        /// </summary>
        public ICollection<Ename> ReadDictList(string Path, ICollection<Ename> Res)
        {
            // A null collection returns null without any lookup.
            if (Res == null)
                return null;
            // tab holds the two-part lookup path: Path stays fixed in slot 0 and each listed key
            // goes into slot 1.
            string[] tab = new string[2];
            tab[0] = Path;
            tab[1] = "";
            Ename en = new Ename();
            // An empty listing leaves Res unchanged.
            foreach (string d in Main.dictDir(Path))
            {
                tab[1] = d;
                // dictXRec writes its result into en by ref, and en is added only when the call
                // reports success.
                if (Main.dictXRec(ref en, tab, false))
                    Res.Add(en);
            }
            return Res;
        }


        /// <summary>
        /// Turns the modified-pieces config table into a map from ename to change type. The table's
        /// keys are hexadecimal handle strings and its values are integer change codes.
        /// </summary>
        public IDictionary<Ename, DWGItemChangeType> GetSynchronizationData()
        {
            // Filled by getKeyList below with the table's keys.
            var indexes = new object[] { };
            // A missing table returns null, whereas a table with no usable entries gives an empty
            // dictionary.
            DataItem di = Cpl_Net.Main.cfgGet(_KeyPiecesModified);
            if (di == null)
                return null;
            // Each key is read as a string of hexadecimal digits.
            di.getKeyList(ref indexes);
            var retList = new Dictionary<Ename, DWGItemChangeType>();
            foreach (var index in indexes)
            {
                // Base 16 parsing: the key "1A3" gives handle 419.
                long handle = Convert.ToInt64(((string)index), 16);
                Handle mHandle = new Handle(handle);
                // The handle is looked up without creating a new id. A null result from ToEname
                // means no object, and the entry is skipped.
                Ename mEname = ToEname(_MyDoc.Database.GetObjectId(false, mHandle, 0));
                if (mEname != null)
                {
                    int iMod = -1;
                    di.get(index, ref iMod);
                    // Entries whose value is missing, whose value is left at the -1 starting
                    // value, or whose value is not a defined DWGItemChangeType are skipped.
                    if (iMod != -1)
                    {
                        // Only integers that name a DWGItemChangeType member become entries.
                        if (Enum.IsDefined(typeof(DWGItemChangeType), iMod))
                        {
                            var dwgChange = (DWGItemChangeType)iMod;
                            retList.Add(mEname, dwgChange);
                        }
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// Removes the modified-pieces table by setting its config key to null.
        /// GetSynchronizationData then returns null until the table is written again.
        /// </summary>
        public void ClearSynchronizationData()
        {
            Cpl_Net.Main.cfgSet(_KeyPiecesModified, null);
        }

        /// <summary>
        /// Moves keyboard focus to the drawing window.
        /// </summary>
        public void Focus()
        {
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        }

        /// <summary>
        /// Sends "&lt;application id&gt;_&lt;command&gt;" to the active document through COM, with
        /// parms after a space when given and a trailing newline to run it. The command "OPEN" with
        /// parms "A" becomes "&lt;id&gt;_OPEN A\n".
        /// </summary>
        public static void ExecuteCommandStatic(string command, string parms = null)
        {
            //https://adndevblog.typepad.com/autocad/2013/05/c-how-to-send-command-without-always-showing-command-window-to-end-users.html
            //http://docs.autodesk.com/ACAD/2016/ENU/AutoCAD-Core/files/GUID-1EE3A3DE-49F5-4EC5-AEF9-B8BDE0899A7F.htm
            AcadApplication acadAp = Application.AcadApplication as AcadApplication;
            // Nothing is sent when the COM application object is unavailable.
            if (acadAp != null)
            {
                // The application id from ApplicationSettingsVM is used as the command prefix.
                var appId = NetBase.VMs.ApplicationSettingsVM.Application;
                // The trailing newline submits the command.
                var commandString = String.Format("{0}_{1}{2}\n", appId, command, (parms != null ? " " + parms : string.Empty));
                // Goes to whatever document is active, not necessarily the one this scene wraps.
                acadAp.ActiveDocument.SendCommand(commandString);
            }
        }

        /// <summary>
        /// Queues the string on this scene's own document with a newline appended. The flags ask
        /// AutoCAD to activate the document, not to wrap up an inactive document, and not to echo
        /// the command.
        /// </summary>
        public void SendStringToExecute(string command)
        {
            // The appended newline submits the queued text.
            _MyDoc.SendStringToExecute(command + "\n", true, false, false);
        }

        /// <summary>
        /// Delegates to the static version, so the command goes to the active document rather than
        /// to the one this scene wraps.
        /// </summary>
        public void ExecuteCommand(string command, string parms = null)
        {
            // Uses the active document, as ExecuteCommandStatic does.
            ExecuteCommandStatic(command, parms);
        }

        /// <summary>
        /// Runs the action in AutoCAD's command context while holding this scene's document lock.
        /// </summary>
        public async Task ExecuteAsync(System.Action action)
        {
            // The handler runs once inside the command context set up by
            // ExecuteInCommandContextAsync.
            Func<object, Task> handler = async (o) =>
            {
                // If this scene already holds a lock, LockDocument returns false and the action is
                // skipped without any error.
                if (LockDocument())
                {

                    // The lock is released even when the action throws.
                    try
                    {
                        action();
                    }
                    finally
                    {
                        UnlockDocument();
                    }
                }
            };
            // Exceptions from the command context, including those thrown by the action, propagate
            // to the awaiting caller.
            try
            {
                // The null passed as data reaches the handler as its unused parameter.
                await Application.DocumentManager.ExecuteInCommandContextAsync(handler, null);
            }
            catch
            {
                throw;
            }
        }

    }
}
