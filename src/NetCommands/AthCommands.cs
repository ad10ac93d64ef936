/*
 * Makes the plugin's features callable from AutoCAD as LISP functions and commands. Each
 * [LispFunction] method unpacks its ResultBuffer with the RB_* checks, the GetParam overloads or
 * the throwing Get*Arg helpers. It then opens a dialog or view or runs a command object, and
 * returns an int, a T/nil TypedValue, a string, an ObjectId or a ResultBuffer. Command objects
 * live in instance fields, some built at construction and some on first use, so settings placed on
 * them stay there between calls. Many entry points read or write the shared configuration through
 * Main.cfgGet and Main.cfgSet, and several save or set a key before a dialog and restore or clear
 * it afterwards. Argument errors are raised as LispException subclasses and logged where they are
 * caught, and the caller then gets nil or nothing.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Windows;
using System.Windows.Forms;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;

using Cpl_Net;
using CPL;


using PLATIUM.Views.Extensions;

using RalvoNor;
using RalvoNor.Commands;

using Exception = System.Exception;

namespace NetCommands {
	public class AthCommands {
		/* from acdb.h */
		const int RTNONE = 5000; /* result type: no arg       */
		/// <summary>
		/// Type codes compared with TypedValue.TypeCode of incoming LISP arguments and used to
		/// build return values; RTT and RTNIL stand for the LISP values T and nil.
		/// </summary>
		const int RTREAL = 5001; /* result type: double arg   */
		const int RTPOINT = 5002; /* result type: 2/3 array 0 = x, 1 = y, 2 = z */
		const int RTSHORT = 5003; /* result type: short arg    */
		const int RTANG = 5004; /* angle (result == double)  */
		const int RTSTR = 5005; /* result type: string arg   */
		const int RTENAME = 5006; /* result type: 2 or 4 array */
		const int RTPICKS = 5007; /* selection set            */
		const int RTORINT = 5008; /* result type: short arg   */
		const int RT3DPOINT = 5009; /* result type: 3 array 0 = x, 1 = y, 2 = z */
		const int RTLONG = 5010; /* result type: long arg  */
		const int RTVOID = 5014; /* result type: null list   */
		const int RTLB = 5016; /* result type: '(list beginning   */
		const int RTLE = 5017; /* result type: '(list end   */
		const int RTDOTE = 5018; /* result type: '(list dot   */
		const int RTNIL = 5019; /* result type: nil   */
		const int RTDXF0 = 5020; /* result type: retval for dxf 0 */
		const int RTT = 5021; /* result type: retval ON */
		const int RTRESBUF = 5023; /* glob: define_if_reqd  */
		const int RTMODELESS = 5027; /* dlg: setmodeless  */

		/// <summary>
		/// RTNORM is a status code, not a data type; LispToCSharpToLisp1 returns it when ret
		/// matches none of its cases.
		/// </summary>
		const int RTNORM = 5100;                  /* glob: reset RTERROR */

		/// <summary>
		/// Created on the first call of ath_opt_path_menu and reused afterwards.
		/// </summary>
		ICommand _AthPathsCmd = null;
		/// <summary>
		/// Created on the first call of ath_execute; every call overwrites its LispBytes and
		/// LispText before running it.
		/// </summary>
		AthExecuteCmd _AthExecuteCmd = null;

        /// <summary>
        /// Built in the constructor from the shared _LibLoadCmd, and also handed to BarCsEditDlg by
        /// ath_bar_cs_edit_dial.
        /// </summary>
        readonly BarDefEditorCmd _BarDefEditorCmd;

        /// <summary>
        /// Built in the constructor with the same _LibLoadCmd instance as _BarDefEditorCmd and
        /// _BarBgrCmd.
        /// </summary>
        readonly ICommand _C3dPanelCmd;

        readonly ICommand _BarBgrCmd;

        readonly ICommand _AsmDefEditorCmd = new AsmDefEditorCmd();

        ICommand _AuxConstructionsCmd = new AuxConstructionsCmd();

        readonly ICommand _BuildAuditCmd = new BuildAuditCmd();
        readonly ICommand _BimExportCmd = new BimExportCmd();
        /// <summary>
        /// One loader instance shared by the three constructor-built commands and by ath_lib_load
        /// and ath_obj_select.
        /// </summary>
        readonly LibLoadCmd _LibLoadCmd = new LibLoadCmd();

        /// <summary>
        /// Receives its own new LibLoadCmd, not the shared _LibLoadCmd field, so it works with a
        /// separate loader instance.
        /// </summary>
        readonly ICommand _LibEditCmd = new LibEditCmd(new LibLoadCmd());

        readonly ICommand _LibSaveCmd = new LibSaveCmd();
        readonly ICommand _BarUseCmd = new BarUseCmd();
        readonly ICommand _PanelUseCmd = new PanelUseCmd();
        readonly ICommand _BgrUseCmd = new BgrUseCmd();
        readonly ICommand _RegionUseCmd = new RegionUseCmd();
        readonly ICommand _WallUseCmd = new WallUseCmd();
        readonly ICommand _ElemUseCmd = new ElemUseCmd();

        readonly ICommand _ParametricProfileCmd = new ParametricProfileCmd();
        readonly ICommand _NormProfileCmd = new NormProfileCmd();

        /// <summary>
        /// ath_projects_export sets the export path and file prefix on this shared instance before
        /// each run, and ath_get_invalid_projects queries the same instance.
        /// </summary>
        readonly ProjectExportCmd _ProjectExportCmd = new ProjectExportCmd();
        readonly StepExportCmd _StepExportCmd = new StepExportCmd();

        /// <summary>
        /// These five edit commands and the leader command start as null and are created on the
        /// first call of their LISP function, each with AthCommandsPlugin.App.
        /// </summary>
        ICommand _SpacerEditCmd;
        ICommand _InsulationEditCmd;
        ICommand _MembraneEditCmd;
        ICommand _GasketEditCmd;
        ICommand _SealEditCmd;
        ICommand _LeaderCmd;
        readonly ICommand _IfcImportCmd = new IfcImportCmd();
        /// <summary>
        /// One instance shared by ATH_NORM_BLK_LIB2 and ATH_NORM_BLK_LIB2_INIT.
        /// </summary>
        readonly NormBlkLibCmd _NormBlkLib = new NormBlkLibCmd();

        /// <summary>
        /// Shared by ath_stik_edit_obj_init, ath_stik1 and ath_stik_edit.
        /// </summary>
        CPL.IObjCommand _LoadcaseStaticCmd = new LoadcaseStaticCmd();

		/// <summary>
		/// Field initialisers run before this body, so _LibLoadCmd already exists when it is passed
		/// to the three commands below.
		/// </summary>
		public AthCommands()
		{
            _BarDefEditorCmd = new BarDefEditorCmd(_LibLoadCmd);
            _C3dPanelCmd = new C3dPanelCmd(_LibLoadCmd);
            _BarBgrCmd = new BarBgrCmd(_LibLoadCmd);
		}


        /// <summary>
        /// LISP booleans arrive as the RTNIL or RTT type code, not as a boxed bool.
        /// </summary>
        private static bool RB_ISBOOL(TypedValue arg)
        {
            return (arg.TypeCode == RTNIL || arg.TypeCode == RTT);
        }
        /// <summary>
        /// Every type code other than RTT maps to false, so RB_ISBOOL is needed first to tell nil
        /// apart from a value that is not a boolean.
        /// </summary>
        private static bool RB_BOOL(TypedValue arg)
        {
            if (arg.TypeCode == RTNIL) return false;
            if (arg.TypeCode == RTT) return true;
            return false;
        }
        private static bool RB_ISSTR(TypedValue arg)
        {
            return (arg.TypeCode == RTSTR);
        }
        private static bool RB_ISENAME(TypedValue arg)
        {
            return (arg.TypeCode == RTENAME);
        }
        /// <summary>
        /// Recognises only the list-begin marker; the list items follow as separate TypedValues up
        /// to an RTLE.
        /// </summary>
        private static bool RB_ISLIST(TypedValue arg)
        {
            return (arg.TypeCode == RTLB);
        }
        /// <summary>
        /// A LISP integer may arrive either as a 16-bit RTSHORT or as a 32-bit RTLONG.
        /// </summary>
        private static bool RB_ISINT(TypedValue arg)
        {
            return (arg.TypeCode == RTSHORT || arg.TypeCode == RTLONG);
        }
        /// <summary>
        /// An RTSHORT value is boxed as a short, which a direct (int) unbox would reject, so it
        /// goes through Convert.ToInt32; an RTLONG value unboxes straight to int. Every other type
        /// code gives 0, which cannot be told from a real zero without RB_ISINT.
        /// </summary>
        private static int RB_INT(TypedValue arg)
        {
            if (arg.TypeCode == RTSHORT)
            {
                return Convert.ToInt32(arg.Value);
            }
            if (arg.TypeCode == RTLONG)
            {
                return (int)arg.Value;
            }
            else
            {
                return 0;
            }
        }
        private static bool RB_ISNUM(TypedValue arg)
        {
            // Integers count as numbers here, so RB_NUM converts rather than unboxes.
            return (arg.TypeCode == RTREAL || RB_ISINT(arg));
        }
        private static double RB_NUM(TypedValue arg)
        {
            return Convert.ToDouble(arg.Value);
        }
        /// <summary>
        /// A TypedValue with only the RTT code carries no payload and reads as T in LISP;
        /// acedRetNil does the same with RTNIL.
        /// </summary>
        private TypedValue acedRetT()
        {
            return new TypedValue(RTT);
        }
        private TypedValue acedRetNil()
        {
            return new TypedValue(RTNIL);
        }
        /// <summary>
        /// read value from result buffer
        /// </summary>
		private static bool GetParam(ResultBuffer resBuff, uint Index, out string Value)
		{
			// Returns false only for a null buffer. An index past the end still returns true and
			// leaves Value empty, so index 1 on a one-item buffer gives true. Any item type is
			// accepted and turned into text by Convert.ToString.
			Value = "";

			if (resBuff == null) return false;

			TypedValue[] resArr = resBuff.AsArray();

			if (resArr.Length > Index)
			{
				Value = Convert.ToString(((TypedValue)resArr.GetValue(Index)).Value);
			}
			return true;
		}
		/// <summary>
		/// Has the same contract as the string overload, with false as the default. The item goes
		/// through Convert.ToBoolean, so its value must be of a type that method accepts, or the
		/// call throws.
		/// </summary>
		private static bool GetParam(ResultBuffer resBuff, uint Index, out bool Value)
		{
			Value = false;

			if (resBuff == null) return false;

			TypedValue[] resArr = resBuff.AsArray();

			if (resArr.Length > Index)
			{
				Value = Convert.ToBoolean(((TypedValue)resArr.GetValue(Index)).Value);
			}
			return true;
		}
		/// <summary>
		/// The default is -1, not 0. An index past the end or an item that is not an integer leaves
		/// -1 and still returns true; a string at that index, for example, gives true and -1.
		/// </summary>
		private static bool GetParam(ResultBuffer resBuff, uint Index, out int Value)
		{
			Value = -1;
			
			if (resBuff == null) return false;

			TypedValue[] resArr = resBuff.AsArray();

			if (resArr.Length > Index)
			{
				TypedValue val = resArr[Index];
				if (RB_ISINT(val))
				{
					Value = RB_INT(val);
				}
			}
			return true;
		}
 		/// <summary>
 		/// Unlike the other overloads, returns true only when the item exists and is an RTENAME. In
 		/// that case the ObjectId's OldIdPtr is loaded into a new Ename through fromOldId. A null
 		/// buffer, a buffer that is too short or any other type gives false with Value null.
 		/// </summary>
 		private static bool GetParam(ResultBuffer resBuff, uint Index, out Ename Value)
		{
			Value = null;

			if (resBuff == null) return false;

			TypedValue[] resArr = resBuff.AsArray();

			if (resArr.Length > Index)
			{
				TypedValue val = resArr[Index];

				if (RB_ISENAME(val))
				{
					var oId = (ObjectId)val.Value;
					Value = new Ename();
					Value.fromOldId((long)oId.OldIdPtr);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// When five or more arguments are given, checks each of the first five against its
		/// expected kind (bool, bool, string, integer, number) before reading it. A shorter or null
		/// buffer skips the reads entirely.
		/// </summary>
		[LispFunction("LispToCSharpToLisp1")]
		public TypedValue LispToCSharpToLisp1(ResultBuffer lispArgs)
		{
			// Indices 0 to 4 are read only when at least five arguments are given.
			if (lispArgs != null && lispArgs.AsArray ().Length > 4) {
				TypedValue[] resArr = lispArgs.AsArray ();
				if (RB_ISBOOL (resArr [0])) {
					bool b = RB_BOOL (resArr [0]);
				}
				if (RB_ISBOOL (resArr [1])) {
					bool b = RB_BOOL (resArr [1]);
				}
				if (RB_ISSTR (resArr [2])) {
					string s = (string)resArr [2].Value;
				}
				if (RB_ISINT (resArr [3])) {
					int i = RB_INT (resArr [3]);
				}
				if (RB_ISNUM (resArr [4])) {
					double d = RB_NUM (resArr [4]);
				}
			}

			// The value of ret picks the kind of result: T, nil, a string, an RTLONG integer, an
			// RTREAL double, or RTNORM for anything else.
			const string ret = "T";
			if (ret == "T") {
				return new TypedValue (RTT);
			} else if (ret == "nil") {
				return new TypedValue (RTNIL);
			} else if (ret == "string") {
				const string s = "hallo";
				return new TypedValue (RTSTR, s);
			} else if (ret == "int") {
				const int i = 2;
				return new TypedValue (RTLONG, i);
			} else if (ret == "double") {
				const double d = 27;
				return new TypedValue (RTREAL, d);
			} else {
				return new TypedValue (RTNORM);
			}
		}
		/// <summary>
		/// Builds the LISP list ("Main List Item 1" ("Nested List Item 1" "Nested List Item 2")
		/// "Main List Item 2"). RTLB and RTLE mark where the nested list starts and ends inside the
		/// flat buffer.
		/// </summary>
		[LispFunction("LispToCSharpToLisp2")]
		public static ResultBuffer LispToCSharpToLisp2(ResultBuffer resBufIn)
		{
			ResultBuffer resBufOut = new ResultBuffer();
			resBufOut.Add (new TypedValue(RTSTR, "Main List Item 1"));
			resBufOut.Add (new TypedValue(RTLB));
			resBufOut.Add (new TypedValue(RTSTR, "Nested List Item 1"));
			resBufOut.Add (new TypedValue(RTSTR, "Nested List Item 2"));
			resBufOut.Add (new TypedValue(RTLE));
			resBufOut.Add (new TypedValue(RTSTR, "Main List Item 2"));
			return resBufOut;
		}
		
        /// <summary>
        /// Common base class, so callers can catch every argument error with one clause, as
        /// ath_projects_export and ath_get_invalid_projects do.
        /// </summary>
        class LispException : Exception
        {
            public LispException(string msg)
                : base(msg)
            { }
        }
        /// <summary>
        /// The string constructor lets the expected count be given as a rule instead of a single
        /// number.
        /// </summary>
        class ArgumentCountMissmatch : LispException
        {
            public ArgumentCountMissmatch(int expected, int found)
                : base(string.Format("Wrong number of Arguments. Expected {0}, found {1}", expected, found))
            { }
            public ArgumentCountMissmatch(string requirement, int found)
                : base(string.Format("Wrong number of Arguments. Expected {0}, found {1}", requirement, found))
            { }
        }
        /// <summary>
        /// found is null when the argument carries no value, as with nil, and string.Format then
        /// prints it as empty text.
        /// </summary>
        class ArgumentTypeMissmatch : LispException
        {
            public ArgumentTypeMissmatch(Type found, int pos, Type expected)
                : base(string.Format("Unexpected Type {0} for argument at position {1}. Expected {2}",
                found, pos, expected))
            { }
        }
        /// <summary>
        /// Throws ArgumentCountMissmatch when pos is past the end; pos 1 with one argument reports
        /// expected 2, found 1. Throws ArgumentTypeMissmatch unless the item is an RTSTR.
        /// </summary>
        static string GetTextArg(TypedValue[] args, int pos)
        {
            if(args.Length < pos + 1)
            {
                throw new ArgumentCountMissmatch(pos + 1, args.Length);
            }

            TypedValue curArg = args[pos];
            if(curArg.TypeCode == RTSTR)
            {
                return (string)curArg.Value;
            }
            else
            {
                throw new ArgumentTypeMissmatch(args[pos].Value?.GetType(), pos, typeof(string));
            }
        }
        /// <summary>
        /// Accepts RTSHORT, unboxed as Int16 and then widened, and RTLONG. Reals are rejected, not
        /// truncated.
        /// </summary>
        static int GetIntArg(TypedValue[] args, int pos)
        {
            if (args.Length < pos + 1)
            {
                throw new ArgumentCountMissmatch(pos + 1, args.Length);
            }

            TypedValue curArg = args[pos];
            if (curArg.TypeCode == RTSHORT)
            {
                return (Int16)curArg.Value;
            }
            else if (curArg.TypeCode == RTLONG)
            {
                return (int)curArg.Value;
            }
            else
            {
                throw new ArgumentTypeMissmatch(args[pos].Value?.GetType(), pos, typeof(int));
            }
        }
        /// <summary>
        /// Widens both integer codes to double, so a LISP 5 reads as 5.0. Anything other than a
        /// real or an integer throws.
        /// </summary>
        static double GetDoubleArg(TypedValue[] args, int pos)
        {
            if (args.Length < pos + 1)
            {
                throw new ArgumentCountMissmatch(pos + 1, args.Length);
            }

            TypedValue curArg = args[pos];
            if (curArg.TypeCode == RTREAL)
            {
                return (double)curArg.Value;
            }
            else if (curArg.TypeCode == RTSHORT)
            {
                return (Int16)curArg.Value;
            }
            else if (curArg.TypeCode == RTLONG)
            {
                return (int)curArg.Value;
            }
            else
            {
                throw new ArgumentTypeMissmatch(args[pos].Value?.GetType(), pos, typeof(double));
            }
        }
        #region Cut Class Editor

        /// <summary>
        /// Showns the Cut Class Editor dialog
        /// </summary>
        /// <returns>
        /// Null, if the user canceled the editor, 
        /// the CutClass that was selected when the user aborted,
        /// the default cut class if no specific cut class was selected.
        /// </returns>
        static NetBase.Model.General.CutClass CallCutClassEditor(string helpTopic, string previousCutClass)
        {
            var view = new Ath_CSharp.CPL.Views.CutClassEditorView();
            var cutClassLib = NetBase.Model.General.CutClassReader.ReadFromCfg(true);

            // A previous name that is not yet in the library is added as a context class, so it is
            // present before Get looks it up below.
            if (!string.IsNullOrWhiteSpace(previousCutClass)
                && !cutClassLib.Contains(previousCutClass))
            {
                cutClassLib.AddContextClass(previousCutClass);
            }
            // A blank previous name starts the editor on CutClass.None instead of a library
            // lookup.
            var selectedCutClass =
                string.IsNullOrWhiteSpace(previousCutClass) ?
                NetBase.Model.General.CutClass.None :
                cutClassLib.Get(previousCutClass);
            var viewModel = new Ath_CSharp.CPL.VMs.CutClassEditorVM(
                cutClassLib,
                NetBase.Model.General.CutClassReader.GetDexFileInfo(),
                selectedCutClass)
            {
                HelpTopic = helpTopic,
            };

            // Any result other than 1 counts as a cancel. The configuration and the dex file are
            // then left untouched, because both writes below are skipped.
            if (view.ShowModalWindow(viewModel, true, true) != 1)
            {
                return null;
            }

            // The edited library goes into the configuration first, and only then is the dex file
            // written, so the dex file is produced after the configuration holds the new library.
            NetBase.Model.General.CutClassReader.WriteToCfg(viewModel.CutClassLib);
            NetBase.Model.General.CutClassReader.WriteCfgToDexFile();

            // If the view model ends with no selection, the class that was selected on entry is
            // returned instead.
            var newClass = viewModel.SelectedCutClass;
            if (newClass != null) return newClass;

            return selectedCutClass;
        }

        /// <summary>
        /// Expects two string arguments, the previous cut class and then the help topic. Returns
        /// the chosen class name as a LISP string, or nil on cancel or on an argument error, which
        /// is logged. Other exceptions are not caught here.
        /// </summary>
        [LispFunction("ath_mat_cut_menu")]
        public object adsMatCutMenu(ResultBuffer lispArgs)
        {
            try
            {
                // A call with no arguments produces a null buffer, which is reported as expected
                // 2, found 0.
                if (lispArgs == null)
                {
                    throw new ArgumentCountMissmatch(2, 0);
                }

                TypedValue[] args = lispArgs.AsArray();
                string previousclass = GetTextArg(args, 0);
                string helptopic = GetTextArg(args, 1);

                var cutclass = CallCutClassEditor(helptopic, previousclass);
                if (cutclass == null)
                {
                    return acedRetNil();
                }

                return cutclass.Name;
            }
            catch(ArgumentTypeMissmatch exc)
            {
                ExceptionLogger.logException(exc);
                return acedRetNil();
            }
            catch(ArgumentCountMissmatch exc)
            {
                ExceptionLogger.logException(exc);
                return acedRetNil();
            }
        }
        [LispFunction("ath_cut_admin")]
        public TypedValue adsCutAdmin(ResultBuffer lispArgs)
        {
            const string cHelpTopic = "~_CUT_ADMIN";

            string previousClassName = null;
            Main.cfgGet(new string[] { "*CPL_MAT*", "CUT" }, ref previousClassName);

            var selectedCutClass = CallCutClassEditor(cHelpTopic, previousClassName);

            if (selectedCutClass == null)
            {
                return acedRetNil();
            }
            return acedRetT();
        }
        #endregion
        #region USER INTERFACE

        /// <summary>
        /// Ignores its arguments and returns the result of the path command's Run.
        /// </summary>
        [LispFunction("ath_opt_path_menu")]
        public int adsAthOptPathDial(ResultBuffer lispArgs)
        {
            if (_AthPathsCmd == null) 
            {
                _AthPathsCmd = new AthPathsCmd();
            }

            return _AthPathsCmd.Run(null);
        }

        /// <summary>
        /// The function behind the command ath_execute: the typed string names a LISP file (as given or on
        /// the search path), whose bytes are run, or else is LISP text itself.
        /// </summary>
        [LispFunction("ath_execute")]
        public int adsAthExecute(ResultBuffer lispArgs)
        {
            // GetParam fails only for a null buffer, so a call without arguments returns 0 before
            // the command is created.
            string text;
            if (!GetParam(lispArgs, 0, out text)) return 0;

            if (_AthExecuteCmd == null)
            {
                _AthExecuteCmd = new AthExecuteCmd();
            }

            // When FindFile locates a file, its bytes are handed over; otherwise LispBytes is
            // cleared, so bytes from an earlier call do not carry over. LispText is set to the
            // typed string in both cases.
            string lispFile = AthExecuteCmd.FindFile(text);
            _AthExecuteCmd.LispBytes = lispFile != null ? System.IO.File.ReadAllBytes(lispFile) : null;
            _AthExecuteCmd.LispText = text;

            return _AthExecuteCmd.Run(null);
        }

		/// <summary>
		/// Results 0 and 1 set MODE to PROP in the dialog's banister data before returning. Every
		/// result is passed back to LISP unchanged.
		/// </summary>
		[LispFunction("ath_banister_dial")]
		public int adsBanisterDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BanisterDlg();
			dlg.ShowDialog();

			if (dlg.m_ret == 0 || dlg.m_ret == 1)
			{
				dlg._banisterData.att_set("MODE", "PROP");
			}

			return dlg.m_ret;
		}
		[LispFunction("ath_bar_pbreak_dial")]
		public int adsBarPbreakDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.BarPbreakView().ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_bar_sat_export_dial")]
		public int adsBarSatExportDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BarSatExportDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_bar_prop_dial")]
		public int adsBarPropDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.BarPropDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_bgr_workshop_dial")]
		public int adsBgrWorkshopDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.BgrWorkshopDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_blk_rename_dial")]
		public int adsBlkRenameDial(ResultBuffer lispArgs)
		{
            return new Ath_CSharp.Views.BlkRenameView().ShowModalWindow(null, true, true);
		}
		/// <summary>
		/// The view model is set as the view's DataContext here, not passed to ShowModalWindow,
		/// which gets null.
		/// </summary>
		[LispFunction("ath_test")]
		public int adsTest(ResultBuffer lispArgs)
		{
            var view = new Ath_CSharp.Views.TestView {DataContext = new Ath_CSharp.VMs.TestVM()};
			return view.ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_build_group_edit_dial")]
		public int adsBuildGroupEditDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.BuildGroupEditDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_build_item_edit_dial")]
		public int adsBuildItemEditDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BuildItemEditDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_build_select_dial")]
		public int adsBuildSelectDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BuildSelectDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		/// <summary>
		/// Shows the same dialog as ath_build_select_dial, switched to production mode before it is
		/// shown.
		/// </summary>
		[LispFunction("ath_build_select_prod_dial")]
		public int adsBuildSelectProdDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BuildSelectDlg();
			dlg._mode = "production";
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_build_solid_edit_dial")]
		public int adsBuildSolidEditDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.BuildSolidEditDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_csheet_dial")]
		public int adsCSheetDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.CSheetView().ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_c3d_panel_edit_dial")]
		public int adsC3dPanelEditDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.C3dPanelEditDlg();
            dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_c3d_project_dial")]
		public int adsC3dProjectDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.C3dProjectDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_dim_bgla_dial")]
		public int adsDimBglaDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.DimBglaDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_dim_blk_label_dial")]
		public int adsDimBlkLabelDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.DimBlkLabelDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_dim_cssym_dial")]
		public int adsDimCssymDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.DimCssymDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_dim_kote_basics_dial")]
		public int adsDimKoteBasicDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.DimKoteBasicView().ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_dim_pos_dial")]
		public int adsDimPosDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.DimPosDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_elem_elevation_dial")]
		public int adsElemElevationDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ElemDlg_Elevation();
			dlg.ShowDialog();

			if (dlg.m_ret == 0 || dlg.m_ret == 1)
			{
				Cpl_Net.Main.cfgSet(new object[] { "*ELEM*", "MODE" }, "MAIN");
			}
			return dlg.m_ret;
		}
        [LispFunction("elem+")]
		public int adsElemPlusElevationDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ElemPlusDlg_Elevation();
			dlg.ShowDialog();
			return dlg.m_ret;
		}

        [LispFunction("ath_elevation_dial")]
		public int adsElevationDial(ResultBuffer lispArgs)
		{
            Ath_CSharp.Dialoge.ElevationDlg dlg = new Ath_CSharp.Dialoge.ElevationDlg();
			dlg.ShowDialog();

			if (dlg.m_ret == 0 || dlg.m_ret == 1)
			{
				Cpl_Net.Main.cfgSet(new object[] { "*ELEVATION*", "MODE" }, "MAIN");
			}
			return dlg.m_ret;
		}
		[LispFunction("ath_elevation_distribute_dial")]
		public int adsElevationDistributeDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ElevationDistributeDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_ehseet_project_menu")]
		public TypedValue adsESheetProject(ResultBuffer lispArgs)
		{
			DataItem save = Main.cfgGet(new object[] { "*EASY_SHEET*", "PROJECT" });

            var dlg = new Ath_CSharp.Dialoge.ESheetProjectDlg();
			dlg.ShowDialog();

			if (dlg.m_ret == 0)
			{
				Main.cfgSet(new object[] { "*EASY_SHEET*", "PROJECT" }, save);
			}

			// Result 1 returns T and everything else nil.
			if (dlg.m_ret == 1) return acedRetT();
			return acedRetNil();
		}
		[LispFunction("ath_ehseet_unfold_dim_menu")]
		public TypedValue adsESheetUnfoldDim(ResultBuffer lispArgs)
		{
			DataItem save = Main.cfgGet(new object[] { "*EASY_SHEET*", "DIMENSION" });

            var dlg = new Ath_CSharp.Dialoge.ESheetUnfoldDimDlg();
			dlg.ShowDialog();

			if (dlg.m_ret == 0)
			{
				Main.cfgSet(new object[] { "*EASY_SHEET*", "DIMENSION" }, save);
			}

			if (dlg.m_ret == 1) return acedRetT();
			return acedRetNil();
		}
		[LispFunction("ath_fplate_dial")]
		public int adsFPlateDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.FplateEditDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_fsheet_dial")]
		public int adsFSheetDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.FSheetDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_grid_dial")]
		public int adsGridtDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.GridDlgNew();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_hole_dial")]
		public int adsHoleDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.HoleDlg();
			dlg.ShowDialog();

			if (dlg.m_ret == 0 || dlg.m_ret == 1)
			{
				Main.cfgSet(new object[] { "*HOLE*", "MODE" }, "HOLE");
			}
			return dlg.m_ret;
		}
		[LispFunction("ath_k3d_cons_dial")]
		public int adsK3dConsDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.K3dConsDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_layout_export_dial")]
		public int adsLayoutExportDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.LayoutExportView().ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_ldr_anno_set_dial")]
		public int adsLdrAnnoSetDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LdrAnnoSetDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_ldr_scales_dial")]
		public int adsLdrScalesDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LdrScalesDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_logi_elem_bar_work_dial")]
		public int adsLogiElemBarWorkDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LogiElemBarWorkDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_logi_elem_elevation_dial")]
		public int adsLogiElemElevationDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LogiElemDlg_Elevation();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_logi_elem_import_prop_dial")]
		public int adsLogiElemImportPropDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LogiElemImportPropDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_logi_elem_input_elevation_dial")]
		public int adsLogiElemInputElevationDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.LogiElemInputDlg_Elevation();
            dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_logi_obj_import_elevation_dial")]
		public int adsLogiObjImportElevationDial(ResultBuffer lispArgs)
		{
            // Unlike the other dialogs here, this one is given a parent window handle taken from a
            // new DlgEnv.
            var dlg = new Ath_CSharp.Dialoge.LogiObjImportDlg_Elevation((new Cpl_Net.DlgEnv()).hWndParent);
			dlg.ShowDialog();
			return dlg.m_ret;
		}
       

		[LispFunction("ath_logi2_project_import_dial")]
		public int adsLogi2ProjectImportDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.Logi2ProjectImportDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_obj_lib_dial")]
		public int adsObjLibDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ObjLibDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		/// <summary>
		/// An optional first string argument becomes the dialog's help topic; other argument types
		/// are ignored.
		/// </summary>
		[LispFunction("ath_obj_lib_pieces_dial")]
		public int adsObjLibPieces(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ObjLibPieces();

			if (lispArgs != null)
			{
				TypedValue[] resArr = lispArgs.AsArray();

				TypedValue val = resArr[0];
				if (RB_ISSTR(val))
				{
					string s = (string)val.Value;
					dlg.m_helpTopic = s;
				}
			}

			dlg.ShowDialog();
			return dlg.m_ret;
		}
		/// <summary>
		/// An optional first entity-name argument becomes the dialog's object, converted from
		/// ObjectId to Ename through ACADScene.ToEname.
		/// </summary>
		[LispFunction("ath_obj_lib_top_dial")]
		public int adsObjLibTop(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.ObjLibTopDlg();
			if (lispArgs != null)
			{
				TypedValue[] resArr = lispArgs.AsArray();

				TypedValue val = resArr[0];
				if (RB_ISENAME(val))
				{
					Ename e = ACADScene.ToEname((ObjectId)val.Value);
					dlg.obj = e;
				}
			}

			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_opt_table_dial")]
		public int adsOptTableDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.OptTableDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_opt_tracing_dial")]
		public int adsOptTracingDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.OptTracingView().ShowModalWindow(null, false, false);
		}
		/// <summary>
		/// Returns 0 whatever the dialog did.
		/// </summary>
		[LispFunction("ath_paths_dial")]
		public int adsPathsDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.PathsDlg();
			dlg.ShowDialog();
            return 0;
		}
		[LispFunction("ath_pipe_dial")]
		public int adsPipeDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.PipeDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_region_dial")]
		public int adsRegionDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.RegionDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_sealtape_dial")]
		public int adsSealtapeDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.SealtapeView().ShowModalWindow(null, true, true);
		}
		/// <summary>
		/// Hands over to the dialog's static menu routine and gives no value back.
		/// </summary>
		[LispFunction("ath_sheet_composite_tool")]
		public void adsSheetCompositeTool(ResultBuffer lispArgs)
		{
			Ath_CSharp.Dialoge.SheetCompositeToolDlg.menu();
		}
		[LispFunction("ath_surface_edit_dial")]
		public int adsSurfaceEditDial(ResultBuffer lispArgs)
		{
            var dlg = new Ath_CSharp.Dialoge.SurfaceEditDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_table_tabgen_dial")]
		public TypedValue adsTableTabgenDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.TableTabgenDlg();
			dlg.ShowDialog();
			// Result 1 returns T; every other result returns nil.
			if (dlg.m_ret == 1) return acedRetT();
			return acedRetNil();
		}
		[LispFunction("ath_tagging_dial")]
		public int adsTaggingDial(ResultBuffer lispArgs)
		{
			return new Ath_CSharp.Views.TaggingView().ShowModalWindow(null, true, true);
		}
		[LispFunction("ath_vp_deta_dial")]
		public int adsVpDetaDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.VpDetaDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_weld_dial")]
		public int adsWeldDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.WeldDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
		[LispFunction("ath_weld_cs_dial")]
		public int adsWeldCsDial(ResultBuffer lispArgs)
		{

            var dlg = new Ath_CSharp.Dialoge.WeldCsDlg();
			dlg.ShowDialog();
			return dlg.m_ret;
		}
        [LispFunction("ath_panel_overview")]
        public int adsPanelOverview(ResultBuffer lispArgs)
        {
            // scnt stays at scnt_min (0) unless panels were picked. The later branch uses it to
            // tell whether a building or a list of picked panels is the source.
            const int scnt_min = 0;

            int scnt = 0;
            const int MAX_OUTPUT = 2;

            Ename save = new Ename();
            Main.cfgGet(new object[] { "*PANEL_OVERVIEW*", "BUILD" }, ref save);


            Main.cfgSet(new object[] { "*BUILD*", "FILTER" }, "PANEL");
            Ath_CSharp.Dialoge.BuildSelectDlg dlg = new Ath_CSharp.Dialoge.BuildSelectDlg();
            dlg._mode = "production";

            if (save.isNull())
            {
                dlg.ShowDialog();
                if (dlg.m_ret == MAX_OUTPUT) // Max. Output
                {
                    ACADScene scene = new ACADScene(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument);
                    Ath_CSharp.Interfaces.Scene3DErrorCode selectionResult;

                    ICollection<Ename> selection = scene.SelectEntities(
                        null, 
                        null,
                        out selectionResult, 
                        Ath_CSharp.Interfaces.SelectionFilterType.Panels,
                        null,
                        false);

                    // An error or an empty pick leaves the result at 2, so the method ends in the
                    // final reset branch and returns 2.
                    if (selectionResult == Ath_CSharp.Interfaces.Scene3DErrorCode.eNoError && selection.Count > 0)
                    {
                        dlg.m_ret = 1;
                        scnt = selection.Count;

                        Ename[] selected = new Ename[selection.Count];
                        selection.CopyTo(selected, 0);
                        Main.cfgSet(new object[] { "*PANEL_OVERVIEW*", "OBJ" }, selected);
                    }
                }
            }

            // Reached after a confirmed building choice, after a successful panel pick, or when a
            // building was already stored.
            if (dlg.m_ret == 1 || save.isNull() == false)
            {
                if (save.isNull())
                {
                    if (scnt <= scnt_min)
                    {
                        Ename bld = new Ename();
                        Main.cfgGet(new object[] { "*BUILD*", "OBJ" }, ref bld);
                        Main.cfgSet(new object[] { "*PANEL_OVERVIEW*", "BUILD" }, bld);
                    }
                }

                Autodesk.AutoCAD.ApplicationServices.Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                string drawingName = document.Name;

                string pathName = System.IO.Path.GetDirectoryName(drawingName);

                string lPn = "";
                // An empty output path defaults to the folder of the active drawing followed by a
                // backslash, and is stored before the overview dialog reads the settings.
                Main.cfgGet(new object[] { "*PANEL_OVERVIEW*", "OUTPUTPATH" }, ref lPn);
                if (lPn.Length == 0)
                {
                    string sPn = System.IO.Path.GetDirectoryName(drawingName) + "\\";
                    Main.cfgSet(new object[] { "*PANEL_OVERVIEW*", "OUTPUTPATH" }, sPn);
                }

                var overviewDlg = new Ath_CSharp.Dialoge.PanelOverviewDlg();
                overviewDlg.ShowDialog();
                // Only result 1 runs the overview itself; the dialog's result is returned either
                // way.
                if (overviewDlg.m_ret == 1)
                {
                    Main.panel_overview();
                }

                // Clearing the stored building means the next call starts again from the selection
                // dialog.
                Ename nullEname = new Ename();
                Main.cfgSet(new object[] { "*PANEL_OVERVIEW*", "BUILD" }, nullEname);
                Main.cfgSet(new object[] { "*BUILD*", "FILTER" }, "");

                return overviewDlg.m_ret;
            }

            // A cancel or any other non-1 result from the selection dialog ends here, with the
            // same reset of both configuration keys.
            Ename eName = new Ename();
            Main.cfgSet(new object[] { "*PANEL_OVERVIEW*", "BUILD" }, eName);
            Main.cfgSet(new object[] { "*BUILD*", "FILTER" }, "");

            return dlg.m_ret;
        }
        /// <summary>
        /// Model exchange BIM
        /// </summary>
        [LispFunction("ath_ifc_export_dial")]
        public int adsIfcExportDial(ResultBuffer lispArgs)
        {
            Ath_CSharp.Dialoge.IfcExportDlg dlg = new Ath_CSharp.Dialoge.IfcExportDlg();
            dlg.ShowDialog();
            return dlg.m_ret;
        }
        /// <summary>
        /// Runs the IFC exporter directly, without a dialog.
        /// </summary>
        [LispFunction("ath_export_ifc")]
        public void ExportIfc(ResultBuffer lispArgs)
        {
            RalvoNor.Model.Ifc.Exporter exporter = new RalvoNor.Model.Ifc.Exporter();
            exporter.ExportIfc();
        }
		#endregion


		#region WORKSHOP NESTING

		/// <summary>
		/// The item name defaults to CAPTION and the all-flag to false when those arguments are
		/// missing. A call without arguments does nothing, because the buffer is then null.
		/// </summary>
		[LispFunction("ath_bar_workshop_att_binds")]
		public void BarWorkshopAttBinds(ResultBuffer resBuff)
		{
			if (resBuff != null)
			{
				TypedValue[] resArr = resBuff.AsArray();

				string szItem = "CAPTION";
				if (resArr.Length > 0)
				{
					szItem = Convert.ToString(((TypedValue)resArr.GetValue(0)).Value);
				}

				bool bAll = false;
				if (resArr.Length > 1)
				{
					bAll = Convert.ToBoolean(((TypedValue)resArr.GetValue(1)).Value);
				}
				Ath_CSharp.Dialoge.BarWorkshopAttDlg.ath_bar_workshop_att_binds(szItem, bAll);
			}
		}

        /// <summary>
        /// Opens the palette named by the first argument. FPLATE refreshes the palette with a new
        /// FPlateParmPal and shows it, PBROWSER runs the project browser command, and any other
        /// name does nothing. The second argument is read as the tab index.
        /// </summary>
        [LispFunction("ath_palette_open")]
        public void AthPaletteOpen(ResultBuffer resBuff)
        {
            string name = "";

            if (GetParam(resBuff, 0, out name))
            {
                int tabIndex = 0;
                GetParam(resBuff, 1, out tabIndex);

                ATH.GUI.PaletteSet.Type type = ATH.GUI.PaletteSet.String2Type(name);
                switch (type)
                {
                    case ATH.GUI.PaletteSet.Type.FPLATE:
                        AthCommandsPlugin.App.PaletteSet.UpdatePallete(type,
                            new Ath_CSharp.Paletten.FPlateParmPal(), null, ATH.GUI.PaletteSet.GetDisplayName(type));
                        AthCommandsPlugin.App.PaletteSet.Show(type, false);
                        break;
                    case ATH.GUI.PaletteSet.Type.PBROWSER:
                        AthCommandsPlugin.App.ProjectBrowserCmd.Run(null); 
                        break;
                }
            }
        }

        /// <summary>
        /// Hides the named palette unless String2Type returns the enum's default value, which is
        /// taken to mean no match.
        /// </summary>
        [LispFunction("ath_palette_close")]
        public static void AthPaletteClose(ResultBuffer resBuff)
        {
            string name = "";
            if (GetParam(resBuff, 0, out name))
            {
                ATH.GUI.PaletteSet.Type type = ATH.GUI.PaletteSet.String2Type(name);
                if (type != default(ATH.GUI.PaletteSet.Type))
                {
                    AthCommandsPlugin.App.PaletteSet.Hide(type);
                }
            }
        }
        

		#endregion

        #region Steel Sticks


        [LispFunction("ath_stik_edit_obj_init")]
        public int ath_fav_stik(ResultBuffer lispArgs)
        {
            int type = 0;
            if (GetParam(lispArgs, 0, out type))
            {
                if (_LoadcaseStaticCmd.initFavObj(type))
                {
                    Cpl_Net.Main.cfgSet(new object[] { "*STIK*", "LASTTYPE" }, type);
                    return 1;
                }
            }
            return 0;
        }


        [LispFunction("ath_stik1")]
        public int adsStatikCals(ResultBuffer lispArgs)
        {
            return _LoadcaseStaticCmd.Run(null);
        }

        /// <summary>
        /// Only an entity-name first argument reaches Edit; anything else, or no argument at all,
        /// returns 0.
        /// </summary>
        [LispFunction("ath_stik_edit")]
        public int adsStatiEdit(ResultBuffer lispArgs)
        {
            Ename old_obj = null;
            if (GetParam(lispArgs, 0, out old_obj))
            {
                return _LoadcaseStaticCmd.Edit(old_obj);
            }
            return 0;
        }

        #endregion Steel Sticks

		#region project Browser

		/// <summary>
		/// Runs the plugin-wide project browser command, the same one ath_palette_open uses for
		/// PBROWSER.
		/// </summary>
		[LispFunction("ath_project_browser")]
		public void ProjectBrowser(ResultBuffer lispArgs)
		{
			AthCommandsPlugin.App.ProjectBrowserCmd.Run(null);
		}

		#endregion

        #region Commands


        /// <summary>
        /// The optional first argument is the help topic passed to the editor.
        /// </summary>
        [LispFunction("ath_bar_edit_std")]
        public void BarDefEditor(ResultBuffer lispArgs)
        {
            var undoCtl = Main.acadGetVar("UNDOCTL");

            // suspend userCtl Undo to avoid acedCommand.. undoing instead of creating an undo-Entry 
            if (undoCtl is int && (((int)undoCtl & 8) == 8))
            {
                // UNDOCTL 13 contains bit 8, so _UNDO _END is sent before the editor runs; with
                // UNDOCTL 5 the editor runs straight away.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Command("_UNDO", "_END");
            }

            _BarDefEditorCmd.Run(GetHelpTopic(lispArgs));
        }

        /// <summary>
        /// NoPaperSpace keeps this command from running while a paper space layout is current.
        /// </summary>
        [CommandMethod("ATH_C3D_PANEL", CommandFlags.NoPaperSpace)]
        public void C3dPanel()
        {
            _C3dPanelCmd.Run("~_C3D_PANEL");
        }

		/// <summary>
		/// Gives the dialog the same bar definition editor instance that ath_bar_edit_std runs.
		/// </summary>
		[LispFunction("ath_bar_cs_edit_dial")]
		public int ads_bar_cs_edit_dial(ResultBuffer lispArgs)
		{
            Ath_CSharp.Dialoge.BarCsEditDlg dlg = new Ath_CSharp.Dialoge.BarCsEditDlg(this._BarDefEditorCmd);
			dlg.ShowDialog();
			return dlg.m_ret;
		}

        /// <summary>
        /// Stops without a message when the MODULGETBASICS feature is not authorised. Any exception
        /// is logged and not passed on to AutoCAD.
        /// </summary>
        [CommandMethod("ATH_BGR_EDIT_STD")]
        public void AsmDefEditor()
        {
            try
            {
                if (!Ath_Net.LspFcn.dlAuthorized(Ath_Net.AthenaFeatures.MODULGETBASICS, true)) return;

                _AsmDefEditorCmd.Run("~_BGR_EDIT_STD");
            }
            catch (Exception e) { ExceptionLogger.logException(e); }
        }

        /// <summary>
        /// The help topic comes from the optional first argument and is null when that argument is
        /// absent.
        /// </summary>
        [LispFunction("ath_aux_constr")]
        public void adsAthAuxConst(ResultBuffer lispArgs)
        {
            _AuxConstructionsCmd.Run(GetHelpTopic(lispArgs));
        }

        [LispFunction("ath_build_audit2")]
        public int adsBuildAudit(ResultBuffer lispArgs)
        {
            return _BuildAuditCmd.Run("~_BUILD_AUDIT");
        }
        [LispFunction("ath_bim_export")]
        public void BimExport(ResultBuffer lispArgs)
        {
            _BimExportCmd.Run("~_BIM_EXPORT");
        }

        [LispFunction("ath_lib_load")]
        public void LibLoad(ResultBuffer lispArgs)
        {
            _LibLoadCmd.Run("~_LIB_LOAD");
        }
        /// <summary>
        /// Returns nil (null) when the first argument is missing or is not a non-blank string. The
        /// name is mapped to both a library type and an object type, and an optional ObjectId
        /// second argument names the model to update. A chosen definition comes back as its
        /// ObjectId.
        /// </summary>
        [LispFunction("ath_obj_select")]
        public object ObjSelect(ResultBuffer lispArgs)
        {
            if (lispArgs == null) return null;
            var args = lispArgs.AsArray();
            if (args.Length < 1) return null;

            var defNameArg = args[0].Value as string;
            if (string.IsNullOrWhiteSpace(defNameArg)) return null;

            Ename bgrToUpdateModel = null;
            if (args.Length > 1 && args[1].Value is ObjectId)
            {
                bgrToUpdateModel = ACADScene.ToEname((ObjectId)args[1].Value);
            }

            var libraryType = Ath_CSharp.Models.Libs.LibraryHelper.ToLibraryType(defNameArg);
            var objectType = Ath_CSharp.Models.Libs.LibraryHelper.ToObjectType(defNameArg);
            var selectedObject = _LibLoadCmd.SelectDefinition(libraryType, objectType, bgrToUpdateModel);
            if (!Ename.isNullOrEmpty(selectedObject))
            {
                return ACADScene.ToObjectId(selectedObject);
            }
            return null;
        }
        [LispFunction("ath_lib_edit")]
        public void LibEdit(ResultBuffer lispArgs)
        {
            _LibEditCmd.Run("~_LIB_EDIT");
        }
        /// <summary>
        /// user interface for storing steel library data.
        /// </summary>
        [LispFunction("ath_obj_save_dial")]
        public int LibSave(ResultBuffer lispArgs)
        {
            return _LibSaveCmd.Run("~_LIB_SAVE");
        }

        [LispFunction("ath_bar_use_internal")]
        public int BarUse(ResultBuffer lispArgs)
        {
            return _BarUseCmd.Run("~_BAR_USE");
        }
        [LispFunction("ath_panel_use_internal")]
        public int PanelUse(ResultBuffer lispArgs)
        {
            return _PanelUseCmd.Run("~_PANEL_USE");
        }
        [LispFunction("ath_bgr_use_internal")]
        public int BgrUse(ResultBuffer lispArgs)
        {
            return _BgrUseCmd.Run("~_BGR_USE");
        }
        [LispFunction("ath_region_use_internal")]
        public int RegionUse(ResultBuffer lispArgs)
        {
            return _RegionUseCmd.Run("~_REGION_USE");
        }
        [LispFunction("ath_wall_use_internal")]
        public int WallUse(ResultBuffer lispArgs)
        {
            return _WallUseCmd.Run("~_WALL_USE");
        }

        [LispFunction("ath_elem_use_internal")]
        public int ElemUse(ResultBuffer lispArgs)
        {
            return _ElemUseCmd.Run("~_ELEM_USE");
        }
        /// <summary>
        /// Shows the profile definition center modally, owned by AutoCAD's main window, over a
        /// fresh bar definition library and its cut classes, and returns the window's result.
        /// </summary>
        [LispFunction("pla_profile_defcenter")]
        public int ProfileDefinitionCenter(ResultBuffer lispArgs)
        {
            var view = new PLATIUM.Views.CommandViews.ProfileDefinitionCenter.ProfileDefinitionCenterView();
            var lib = new PLATIUM.Model.Libraries.BarDefLibrary();

            var vm = new PLATIUM.ViewModels.CommandVMs.ProfileDefinitionCenter.ProfileDefinitionCenterVM(
                lib,
                null,
                null,
                new PLATIUM.Model.Application.ApplicationSettings(new ATHDescription()),
                lib.CutClassLib.Items,
                false,
                false);

            return view.ShowWindow(vm, Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle,
                modal: true, showDialog: true);
        }
        [LispFunction("pla_parametric_profile")]
        public int ParametricProfile(ResultBuffer lispArgs)
        {
            return _ParametricProfileCmd.Run(null);
        }
        [LispFunction("pla_norm_profile")]
        public int NormProfile(ResultBuffer lispArgs)
        {
            return _NormProfileCmd.Run(null);
        }
        #endregion Commands


        #region Connections
        /// <summary>
        /// Uses the same authorisation check and exception logging as ATH_BGR_EDIT_STD.
        /// </summary>
        [CommandMethod("ATH_BAR_BGR_STD")]
        public void BarBgr()
        {
            try
            {
                if (!Ath_Net.LspFcn.dlAuthorized(Ath_Net.AthenaFeatures.MODULGETBASICS, true)) return;

                _BarBgrCmd.Run("~_BAR_BGR_STD");
            }
            catch (Exception e) { ExceptionLogger.logException(e); }
        }
        #endregion Connections

        #region Export

        [LispFunction("ath_projects_export")]
        public void ProjectExport(ResultBuffer lispArgs)
        {
            try
            {
                var args = lispArgs?.AsArray();
                // A null buffer counts as no arguments; argument errors are logged below, and
                // every other error reaches the caller.
                if (args == null || args.Length != 2)
                {
                    throw new ArgumentCountMissmatch(2, args?.Length ?? 0);
                }

                // Both values stay on the shared command after the run, until the next call
                // overwrites them.
                _ProjectExportCmd.ExportPath = GetTextArg(args, 0);
                _ProjectExportCmd.FilePrefix = GetTextArg(args, 1);

                _ProjectExportCmd.Run("");
            }
            catch (LispException exc)
            {
                ExceptionLogger.logException(exc);
            }
        }
        /// <summary>
        /// Takes no arguments and returns the invalid project names as a list of strings. It
        /// returns nil when there are none or when an argument error was logged.
        /// </summary>
        [LispFunction("ath_get_invalid_projects")]
        public ResultBuffer GetInvalidProjects(ResultBuffer lispArgs)
        {
            try
            {
                var args = lispArgs?.AsArray();
                if (args != null && args.Length != 0)
                {
                    throw new ArgumentCountMissmatch(0, args.Length);
                }

                var invalidProjects = _ProjectExportCmd.GetInvalidProjects();
                if (invalidProjects != null && invalidProjects.Count > 0)
                {
                    var resBuff = new ResultBuffer();
                    foreach (string project in invalidProjects)
                    {
                        resBuff.Add(new TypedValue(RTSTR, project));
                    }
                    return resBuff;
                }
            }
            catch (LispException exc)
            {
                ExceptionLogger.logException(exc);
            }
            return null;
        }

        [LispFunction("ath_obj_step_export")]
        public int StepExport(ResultBuffer lispArgs)
        {
            return _StepExportCmd.Run("");
        }

        /// <summary>
        /// Expects an entity name and then a path string; a missing or non-entity first argument
        /// returns 0. The Ename's e0 field is turned back into an ObjectId for the export.
        /// </summary>
        [LispFunction("ath_exportstep_solid")]
        public int ExportStepFile(ResultBuffer lispArgs)
        {
            Ename eName;
            if (!GetParam(lispArgs, 0, out eName)) return 0;

            string szPath;
            if (!GetParam(lispArgs, 1, out szPath)) return 0;

            int ret = _StepExportCmd.ExportStepSolid(
                new ObjectId(new IntPtr(eName.e0)),
                szPath);

            // Forces a full garbage collection and waits for pending finalizers, so objects
            // released during the export are finalized before LISP continues.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return ret;
        }

        #endregion Export

        #region Spacer
        [LispFunction("ath_spacer_dial")]
        public int SpacerDial(ResultBuffer lispArgs)
        {
            if (_SpacerEditCmd == null)
            {
                _SpacerEditCmd = new SpacerEditCmd(AthCommandsPlugin.App);
            }
            bool allowInteraction = true;
            TypedValue[] args = lispArgs?.AsArray();
            if (args != null && args.Length > 1)
            {
                // Convert.ToInt32 needs a numeric value or a numeric string here; other types
                // throw.
                allowInteraction = Convert.ToInt32(args[1].Value) == 0;
            }
            ((SpacerEditCmd)_SpacerEditCmd).AllowInteraction = allowInteraction;

            ((SpacerEditCmd)_SpacerEditCmd).EditMode = (Main.cfgGet(new object[] { "*HZ_KLOTZ*", "ORIG" }) != null);
            return _SpacerEditCmd.Run(null);
        }
        #endregion Spacer
        #region Insulation
        [LispFunction("ath_dm_dial")]
        public int InsulationDial(ResultBuffer lispArgs)
        {
            bool allowInteraction = true;
            TypedValue[] args = lispArgs?.AsArray();
            if (args != null && args.Length > 1)
            {
                allowInteraction = Convert.ToInt32(args[1].Value) == 0;
            }

            if (_InsulationEditCmd == null)
            {
                _InsulationEditCmd = new InsulationEditCmd(AthCommandsPlugin.App);
            }
            ((InsulationEditCmd)_InsulationEditCmd).AllowInteraction = allowInteraction;

            ((InsulationEditCmd)_InsulationEditCmd).EditMode = (Main.cfgGet(new object[] { "*HZ_DM*", "ORIG" }) != null);
            return _InsulationEditCmd.Run(null);
        }
        #endregion Insulation
        #region Membrane
        [LispFunction("ath_fo_dial")]
        public int MembraneDial(ResultBuffer lispArgs)
        {
            bool allowInteraction = true;
            TypedValue[] args = lispArgs?.AsArray();
            if (args != null && args.Length > 1)
            {
                allowInteraction = Convert.ToInt32(args[1].Value) == 0;
            }

            if (_MembraneEditCmd == null)
            {
                _MembraneEditCmd = new MembraneEditCmd(AthCommandsPlugin.App);
            }
            ((MembraneEditCmd)_MembraneEditCmd).AllowInteraction = allowInteraction;

            ((MembraneEditCmd)_MembraneEditCmd).EditMode = (Main.cfgGet(new object[] { "*HZ_FOLIE*", "ORIG" }) != null);
            return _MembraneEditCmd.Run(null);
        }
        #endregion Membrane
        #region Gasket
        [LispFunction("ath_di_dial")]
        public int GasketDial(ResultBuffer lispArgs)
        {
            bool allowInteraction = true;
            TypedValue[] args = lispArgs?.AsArray();
            if (args != null && args.Length > 1)
            {
                allowInteraction = Convert.ToInt32(args[1].Value) == 0;
            }

            if (_GasketEditCmd == null)
            {
                _GasketEditCmd = new GasketEditCmd(AthCommandsPlugin.App);
            }
            ((GasketEditCmd)_GasketEditCmd).AllowInteraction = allowInteraction;

            ((GasketEditCmd)_GasketEditCmd).EditMode = (Main.cfgGet(new object[] { "*HZ_DICHT*", "ORIG" }) != null);
            return _GasketEditCmd.Run(null);
        }
        #endregion Gasket
        #region Seal
        [LispFunction("ath_si_dial")]
        public int SealDial(ResultBuffer lispArgs)
        {
            bool allowInteraction = true;
            TypedValue[] args = lispArgs?.AsArray();
            if (args != null && args.Length > 1)
            {
                allowInteraction = Convert.ToInt32(args[1].Value) == 0;
            }

            if (_SealEditCmd == null)
            {
                _SealEditCmd = new SealEditCmd(AthCommandsPlugin.App);
            }
            ((SealEditCmd)_SealEditCmd).AllowInteraction = allowInteraction;

            ((SealEditCmd)_SealEditCmd).EditMode = (Main.cfgGet(new object[] { "*HZ_SILIKON*", "ORIG" }) != null);
            return _SealEditCmd.Run(null);
        }
        #endregion Seal

        #region Leader
        /// <summary>
        /// The leader command is created on the first call and reused afterwards.
        /// </summary>
        [LispFunction("ath_ldr_dial")]
        public int LeaderDial(ResultBuffer lispArgs)
        {
            if (_LeaderCmd == null)
            {
                _LeaderCmd = new LeaderCmd(AthCommandsPlugin.App);
            }
            return _LeaderCmd.Run(null);
        }

        #endregion

        [LispFunction("ath_ifc_import")]
        public int IfcImport(ResultBuffer lispArgs)
        {
            return _IfcImportCmd.Run(null);
        }
        /// <summary>
        /// Auxiliary command to initiate the layers required for adding Normal Profiles and the new feature of extracting Block objects from the block library.  
        /// Invoke this command after restarting the CAD machine in a new session. The command will restore the layers for both Normal Profiles and Block Library.
        /// </summary>
        [CommandMethod("ATH_NORM_BLK_LIB2")]
        public void NormBlkLib()
        {
            _NormBlkLib.Run(null);
        }
        /// <summary>
        /// Restores only the layers, without running the library command, using the instance it
        /// shares with ATH_NORM_BLK_LIB2.
        /// </summary>
        [CommandMethod("ATH_NORM_BLK_LIB2_INIT")]
        public void NormBlkLibInitialize()
        {
            _NormBlkLib.InitializeLayers();
        }

        #region E-Jot

        /// <summary>
        /// Goes through the tree of the Norm EJots and collects the values for PNr-Bez (Position Number Designation).
        /// </summary>
        [LispFunction("ath_ejot_test")]
        public int EJotTest(ResultBuffer lispArgs)
        {
            List<string> usedPosNr = new List<string>();
            DataItem item = Main.cfgGet("*ATH_PROD_ORDER*").get(new object[] { "DIN", "NRM_EJOT" });
            object[] keys = null;
            // getKeyList returns false at any level that has no keys, and that branch is simply
            // skipped.
            if (item.getKeyList(ref keys)) 
            {
                foreach (object key in keys)
                {
                    DataItem norm = item.get(key);
                    object[] singlenorms = null;
                    if (norm.getKeyList(ref singlenorms))
                    {
                        foreach (object singlenorm in singlenorms)
                        {
                            DataItem derivative = norm.get(singlenorm).get("");

                            object[] derivatives = null;
                            if (derivative.getKeyList(ref derivatives))
                            {
                                foreach (object deritem in derivatives)
                                {
                                    DataItem articles = derivative.get(deritem);

                                    object[] articlelist = null;
                                    if(articles.getKeyList(ref articlelist))
                                    {
                                        foreach(object article in articlelist)
                                        {
                                            DataItem articleInfos = articles.get(article);
                                            string suffix = "";
                                            if (articleInfos.get("-", ref suffix))
                                            {
                                                if (!usedPosNr.Contains(suffix))
                                                {
                                                    usedPosNr.Add(suffix);
                                                }
                                            }

                                        }
                                    }

                                }
                            }

                        }
                    }
                }

            }
            return 0;
        }
        #endregion E-Jot
        /// <summary>
        /// Returns the first argument as a string, or null when there are no arguments or the first
        /// one is not a string.
        /// </summary>
        private static string GetHelpTopic(ResultBuffer lispArgs)
        {
            var args = lispArgs?.AsArray();
            if (args == null || args.Length == 0)
            {
                return null;
            }

            return args[0].Value as string;
        }
    }
}
