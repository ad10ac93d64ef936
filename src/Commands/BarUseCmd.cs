/*
 * Handles bar definitions for the ObjUseCmd base, which passes in the selected definition and a
 * use mode. Insert, Detatch, Attach and Update each call one Lisp function with the definition's
 * object id through LispCaller. EditParams reads the definition's data file and may call
 * BarCsInsert with a parameter set. Any other mode does nothing.
 */
using Autodesk.AutoCAD.Runtime;
using Ath_CSharp;
using Ath_CSharp.Dialoge;
using Ath_CSharp.Models;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Ath_CSharp.VMs.ObjectPlacementVMs;
using Ath_CSharp.Views;
using Ath_Net;
using CPL;
using Cpl_CSharp;
using Cpl_Net;
using NetBase.VMs;
using PLATIUM.ViewModels.GdxFolder;
using Autodesk.AutoCAD.DatabaseServices;
using NetCommands;
using RalvoNor.Helpers;
using RalvoNor.VMs;

using ViewType = PLATIUM.ViewModels.GdxFolder.ViewType;

namespace RalvoNor.Commands
{
    internal class BarUseCmd:ObjUseCmd
    {
        public BarUseCmd () : base()
        {
            // Localized title with a German default text, set for the base class's window.
            WindowTitle=new Cpl_Net.Message("ATH_DCL_BLCH_143","Stabbaugruppe anwenden");
        }

        /// <summary>
        /// Tells the base class which kind of library object this command works on.
        /// </summary>
        protected override LibraryObjectType ObjectType
        {
            get
            {
                return LibraryObjectType.BarDefinition;
            }
        }

        /// <summary>
        /// The first element of each Lisp call buffer is the function name and the second the
        /// definition's object id.
        /// </summary>
        protected override void ExecuteUseMode (UseModeType useModeType,
                                                Ename       selectedDefinitionId,
                                                ViewDirection selectedViewDirection,
                                                ViewType      selectedViewMode)
        {
            if (UseModeType.Insert==useModeType)
            {
                ResultBuffer toEval=new ResultBuffer();
                int          rc=0;
                
                Ename enBarDef=selectedDefinitionId;
                
                // default insert: ath_st3d_bar_new
                
                toEval.Add( new TypedValue((int)LispDataType.Text,"ath_st3d_bar_new"));
                ObjectId objidBarDef=enBarDef.ToObjectId();
                toEval.Add( new TypedValue((int)LispDataType.ObjectId,objidBarDef));
                // Only the insert call gets a third, nil argument.
                toEval.Add( new TypedValue((int)LispDataType.Nil ) );

                // rc receives the Lisp return code, which is compared with RTNORM below.
                ResultBuffer rslt=LispCaller.InvokeLisp (toEval,ref rc);
                // The argument buffer is disposed as soon as the call returns.
                toEval.Dispose();

                // The result buffer is disposed only when rc is RTNORM and a buffer came back; any
                // other return code leaves it undisposed.
                if (rc==(int)RTYPE.RTNORM && rslt!=null) rslt.Dispose();
                return ;
            }
            else  if (UseModeType.Detatch==useModeType)
            {
                ResultBuffer toEval=new ResultBuffer();
                int          rc=0;

                Ename enBarDef=selectedDefinitionId;

                // default detatch: ath_st3d_bar_detach

                toEval.Add( new TypedValue((int)LispDataType.Text,"ath_st3d_bar_detach"));
                ObjectId objidBarDef=enBarDef.ToObjectId();
                toEval.Add( new TypedValue((int)LispDataType.ObjectId,objidBarDef));

                ResultBuffer rslt=LispCaller.InvokeLisp (toEval,ref rc);
                toEval.Dispose();

                if (rc==(int)RTYPE.RTNORM && rslt!=null) rslt.Dispose();
                return ;
            }
            else  if (UseModeType.Attach==useModeType)
            {
                ResultBuffer toEval=new ResultBuffer();
                int          rc=0;

                Ename enBarDef=selectedDefinitionId;

                // default attach: ath_st3d_bar_attach

                toEval.Add( new TypedValue((int)LispDataType.Text,"ath_st3d_bar_attach"));
                ObjectId objidBarDef=enBarDef.ToObjectId();
                toEval.Add( new TypedValue((int)LispDataType.ObjectId,objidBarDef));

                ResultBuffer rslt=LispCaller.InvokeLisp (toEval,ref rc);
                toEval.Dispose();

                if (rc==(int)RTYPE.RTNORM && rslt!=null) rslt.Dispose();
                return ;
            }
            else if (UseModeType.Update==useModeType)
            {
                // update already attached
                
                ResultBuffer toEval=new ResultBuffer();
                int          rc=0;

                Ename enBarDef=selectedDefinitionId;

                // default update: ath_st3d_bar_upd

                toEval.Add( new TypedValue((int)LispDataType.Text,"ath_st3d_bar_upd"));
                ObjectId objidBarDef=enBarDef.ToObjectId();
                toEval.Add( new TypedValue((int)LispDataType.ObjectId,objidBarDef));

                ResultBuffer rslt=LispCaller.InvokeLisp (toEval,ref rc);
                toEval.Dispose();

                if (rc==(int)RTYPE.RTNORM && rslt!=null) rslt.Dispose();
                return ;
            }
            else if (UseModeType.EditParams==useModeType)
            {
                Ename enBarDef=selectedDefinitionId;

                bool isPlain=false;

                // Opened read-write only to ask bar_parmp whether the definition is plain; the
                // using block closes the file before the defaults are read.
                using (DtaFilePointer dp=DtaFilePointer.open(DtaType.BarDef,DtaFilePointer.kReadWrite,enBarDef) )
                {
                    isPlain=ath.bar_parmp(dp);
                }

                // if it's a plain barDef, then read in last data used ...
                bool hasDefs=isPlain && BarParmDlg.ath_bar_parm_default (enBarDef);

                DataItem parms;

                if (hasDefs)
                {
                    parms=Cpl_Net.Main.cfgGet (new string[] {"*BAR_PARM*",
                                                             "PARM"});
                    if (parms==null) parms=new DataItem();
                }
                else 
                {
                    parms=new DataItem();
                }

                // NO_AXIS is set on every parameter set, stored or new.
                parms.set("NO_AXIS",true);

                // when insert/update have not happened:  need a plain bar to edit.

                if ((!isPlain) | hasDefs )  Ath_Net.LspFcn.BarCsInsert(enBarDef,parms);
                
                return;

            }

        }


    }
}
