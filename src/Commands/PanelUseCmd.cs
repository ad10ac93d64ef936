/*
 * Applies a library panel: the base command handles the selection, and ExecuteUseMode stores the
 * chosen use mode under *PANEL_EDIT* 3D_MODE and the selected definition under *RESTORE* BGR.
 */
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;

namespace RalvoNor.Commands
{
    internal class PanelUseCmd : ObjUseCmd
    {
        public PanelUseCmd()
        {
            this.WindowTitle = new Cpl_Net.Message("ATH_DCL_BLCH_144", "Füllung anwenden");
        }

        protected override LibraryObjectType ObjectType => LibraryObjectType.Panel;

        protected override void ExecuteUseMode(UseModeType useModeType, Cpl_Net.Ename selectedDefinitionId, PLATIUM.ViewModels.GdxFolder.ViewDirection selectedViewDirection, PLATIUM.ViewModels.GdxFolder.ViewType selectedViewMode)
        {
            var mode3DPanel = UseModeToString(useModeType);
            Cpl_Net.Main.cfgSet(new[] { "*PANEL_EDIT*", "3D_MODE" }, mode3DPanel);
            Cpl_Net.Main.cfgSet(new[] { "*RESTORE*", "BGR" }, selectedDefinitionId);
        }

        /// <summary>
        /// Maps each of the five use modes to its upper-case keyword; any other value throws
        /// ArgumentException before ExecuteUseMode writes either key.
        /// </summary>
        private string UseModeToString(UseModeType mode)
        {
            switch (mode)
            {
                case UseModeType.New:
                    return "NEW";

                case UseModeType.Detach:
                    return "DETACH";

                case UseModeType.Attach:
                    return "ATTACH";

                case UseModeType.Update:
                    return "UPDATE";

                case UseModeType.Insert:
                    return "INSERT";

                default:
                    throw new System.ArgumentException("invalid use mode");
            }
        }
    }
}
