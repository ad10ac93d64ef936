/*
 * Applies a library section as a free region: New creates one through RegionNew, and Update calls
 * the Lisp function ath_region_upd on the selected entity. Other use modes do nothing.
 */
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using NetCommands;
using PLATIUM.ViewModels.GdxFolder;

namespace RalvoNor.Commands
{
    internal class RegionUseCmd : ObjUseCmd
    {
        public RegionUseCmd()
        {
            this.WindowTitle = new Cpl_Net.Message("ATH_OBJ_146", "Freies Halbzeug anwenden");
        }

        protected override LibraryObjectType ObjectType => LibraryObjectType.Section;

        protected override void ExecuteUseMode
            (
                UseModeType useModeType, 
                Cpl_Net.Ename selectedDefinitionId, 
                ViewDirection selectedViewDirection, 
                PLATIUM.ViewModels.GdxFolder.ViewType selectedViewMode
            )
        {
            switch (useModeType)
            {
                case UseModeType.New:
                    var cfgName = "~\\~_REGION_USE";
                    Cpl_Net.Ename definition = selectedDefinitionId;
                    // The view direction is turned into an integer by the preview factory helper
                    // and passed together with a fixed configuration name.
                    var viewParm = Model.Libs.LibObjectPreviewFactory.GetViewParmInt(selectedViewDirection);
                    Ath_Net.LspFcn.RegionNew(definition, viewParm, cfgName);
                    break;
                case UseModeType.Update:
                    ResultBuffer arg = new ResultBuffer();
                    int lispErrorCode = 0;
                    Cpl_Net.Ename entity = selectedDefinitionId;
                    // The Lisp argument list holds the function name as text, followed by the
                    // entity's ObjectId converted from the Ename.
                    arg.Add(new TypedValue((int)LispDataType.Text, "ath_region_upd"));
                    ObjectId entityId = NetCommands.ACADScene.ToObjectId(entity);
                    arg.Add(new TypedValue((int)LispDataType.ObjectId, entityId));
                    ResultBuffer resultBuffer = Helpers.LispCaller.InvokeLisp(arg, ref lispErrorCode);
                    // The argument buffer is disposed right after the call, before the result is
                    // checked.
                    arg.Dispose();
                    // The returned buffer is disposed only when the error code is RTNORM and a
                    // buffer came back.
                    if (lispErrorCode == (int)Cpl_Net.RTYPE.RTNORM && resultBuffer != null)
                    {
                        resultBuffer.Dispose();
                    }
                    break;
            }
        }


    }
}
