/*
 * Opens the standard block library dialog after making sure the active drawing has the layers "1"
 * to "4". The block configuration is read afresh on every run. The dialog window is kept between
 * runs and rebuilt only when it is missing or the country code has changed.
 */
using Ath_CSharp.CPL.Views;
using Ath_CSharp.Resources.Styles;
using RalvoNor.VMs;
using CPL;
using Cpl_Net;
using NetBase.Utilities;
using NetBase.VMs;
using PLATIUM.Model.Libraries.BlockLibrary;
using PLATIUM.Views.CommandViews;

namespace RalvoNor.Commands
{
	internal class NormBlkLibCmd : ICommand
	{
		internal const string Name = "ATH_NORM_BLK_LIB2";
		private bool _Active = false;
		private WindowProperties _WindowProps;

		public bool Active()
		{
			return _Active;
		}

		public void InitializeLayers()
		{
			// The block library's contours are picked on the layers "1" to "4" (the block selection
			// filter of ACADScene), so the drawing gets those of them it lacks.
			var db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
			using (var tr = db.TransactionManager.StartTransaction())
			{
				// Opened for write because missing layers are added within this transaction, which
				// is committed once after the loop.
				var layers = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
				foreach (string name in new[] { "1", "2", "3", "4" })
				{
					// Existing layers are left untouched, so repeated runs add nothing.
					if (layers.Has(name))
						continue;
					var layer = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord { Name = name };
					layers.Add(layer);
					// Registers the new record so the transaction owns it and commits it together
					// with the table change.
					tr.AddNewlyCreatedDBObject(layer, true);
				}
				tr.Commit();
			}
		}

		public int Run(string helpTopic = null)
		{
			_Active = true;

			InitializeLayers();

			string countryCode = "";
			Cpl_Net.Main.cfgGet("_COUNTRY",
				ref countryCode);

			if (_WindowProps == null
			 || _WindowProps.CountryCode != countryCode)
			{
				SubmitView footer = new ();
				var view = new CommandDialogView(
					new NormBlkLibView(),
					footer);
				_WindowProps = new WindowProperties(view,
					() => footer.FocusOkButton(),
					countryCode);
			}

			BlockLibrary blockLibrary = new BlockLibrary();
			blockLibrary.ReadBlocksCfg();

			int retVal = new NormBlkLibAcadVM(blockLibrary).ShowModalWindow(_WindowProps);
			_Active = false;
			return retVal;
		}
	}
}
