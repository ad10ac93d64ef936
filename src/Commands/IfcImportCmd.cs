/*
 * Shows the IFC import dialog and, when it is accepted, opens the exported drawing file once the
 * running Lisp evaluation has ended. The window is built once and rebuilt only when it is missing
 * or the configured country code has changed. The view model is static and so shared by every
 * instance of the command. Opening the file is deferred through a one-shot LispEnded handler that
 * detaches itself before opening.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Cpl_Net;
using Ath_CSharp.CPL.Views;
using Ath_CSharp.Resources.Styles;
using CPL;
using NetBase.Utilities;
using RalvoNor.Helpers;
using RalvoNor.VMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.Views.CommandViews;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RalvoNor.Commands
{
	internal class IfcImportCmd : ICommand
	{
		private bool _Active = false;
		private string _ExportFullFileName = string.Empty;
		private static IfcImportAcadVM _VM = null;
		private WindowProperties _Window;

		public bool Active()
		{
			return _Active;
		}

		public int Run(string helpTopic = null)
		{
			_Active = true;

			string countryCode = "";
			Cpl_Net.Main.cfgGet("_COUNTRY",
				ref countryCode);
			if (_Window == null
			 || _Window.CountryCode != countryCode)
			{
				AthenaStyles styles = new();
				SubmitView footer = new SubmitView();
				var view = new CommandDialogView(
					new IfcImportView
					{
						Resources =
						{
							MergedDictionaries =
							{
								styles
							}
						}
					},
					footer);
				view.Resources.MergedDictionaries.Add(styles);
				_Window = new WindowProperties(view,
					() => footer.FocusOkButton(),
					countryCode);
			}

			var reader = new PLATIUM.GeometryModel.Reader.Impl.IfcReader();
			var entityGenerator = new EntityGenerator();
			// Created only on the first run; later runs reuse it with the reader and generator it
			// got then.
			if (_VM == null)
				_VM = new IfcImportAcadVM(
					reader,
					entityGenerator);
			var retVal = _VM.ShowModalWindow(_Window);
			if (retVal == (int)CommandVM.ResultTypes.Accepted)
			{
				_ExportFullFileName = _VM.ExportFullFileName;
				Application.DocumentManager.MdiActiveDocument.LispEnded += LispEnded;
			}
			_Active = false;
			return retVal;
		}

		private void LispEnded(object sender, EventArgs e)
		{
			// Detached first, so the handler runs once per accepted import.
			Application.DocumentManager.MdiActiveDocument.LispEnded -= LispEnded;
			Application.DocumentManager.Open(_ExportFullFileName, false);
		}
	}
}
