/*
 * Builds preview display lists (Gdx) for library object definitions and tells callers which view
 * directions and view modes each library object type offers. The public entry points get a
 * definition's data (from a library, from a default object read through a file pointer, or by
 * writing a DefinitionObject). They then hand it to a private CreatePreview that switches on the
 * data's TYPE string and calls a type-specific image routine in Main or in a dialog class. Each
 * library type expects its view as an integer code, a string code or nothing, and GetViewParm
 * picks among these. GetDefaultParameters builds the parameter item each renderer reads. Most
 * results from Main are wrapped by ConvertToGdx, which copies the display list and its two view
 * matrices into a new Gdx.
 */
using System;
using System.Collections.Generic;

using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.GdxFolder;

using Ath_CSharp.Data;
using Ath_CSharp.Dialoge;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;

using Cpl_Net;

using Atc = Ath_CSharp;
using PL = PLATIUM.ViewModels.GdxFolder;
using P3d = Cpl_Net.Point3d;

namespace RalvoNor.Model.Libs
{
	internal class LibObjectPreviewFactory : ILibObjectPreviewFactory, IObjectPreviewFactory
	{
		#region Static fields

		/// <summary>
		/// Shared list instances handed out by GetViewDirections, so every caller gets the same
		/// object; this one holds the six orthogonal views plus the south-east perspective.
		/// </summary>
		private static readonly List<ViewDirection> _OrthoAndSE = new List<ViewDirection>()
		{
			ViewDirection.SimpleTop,
			ViewDirection.SimpleBottom,
			ViewDirection.SimpleFront,
			ViewDirection.SimpleBack,
			ViewDirection.SimpleLeft,
			ViewDirection.SimpleRight,
			ViewDirection.PerspectiveSE
		};

		/// <summary>
		/// The six orthogonal views plus all four perspective corners.
		/// </summary>
		private static readonly List<ViewDirection> _OrthoAndPerspective = new List<ViewDirection>()
		{
			ViewDirection.SimpleTop,
			ViewDirection.SimpleBottom,
			ViewDirection.SimpleFront,
			ViewDirection.SimpleBack,
			ViewDirection.SimpleLeft,
			ViewDirection.SimpleRight,
			ViewDirection.PerspectiveSW,
			ViewDirection.PerspectiveSE,
			ViewDirection.PerspectiveNW,
			ViewDirection.PerspectiveNE
		};

		private static readonly List<ViewDirection> _TopAndBottom = new List<ViewDirection>()
		{
			ViewDirection.SimpleTop,
			ViewDirection.SimpleBottom
		};

		/// <summary>
		/// Returned for types that offer no choice of view direction.
		/// </summary>
		private static readonly List<ViewDirection> _Empty = new List<ViewDirection>();
		#endregion  // Static fields

		#region Ctors
		internal LibObjectPreviewFactory()
		{
		}

		/// <summary>
		/// The default object is only used by CreateDefaultPreview; with the parameterless
		/// constructor it stays null and that method returns null.
		/// </summary>
		internal LibObjectPreviewFactory(Ename defaultObject)
		{
			DefaultObject = defaultObject;
		}
		#endregion  // Ctors

		
		#region ILibObjectPreviewFactory Members

		private Ename DefaultObject { get; }

		/// <summary>
		/// Reads the default object's data through a read-only pointer, then renders it with the
		/// Ename itself as object key, so an ESHEET default takes the Ename overload of
		/// gdx_image_esheet.
		/// </summary>
		public Gdx CreateDefaultPreview(ViewDirection viewDir, PL.ViewType viewMode)
		{
			if (Ename.isNullOrEmpty(DefaultObject))
				return null;

			DataItem dat;
			// The pointer is disposed before rendering; only the DataItem it returned is used
			// afterwards.
			using (var dtPtr = DtaFilePointer.open(DtaType.ACAD_OBJECT, DtaFilePointer.kRead, DefaultObject))
			{
				dat = dtPtr.get(null);
			}

			return CreatePreview(dat, DefaultObject, viewDir, viewMode);
		}

		/// <summary>
		/// Returns null when the library has no data for the definition. The object key depends on
		/// the concrete reader type, and GetObjectKey throws NotImplementedException for any other
		/// reader.
		/// </summary>
		public Gdx CreatePreview(Atc.Models.Libs.Library lib, LibObjectDefinition definition, ViewDirection viewDir, PL.ViewType viewMode)
		{
			var definitionData = lib.GetDefinitionData(definition);
			if (definitionData == null)
				return null;

			object objKey = GetObjectKey(lib.Reader, definition);

			return CreatePreview(definitionData, objKey, viewDir, viewMode);
		}

		/// <summary>
		/// Dispatches on the TYPE value stored under the "" child of the definition. Returns null
		/// for missing data, for BGR_CODE, and where a needed GEN item is absent. Types not listed
		/// fall through to the generic gdx_image_by_type call at the end.
		/// </summary>
		private Gdx CreatePreview(DataItem definitionData, object objKey, ViewDirection viewDir, PL.ViewType viewMode)
		{
			if (definitionData == null)
				return null;

			string objectType = null;
			// If TYPE is absent, objectType stays null, no branch matches and the generic renderer
			// is called with a null type name.
			definitionData.get(new string[] { "", "TYPE" }, ref objectType);

			if (objectType == "BGR_CODE")
				return null;

			// HALF previews render the GEN sub-item; passing null parameters makes
			// CreateHalfTypePreview use an empty item.
			if (objectType == "HALF")
			{
				var gen = definitionData.get("GEN");
				if (gen == null)
					return null;

				return ConvertToGdx(CreateHalfTypePreview(gen, viewDir, parameters: null));
			}

			// Edge geometry is computed from the whole definition and rendered with empty
			// parameters, so viewDir and viewMode have no effect here.
			if (objectType == "EDGE")
				return ConvertToGdx(Main.gdx_image_obj(Main.edgeCalc(definitionData), new DataItem()));

			if (objectType == "REGION")
			{
				// For REGION the view is an integer code, e.g. SimpleRight gives 32.
				var parameters = GetDefaultParameters("REGION", objectType, definitionData, viewDir);
				// The geometry item is the "" child (or a fresh item when absent), with the REG
				// data attached to it.
				DataItem dtaGeom = definitionData.get("") ?? new DataItem();
				dtaGeom.set("REG", definitionData.get("REG"));

				// The geometry gets the same VIEW value as the parameters.
				dtaGeom.set("VIEW", parameters.get("VIEW"));

				return ConvertToGdx(Main.gdx_image_obj(dtaGeom, parameters));
			}

			// Stair dialogs take the view as a letter code, e.g. SimpleBack gives "N", and draw
			// straight into the new Gdx, so no ConvertToGdx is needed.
			if (objectType == "STAIR")
			{
				var gdx = new Gdx();
				string viewDirStr = GetViewParmString(viewDir);

				using (var dtPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
				{
					StairDlg.image(gdx, dtPtr, viewDirStr);

					return gdx;
				}
			}

			// SURFACE and FRONT previews ignore viewDir and viewMode and draw with empty
			// parameters.
			if (objectType == "SURFACE")
			{
				var gdx = new Gdx();
				using (var dtPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
				{
					SurfaceEditDlg.image(gdx, dtPtr, new DataItem());

					return gdx;
				}
			}

			if (objectType == "FRONT")
			{
				var gdx = new Gdx();
				using (var dtPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
				{
					FrontDlg.cpl_dcl_image_front(gdx, dtPtr, new DataItem(), null);

					return gdx;
				}
			}

			// Elevation preview: the GEN item is flagged IS_ELEV and given the VL, FIELD, TREE and
			// PROFILE entries of the definition before drawing; viewDir is not used.
			if (objectType == "ELEM")
			{
				var gdx = new Gdx();

				var gen = definitionData.get("GEN");
				if (gen == null)
					return null;

				gen.set("IS_ELEV", true);
				gen.set("VL", definitionData.get("VL"));
				gen.set("FIELD", definitionData.get("FIELD"));
				gen.set("TREE", definitionData.get("TREE"));
				gen.set("PROFILE", definitionData.get("PROFILE"));

				ElemDlg_Elevation.cpl_dcl_image_elem(gdx, gen, new DataItem());   // generates CPL-GDX-Display-List for the elev-preview

				return gdx;
			}

			if (objectType == "BANISTER")
			{
				var gdx = new Gdx();

				// BANISTER parameters carry MODE "ADMIN" and the fixed VIEW 0.
				var parameters = GetDefaultParameters("BANISTER", objectType, definitionData, viewDir);
				using (var dtPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
					BanisterDlg.image(gdx, dtPtr, parameters);

				return gdx;
			}

			// The Unwind mode replaces the direction-based VIEW string with "UNWIND".
			if (objectType == "ESHEET")
			{
				DataItem parameters = GetDefaultParameters("ESHEET", objectType, definitionData, viewDir);
				if (viewMode == PL.ViewType.Unwind)
					parameters.set("VIEW", "UNWIND");

				// The key type picks the renderer overload: an Ename from the default object or
				// reader, or a string name; any other key throws.
				switch (objKey)
				{
					case Ename ename:
						return ConvertToGdx(Main.gdx_image_esheet(ename, parameters));
					case string name:
						return ConvertToGdx(Main.gdx_image_esheet(name, parameters));
					default:
						throw new NotImplementedException("unknown library key");
				}
			}

			// The definition holds two referenced assemblies; JoinDefinition0 shows the one under
			// "1/BGR", every other mode the one under "2/BGR". Rendering then always runs in
			// Generic mode, so FullModel has no effect here.
			if (objectType == "JOIN")
			{
				DataKey pathToObjId;
				switch (viewMode)
				{
					case PL.ViewType.JoinDefinition0:
						pathToObjId = new DataKey(new string[] { "1", "BGR" });
						break;
					default:
						pathToObjId = new DataKey(new string[] { "2", "BGR" });
						break;
				}

				return GenerateAssemblyPreview(objectType, definitionData, viewDir, pathToObjId);
			}

			if (objectType == "RASTER")
			{
				// The raster renderer takes its input from global configuration, so the definition
				// is put there for the call and the previous OBJ and PARM values are read first.
				if (viewMode == PL.ViewType.Raster)
				{
					var objPath = new string[] { "*RASTER_PARM*", "OBJ" };
					var parmPath = new string[] { "*RASTER_PARM*", "PARM" };
					DataItem objVal = Main.cfgGet(objPath);
					DataItem parVal = Main.cfgGet(parmPath);

					try
					{
						Main.cfgSet(objPath, definitionData);
						Main.cfgSet(parmPath, null);

						return ConvertToGdx(Main.gdx_image_raster());
					}
					finally
					{
						Main.cfgSet(objPath, objVal);
						Main.cfgSet(parmPath, parVal);
					}
				}
				else
				{
					// Outside Raster mode the raster is shown as the assembly referenced under the
					// top-level "BGR" key.
					var gPath = new DataKey("BGR");
					return GenerateAssemblyPreview(objectType, definitionData, viewDir, gPath);
				}
			}

			// LEADER sub-types are told apart by GEN.TYPE; CSSYM symbols are drawn by their
			// dialog, the rest through gdx_image_obj.
			if (objectType == "LEADER")
			{
				DataItem gen = definitionData.get("GEN");
				if (gen == null)
					return null;

				string type = null;
				gen.get("TYPE", ref type);

				// For LEADER, GetDefaultParameters builds on the definition's PARM item plus style
				// entries rather than on a fresh item.
				DataItem parameters = GetDefaultParameters("LEADER", type, definitionData, viewDir);

				if (type == "CSSYM")
				{
					var gdx = new Gdx();
					DimCssymDlg.image(gdx, gen, new DataItem());
					return gdx;
				}

				string linePos = null;
				gen.get("DIR", ref linePos);

				// A one-vertex VL replaces any VL in GEN: (-5,-5,0) when DIR is "H", otherwise
				// (0,-5,0).
				var vl = new VertexArray();
				if (linePos == "H")
				{
					vl.append(new Vertex(new P3d(-5, -5, 0), P3d.kOrigin));
				}
				else
				{
					vl.append(new Vertex(new P3d(0, -5, 0), P3d.kOrigin));
				}

				gen.set("VL", vl);

				return ConvertToGdx(Main.gdx_image_obj(gen, parameters));
			}

			// WORK parameters are derived from GEN, not from the whole definition. Only EXTR and
			// DRILL are handled; any other GEN.TYPE throws.
			if (objectType == "WORK")
			{
				DataItem gen = definitionData.get("GEN");
				if (gen == null)
					return null;

				string typeNam = null;
				gen.get("TYPE", ref typeNam);

				DataItem parameters = GetDefaultParameters("WORK", typeNam, gen, viewDir);

				switch (typeNam)
				{
					case "EXTR":
						{
							var gdx = new Gdx();
							ExtrDlg.cpl_gdx_image_extr(gdx, gen, parameters);
							return gdx;
						}

					case "DRILL":
						// DRILL gets an integer view code on GEN as well as in the parameters.
						gen.set("VIEW", parameters.get("VIEW"));
						return ConvertToGdx(Main.gdx_image_obj(gen, parameters));

					default:
						throw new NotImplementedException("unknown object type");
				}
			}
			// For BGR the definition is itself the assembly data; the view mode is passed on, so
			// FullModel sets the FULL flag.
			if (objectType == "BGR")
			{
				return GenerateAssemblyPreview(definitionData, viewDir, viewMode);
			}

			// Generic path: the renderer is chosen by type name and reads both the definition and
			// parameters built with objectType as library type.
			var defaultParameters = GetDefaultParameters(libType: objectType, objectType, definitionData, viewDir);

			using (var srcDta = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
			using (var prmDta = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, defaultParameters))
			{
				GdxInterface gdx = Main.gdx_image_by_type(objectType, srcDta, prmDta);
				return ConvertToGdx(gdx);
			}
		}

		/// <summary>
		/// Writes the object to a DataItem and always renders it as a HALF-type object, returning
		/// the raw display list. parm is passed as given and may be null.
		/// </summary>
		public GdxInterface CreatePreview(DefinitionObject obj, ViewDirection viewDirection, DataItem parm)
		{
			DataItem dat = Atc.Data.Factory.WriteDefinition(obj);
			// Each of the ten known directions maps to itself; any other value throws.
			ViewDirection viewDir = Convert(viewDirection);

			return CreateHalfTypePreview(dat, viewDir, parm);
		}
		#endregion  // ILibObjectPreviewFactory Members


		#region Private methods

		/// <summary>
		/// Puts VIEW into gen (null for BLECH, otherwise an integer code), fills in default
		/// geometry for a few types, then renders. gen is changed in place.
		/// </summary>
		private GdxInterface CreateHalfTypePreview(DataItem gen, ViewDirection viewDir, DataItem parameters)
		{
			string objType = null;
			gen.get("TYPE", ref objType);

			object view = GetViewParm(viewDir, "HALF", objType);
			gen.set("VIEW", view);

			// requires gen.TYPE and optionally other parameters depending on TYPE
			CreateDefaultGeometry(objType, gen);

			DataItem parm = parameters ?? new DataItem();

			return Main.gdx_image_obj(gen, parm);
		}


		/// <summary>
		/// Maps each of the ten known directions to itself and throws on any other value.
		/// </summary>
		private static ViewDirection Convert(ViewDirection viewDirection)
		{
			switch (viewDirection)
			{
				case ViewDirection.PerspectiveNE:
					return ViewDirection.PerspectiveNE;
				case ViewDirection.PerspectiveNW:
					return ViewDirection.PerspectiveNW;
				case ViewDirection.SimpleBack:
					return ViewDirection.SimpleBack;
				case ViewDirection.SimpleBottom:
					return ViewDirection.SimpleBottom;
				case ViewDirection.SimpleFront:
					return ViewDirection.SimpleFront;
				case ViewDirection.SimpleLeft:
					return ViewDirection.SimpleLeft;
				case ViewDirection.SimpleRight:
					return ViewDirection.SimpleRight;
				case ViewDirection.SimpleTop:
					return ViewDirection.SimpleTop;
				case ViewDirection.PerspectiveSE:
					return ViewDirection.PerspectiveSE;
				case ViewDirection.PerspectiveSW:
					return ViewDirection.PerspectiveSW;

				default:
					throw new NotImplementedException("unknown view direction");
			}
		}

		/// <summary>
		/// All four perspective corners collapse to Perspective, so a round trip through
		/// ToViewDirection turns e.g. PerspectiveNE into PerspectiveSW.
		/// </summary>
		internal static GeometryView ToGeometryView(ViewDirection viewDirection)
		{
			switch (viewDirection)
			{
				case ViewDirection.SimpleBack:
					return GeometryView.Back;
				case ViewDirection.SimpleBottom:
					return GeometryView.Bottom;
				case ViewDirection.SimpleFront:
					return GeometryView.Front;
				case ViewDirection.SimpleLeft:
					return GeometryView.Left;
				case ViewDirection.SimpleRight:
					return GeometryView.Right;
				case ViewDirection.SimpleTop:
					return GeometryView.Top;
				case ViewDirection.PerspectiveNE:
				case ViewDirection.PerspectiveNW:
				case ViewDirection.PerspectiveSE:
				case ViewDirection.PerspectiveSW:
					return GeometryView.Perspective;

				default:
					throw new NotImplementedException("unknown view direction");
			}
		}

		internal static ViewDirection ToViewDirection(GeometryView geometryView)
		{
			switch (geometryView)
			{
				case GeometryView.Back:
					return ViewDirection.SimpleBack;
				case GeometryView.Bottom:
					return ViewDirection.SimpleBottom;
				case GeometryView.Front:
					return ViewDirection.SimpleFront;
				case GeometryView.Left:
					return ViewDirection.SimpleLeft;
				case GeometryView.Right:
					return ViewDirection.SimpleRight;
				case GeometryView.Top:
					return ViewDirection.SimpleTop;
				case GeometryView.Perspective:
					return ViewDirection.PerspectiveSW;

				default:
					throw new NotImplementedException("unknown view direction");
			}
		}

		/// <summary>
		/// Asks the concrete reader for the definition's source id, which ESHEET previews use as
		/// Ename or string; unknown readers throw.
		/// </summary>
		private object GetObjectKey(ILibraryReader reader, LibObjectDefinition definition)
		{
			switch (reader)
			{
				case LibraryReader lr:
					return lr.GetSourceId(definition);

				case CatalogueReader cr:
					return cr.GetSourceId(definition);

				case CurrentDwgLibReader cdr:
					return cdr.GetSourceId(definition);
			}

			throw new NotImplementedException("unknown reader type");
		}

		/// <summary>
		/// Only the view matrix and view-direction matrix are copied into the new Gdx, alongside
		/// the display list.
		/// </summary>
		private static Gdx ConvertToGdx(GdxInterface gdxInterface)
		{
			var gdx = new Gdx();
			gdx.AddDisplayList(gdxInterface, true);

			P3d minPt = null, maxPt = null, viewDir = null, targetPt = null;
			Matrix3d mtxView = null, mtxViewDir = null;
			gdxInterface.getData(ref minPt, ref maxPt, ref viewDir, ref targetPt, ref mtxView, ref mtxViewDir);
			gdx.viewMtxSet(mtxView);
			gdx.viewDirectionMtxSet(mtxViewDir);

			return gdx;
		}

		/// <summary>
		/// Looks up the referenced assembly id at pathToObjId and returns null when it is missing
		/// or neither an Ename nor a string. Mode is always Generic.
		/// </summary>
		private static Gdx GenerateAssemblyPreview(string libType, DataItem definitionData, ViewDirection viewDir, DataKey pathToObjId)
		{
			DataItem libObjId = definitionData.get(pathToObjId);

			if (libObjId == null)
				return null;

			var tpl = DetermineDtaType(libObjId);
			if (tpl == null)
				return null;

			return GenerateAssemblyPreview(tpl.Item1, tpl.Item2, definitionData, libType, viewDir, PL.ViewType.Generic);
		}

		/// <summary>
		/// The definition serves as both the assembly data (opened as CSM_STAIR) and the parameter
		/// source, with "BGR" as library type.
		/// </summary>
		private static Gdx GenerateAssemblyPreview(DataItem definitionData, ViewDirection viewDir, PL.ViewType viewMode)
		{
			return GenerateAssemblyPreview(definitionData, DtaType.CSM_STAIR, definitionData, "BGR", viewDir, viewMode);
		}

		/// <summary>
		/// libType only affects the parameters (stat values and VIEW string); the renderer is
		/// always the "BGR" one. FullModel adds FULL=true.
		/// </summary>
		private static Gdx GenerateAssemblyPreview(object bgrData, DtaType dataType, DataItem definitionData, string libType, ViewDirection viewDir, PL.ViewType viewMode)
		{
			DataItem parameters = GetDefaultParameters(libType, libType, definitionData, viewDir);
			if (viewMode == PL.ViewType.FullModel)
				parameters.set("FULL", true);

			using (var bgrPtr = DtaFilePointer.open(dataType, DtaFilePointer.kReadWrite, bgrData))
			using (var prmPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, parameters))
			{
				GdxInterface gdx = Main.gdx_image_by_type("BGR", bgrPtr, prmPtr);
				return ConvertToGdx(gdx);
			}
		}

		/// <summary>
		/// An Ename id means a drawing object (ACAD_OBJECT). A string name is checked with libRefp
		/// first, then ateRefp, and throws if neither accepts it. Any other id gives null.
		/// </summary>
		private static Tuple<object, DtaType> DetermineDtaType(DataItem libObjId)
		{
			Ename key = null;
			string name = null;

			if (libObjId.get(null, ref key))
				return Tuple.Create<object, DtaType>(key, DtaType.ACAD_OBJECT);

			if (libObjId.get(null, ref name))
			{
				DtaType dtType = Main.libRefp(name)
					? DtaType.CSM_BGRDB
					: Main.ateRefp(name)
						? DtaType.ATE_BGRDB
						: throw new Exception("unknown reference");

				return Tuple.Create<object, DtaType>(name, dtType);
			}

			return null;
		}

		/// <summary>
		/// Starts from an empty item and adds entries by objectType. A LEADER libType then replaces
		/// the whole item, dropping anything the switch added. VIEW and an identity MTX are always
		/// set last.
		/// </summary>
		private static DataItem GetDefaultParameters(string libType, string objectType, DataItem definitionData, ViewDirection viewDir)
		{
			DataItem parameters = new DataItem();

			switch (objectType)
			{
				case "BAR":
					using (var dtPtr = DtaFilePointer.open(DtaType.CSM_STAIR, DtaFilePointer.kReadWrite, definitionData))
					{
						// barParm0 may yield null; an empty item is used instead.
						parameters = Main.barParm0(dtPtr) ?? new DataItem();
					}

					parameters.set("COORD", true);
					break;

				case "BGR":
				case "RASTER":
				case "JOIN":
					// The three status values are read from the "" child of the definition.
					parameters.set("GEN_STAT", definitionData.get(new string[] { "", "GEN_STAT" }));
					parameters.set("BGR_STAT", definitionData.get(new string[] { "", "BGR_STAT" }));
					parameters.set("BGR_STAT2", definitionData.get(new string[] { "", "BGR_STAT2" }));
					break;

				case "BANISTER":
					parameters.set("MODE", "ADMIN");
					break;

				case "EXTR":
					// EXTR always gets the south-east code "SE", whatever viewDir is.
					parameters.set("VDIR", GetViewParmString(ViewDirection.PerspectiveSE));
					break;
			}

			if (libType == "LEADER")
			{
				parameters = definitionData.get("PARM") ?? new DataItem();
				parameters.set(new string[] { "STYLE", "LAYER" }, definitionData.get("LAYER"));
				parameters.set(new string[] { "STYLE", "TYTSTYLE" }, definitionData.get("TYTSTYLE"));
				parameters.set(new string[] { "STYLE", "DIMSTYLE" }, definitionData.get("DIMSTYLE"));
			}

			// The VIEW form depends on libType: e.g. BGR with SimpleRight gives "E", REGION gives
			// 32, LEADER gives null.
			object viewParm = GetViewParm(viewDir, libType, objectType);
			parameters.set("VIEW", viewParm);

			parameters.set("MTX", Matrix3d.kIdentity);

			return parameters;
		}

		/// <summary>
		/// Fills in a VL only when the item has none: SILIKON through sealVl, FOLIE, BLECH and DM
		/// through objVlCompl, which is given the item itself. Other types are left as they are.
		/// </summary>
		private static void CreateDefaultGeometry(string objectType, DataItem definitionData)
		{
			switch (objectType)
			{
				case "SILIKON":
					if (definitionData.get("VL") == null)
					{
						var vlSeal = Main.sealVl(definitionData);
						definitionData.set("VL", vlSeal);
					}

					break;

				case "FOLIE":
				case "BLECH":
				case "DM":
					if (definitionData.get("VL") == null)
						Main.objVlCompl(definitionData);

					break;

				default:
					break;
			}
		}

		/// <summary>
		/// HALF (except BLECH), REGION, PIPE, SCORD and WORK/DRILL use integer codes. RASTER, JOIN,
		/// BGR and ESHEET use letter codes. BAR is fixed at 3, BANISTER and CSHEET at 0, and every
		/// other type gets null.
		/// </summary>
		private static object GetViewParm(ViewDirection viewDir, string libType, string objectType)
		{
			switch (libType)
			{
				case "HALF":
					if (objectType == "BLECH")
						return null;

					return GetViewParmInt(viewDir);

				case "REGION":
					return GetViewParmInt(viewDir);

				case "PIPE":
					return GetViewParmInt(viewDir);

				case "SCORD":
					return GetViewParmInt(viewDir);

				case "RASTER":
					return GetViewParmString(viewDir);

				case "JOIN":
					return GetViewParmString(viewDir);

				case "BGR":
					return GetViewParmString(viewDir);

				case "ESHEET":
					return GetViewParmString(viewDir);

				case "BAR":
					return 3;

				case "BANISTER":
					return 0;   // -> integer -> left

				case "CSHEET":
					return 0;   // "0"

				case "WORK":
					switch (objectType)
					{
						case "DRILL":
							return GetViewParmInt(viewDir);

						case "EXTR":
						default:
							return null;
					}

				case "ELEM":
				case "GRID":
				case "PANEL":
				case "WALL":
				case "HOLE":
				case "LEADER":
				default:
					return null;
			}
		}

		/// <summary>
		/// Unlisted values fall back to "SE".
		/// </summary>
		internal static string GetViewParmString(ViewDirection viewDir)
		{
			switch (viewDir)
			{
				case ViewDirection.SimpleTop:     // 0
					return "0";

				case ViewDirection.SimpleBack:    // N
					return "N";

				case ViewDirection.SimpleRight:   // E
					return "E";

				case ViewDirection.SimpleFront:   // S
					return "S";

				case ViewDirection.SimpleLeft:    // W
					return "W";

				case ViewDirection.PerspectiveSE:  // SE
					return "SE";

				case ViewDirection.PerspectiveSW: // SW
					return "SW";

				case ViewDirection.PerspectiveNE: // NE
					return "NE";

				case ViewDirection.PerspectiveNW: // NW
					return "NW";

				case ViewDirection.SimpleBottom:  // U
					return "U";

				default:
					return "SE";
			}
		}

		/// <summary>
		/// All perspectives share 3. An unlisted value gives 0, the same as SimpleLeft.
		/// </summary>
		internal static int GetViewParmInt(ViewDirection viewDir)
		{
			switch (viewDir)
			{
				case ViewDirection.SimpleLeft:
					return 0;

				case ViewDirection.SimpleTop:
					return 1;

				case ViewDirection.SimpleFront:
					return 2;

				case ViewDirection.SimpleRight:
					return 32;

				case ViewDirection.SimpleBottom:
					return 33;

				case ViewDirection.SimpleBack:
					return 34;

				case ViewDirection.PerspectiveNW:
				case ViewDirection.PerspectiveNE:
				case ViewDirection.PerspectiveSW:
				case ViewDirection.PerspectiveSE:
					return 3;

				default:
					return 0;
			}
		}

		/// <summary>
		/// An empty list means the type offers no direction choice. HALF and APPENDIX are resolved
		/// per object type and can throw ArgumentException; library types not listed give the empty
		/// list.
		/// </summary>
		public IReadOnlyList<ViewDirection> GetViewDirections(Atc.Models.Libs.LibraryObjectType objType)
		{
			if (objType == Atc.Models.Libs.LibraryObjectType.Unknown)
				return _Empty;

			switch (Atc.Models.Libs.LibraryHelper.ToLibraryType(objType))
			{
				case LibraryType.ESHEET:
					return _Empty;

				case LibraryType.BAR:
					return _Empty;

				case LibraryType.DRILL:
					return _OrthoAndPerspective;

				case LibraryType.BANISTER:
					return _Empty;

				case LibraryType.PIPE:
					return _Empty;

				case LibraryType.OBSTACLE:
					return _Empty;

				case LibraryType.CSHEET:
					return _Empty;

				case LibraryType.WORK:
					return _OrthoAndPerspective;

				case LibraryType.HOLE:
					return _Empty;

				case LibraryType.ELEM:
					return _Empty;

				case LibraryType.HALF:
					return GetHalfTypeViewDirections(objType);

				case LibraryType.GRID:
					return _Empty;

				case LibraryType.REGION:
					return _OrthoAndPerspective;

				case LibraryType.BGR_OBJECT:
					return _Empty;

				case LibraryType.JOIN:
					return _Empty;

				case LibraryType.STAIR:
					return _TopAndBottom;

				case LibraryType.LEADER:
					return _Empty;

				case LibraryType.FLOOR:
					return _OrthoAndSE;

				case LibraryType.RASTER:
					return _OrthoAndSE;

				case LibraryType.SCORD:
					return _OrthoAndPerspective;

				case LibraryType.JOIN_TYPE:
					return _Empty;

				case LibraryType.PANEL:
					return _Empty;

				case LibraryType.SURFACE:
					return _Empty;

				case LibraryType.APPENDIX:
					return GetWorkTypeViewDirections(objType);

				case LibraryType.WALL:
					return _Empty;
			}

			return _Empty;
		}

		/// <summary>
		/// Used for APPENDIX objects; only ExtSheet and Organizer are accepted.
		/// </summary>
		private static IReadOnlyList<ViewDirection> GetWorkTypeViewDirections(Atc.Models.Libs.LibraryObjectType objType)
		{
			switch (objType)
			{
				case Atc.Models.Libs.LibraryObjectType.ExtSheet:
					return _OrthoAndPerspective;
				case Atc.Models.Libs.LibraryObjectType.Organizer:
					return _OrthoAndSE;

				default:
					throw new ArgumentException("unknown WORK type");
			}
		}

		/// <summary>
		/// Only Chamfer, Rabbet, Mill and Taskband offer directions; unlisted HALF types throw.
		/// </summary>
		private static IReadOnlyList<ViewDirection> GetHalfTypeViewDirections(Atc.Models.Libs.LibraryObjectType objType)
		{
			switch (objType)
			{
				case Atc.Models.Libs.LibraryObjectType.SurBlech:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.Strip:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.Profile:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.Chamfer:
					return _OrthoAndSE;

				case Atc.Models.Libs.LibraryObjectType.Rabbet:
					return _OrthoAndSE;

				case Atc.Models.Libs.LibraryObjectType.Mill:
					return _OrthoAndSE;

				case Atc.Models.Libs.LibraryObjectType.Tenon:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.Taskband:
					return _OrthoAndSE;

				case Atc.Models.Libs.LibraryObjectType.Joint3D:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.DM:
					return _Empty;

				case Atc.Models.Libs.LibraryObjectType.VCut:
					return _Empty;

				default:
					throw new ArgumentException("unknown HALF type");
			}
		}

		/// <summary>
		/// Types not listed default to SimpleTop, the same as Organizer, CSheet and Stair.
		/// </summary>
		public ViewDirection GetDefaultViewDirection(Atc.Models.Libs.LibraryObjectType objType)
		{
			switch (objType)
			{
				case Atc.Models.Libs.LibraryObjectType.ESheet:
				case Atc.Models.Libs.LibraryObjectType.Bar:
				case Atc.Models.Libs.LibraryObjectType.ExtSheet:
				case Atc.Models.Libs.LibraryObjectType.Join:
				case Atc.Models.Libs.LibraryObjectType.Raster:
					return ViewDirection.PerspectiveSE;

				case Atc.Models.Libs.LibraryObjectType.Organizer:
				case Atc.Models.Libs.LibraryObjectType.CSheet:
				case Atc.Models.Libs.LibraryObjectType.Stair:
					return ViewDirection.SimpleTop;

				case Atc.Models.Libs.LibraryObjectType.Taskband:
				case Atc.Models.Libs.LibraryObjectType.Rabbet:
				case Atc.Models.Libs.LibraryObjectType.Region:
				case Atc.Models.Libs.LibraryObjectType.WorkObject:
				case Atc.Models.Libs.LibraryObjectType.Chamfer:
				case Atc.Models.Libs.LibraryObjectType.Mill:
					return ViewDirection.SimpleLeft;

				default:
					return ViewDirection.SimpleTop;
			}
		}

		/// <summary>
		/// Raster starts in Raster mode, which uses the configuration-based raster renderer. Join
		/// starts with the first referenced assembly, "1/BGR".
		/// </summary>
		public PL.ViewType GetDefaultViewMode(Atc.Models.Libs.LibraryObjectType objType)
		{
			switch (objType)
			{
				case Atc.Models.Libs.LibraryObjectType.Raster:
					return PL.ViewType.Raster;

				case Atc.Models.Libs.LibraryObjectType.Join:
					return PL.ViewType.JoinDefinition0;

				default:
					return PL.ViewType.Generic;
			}
		}
		#endregion  // Private methods
	}
}
