/*
 * Applies a selected BGR library definition in one of three modes: as a block by calling the LISP
 * function ath_bgr_update with the definition's ObjectId, as a solid, or as a projection using the
 * chosen view direction and a perspective flag.
 */
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;
using NetCommands;
using RalvoNor.Helpers;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using RalvoNor.Model.Libs;

namespace RalvoNor.Commands
{
    internal class BgrUseCmd : ObjUseCmd
    {
        public BgrUseCmd()
        {
            WindowTitle = new Message("ATH_DCL_BLCH_184", "Baugruppe anwenden");
        }

        protected override LibraryObjectType ObjectType => LibraryObjectType.BGR;

        /// <summary>
        /// Mode types other than the three handled ones do nothing; sqlCond is passed unchanged to
        /// the solid and projection calls.
        /// </summary>
        protected override void ExecuteUseMode(UseModeType useModeType, Ename selectedDefinitionId, ViewDirection selectedViewDirection, ViewType selectedViewMode)
        {
            string sqlCond = "~\\~_BGR_USE";
            var ename = selectedDefinitionId;
            if (useModeType == UseModeType.ObjBlock)
            {
                //We need to call lisp directy 
                ResultBuffer lispArgsRb = new ResultBuffer();
                int lispResult = 0;
                lispArgsRb.Add(new TypedValue((int)LispDataType.Text, "ath_bgr_update"));
                var definitionObjectId = ename.ToObjectId();
                lispArgsRb.Add(new TypedValue((int)LispDataType.ObjectId, definitionObjectId));

                // The argument buffer is disposed right after the call; the returned buffer is
                // disposed only when the call reported RTNORM and returned a value, and either way
                // the method ends here.
                var rval = LispCaller.InvokeLisp(lispArgsRb, ref lispResult);
                lispArgsRb.Dispose();
                if (lispResult == (int)RTYPE.RTNORM && rval != null)
                {
                    rval.Dispose();
                    return;
                }

            }
            else if (useModeType == UseModeType.ObjSolid)
            {
                Ath_Net.LspFcn.BgrSolid(ename, sqlCond);
            }
            else if (useModeType == UseModeType.ObjProjection)
            {
                // Only ViewType.Perspective sets the flag; every other view mode passes false.
                bool glPerspective = selectedViewMode == ViewType.Perspective;
                
                Ath_Net.LspFcn.BgrProjection(ename, LibObjectPreviewFactory.GetViewParmString(selectedViewDirection) , glPerspective, sqlCond);
            }
        }
    }
}
