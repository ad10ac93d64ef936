using System;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Cpl_Net;
using Message = Cpl_Net.Message;

namespace RalvoNor.Commands
{
	/// <summary>
	/// Wall variant of the library use command; like the element variant it hands the chosen mode
	/// and the imported definition to the configuration.
	/// </summary>
	internal class WallUseCmd : ObjUseCmd
	{
		public WallUseCmd()
		{
			base.WindowTitle = new Message("ATH_WALL_USE", "Wand anwenden");
		}

		protected override LibraryObjectType ObjectType
		{
			get { return LibraryObjectType.Wall; }
		}

		protected override void ExecuteUseMode(
			UseModeType useModeType,
			Ename selectedDefinitionId,
			PLATIUM.ViewModels.GdxFolder.ViewDirection selectedViewDirection,
			PLATIUM.ViewModels.GdxFolder.ViewType selectedViewMode
		)
		{
			// The mode text goes under WALL_USE/3D_MODE and the definition id under RESTORE/BGR.
			string mode3D = UseModeToString(useModeType);
			Cpl_Net.Main.cfgSet(new[] { "*WALL_USE*", "3D_MODE" }, mode3D);

			Cpl_Net.Main.cfgSet(new[] { "*RESTORE*", "BGR" }, selectedDefinitionId);
		}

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
			}

			throw new ArgumentException("invalid use mode");
		}
	}
}
