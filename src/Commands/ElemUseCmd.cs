/*
 * Supplies the element-specific part of the library use command: the base class runs the dialog,
 * and once it is accepted this class writes the chosen use mode and the imported definition id
 * into the configuration store under fixed key paths.
 */
using System;
using Ath_CSharp.Data;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.Libraries;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Cpl_Net;
using Message = Cpl_Net.Message;

namespace RalvoNor.Commands
{
	internal class ElemUseCmd : ObjUseCmd
	{
		public ElemUseCmd()
		{
			base.WindowTitle = new Message("ATH_BIM_046", "Element anwenden");
		}

		protected override LibraryObjectType ObjectType
		{
			get { return LibraryObjectType.Element; }
		}

		protected override void ExecuteUseMode(
			UseModeType useModeType,
			Ename selectedDefinitionId,
			PLATIUM.ViewModels.GdxFolder.ViewDirection selectedViewDirection,
			PLATIUM.ViewModels.GdxFolder.ViewType selectedViewMode
		)
		{
			// Unknown modes throw ArgumentException here, before either configuration value is
			// written.
			string mode3D = UseModeToString(useModeType);
			Cpl_Net.Main.cfgSet(new[] { "*ELEM_USE*", "3D_MODE" }, mode3D);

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
