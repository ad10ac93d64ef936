/*
 * Generic edit dialog for an object definition: the two view types come in as type arguments, and
 * each subclass supplies the view model through CreateVM. Run reads the definition stored under
 * the object type, passes the interaction and edit flags to the view model, initializes an
 * attribute manager for that type, and shows the dialog modally. The definition is written back
 * only when the user accepts. Window position, size and the two column widths are restored from
 * the application settings when the window is built and saved again after every run; the window
 * itself is reused until the country code changes.
 */
using System.Windows.Controls;
using AplDictColVM;
using Ath_CSharp;
using Ath_CSharp.CPL.Views;
using Ath_CSharp.Data;
using Ath_CSharp.Resources.Styles;
using Ath_CSharp.Views;
using Autodesk.AutoCAD.DatabaseServices;
using CPL;
using NetBase.Utilities;
using PLATIUM.Model;
using PLATIUM.Model.Application;
using PLATIUM.Model.Data.Objects;
using PLATIUM.ViewModels.CommandVMs;
using PLATIUM.ViewModels.Core;
using PLATIUM.Views.CommandViews;
using PLATIUM.Views.ObjectParamsViews;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Cpl_Net;
using PLATIUM.Views.GraphView;
using Path = System.IO.Path;
using static PLATIUM.Model.Application.ApplicationSettings;

namespace RalvoNor.Commands
{
	/// <summary>
	/// Command class to show the properties dialog for editing an object.
	/// </summary>
	internal abstract class ObjectEditCmd<ParamView, PlatformParamView> : ICommand
		where ParamView : UserControl, new()
		where PlatformParamView : UserControl, new()
	{
		private bool _Active = false;
		private readonly string _ObjType;
		private WindowProperties _WinProps;
		private readonly ApplicationSettings _AppSettings;

		protected abstract EditObjectVM CreateVM(DefinitionObject definitionObject);

		public bool Active()
		{
			return this._Active;
		}

		/// <summary>
		/// Gets or sets whether or not interaction is allowed; passed on to the view model.
		/// </summary>
		internal bool AllowInteraction { get; set; }

		/// <summary>
		/// Gets or sets whether or not the editing mode is enabled or disabled.
		/// </summary>
		internal bool EditMode { get; set; }
		protected ObjectEditCmd(IApplication app, string objType)
		{
			_ObjType = objType;
			if (app != null)
				_AppSettings = app.Settings;
		}

		/// <summary>
		/// Show the dialog and process the result.
		/// </summary>
		/// <param name="helpTopic">working directory file name for help text</param>
		/// <returns>the dialog result</returns>
		public int Run(string helpTopic = null)
		{
			this._Active = true;

			string countryCode = "";
			Cpl_Net.Main.cfgGet("_COUNTRY",
				ref countryCode);

			PLATIUM.Views.CommandViews.CommandView._ObjType = _ObjType;
			if (_WinProps == null
			 || _WinProps.CountryCode != countryCode)
			{
				AthenaStyles styles = new();
				SubmitView footer = new SubmitView();
				// The same styles instance is merged into the parameter view here and into the
				// outer view below.
				var view = new EditObjectView(
					new EditObjectToolBar(),
					new ParamView
					{
						Resources =
						{
							MergedDictionaries =
							{
								styles
							}
						}
					},
					new PlatformParamView(),
					footer);
				view.Resources.MergedDictionaries.Add(styles);
				_WinProps = new WindowProperties(view,
					() => footer.FocusOkButton(),
					countryCode);
				var editViewSettings = this._AppSettings?.ReadEditViewSettings(_ObjType);
				_WinProps.Left = editViewSettings?.Left ?? _WinProps.Left;
				_WinProps.Top = editViewSettings?.Top ?? _WinProps.Top;
				_WinProps.Width = editViewSettings?.Width ?? _WinProps.Width;
				_WinProps.Height = editViewSettings?.Height ?? _WinProps.Height;

				// Saved widths are restored as star sizes, which act as relative weights: stored
				// values 1 and 3 make the second of two star columns three times as wide as the
				// first.
				if (editViewSettings?.GDXColumnWidth != null)
					view.GDXColumnWidth =
						new System.Windows.GridLength(editViewSettings.GDXColumnWidth.Value,
							System.Windows.GridUnitType.Star);
				if (editViewSettings?.PropsColumnWidth != null)
					view.PropsColumnWidth =
						new System.Windows.GridLength(editViewSettings.PropsColumnWidth.Value,
							System.Windows.GridUnitType.Star);
			}

			var definitionObject = Factory.ReadDefinition(_ObjType);
			// Create and show the dialog
			var viewModel = this.CreateVM(definitionObject);

			viewModel.AllowInteraction = this.AllowInteraction;
			viewModel.EditMode = this.EditMode;

			// Initialized for this object type and disposed again before the dialog is shown.
			using (var am = new AttributeMgr(_ObjType))
			{
				am.init();
			}

			int result = viewModel.ShowModalWindow(_WinProps);

			// Cleared before the write-back, so Active is already false while the definition is
			// written.
			this._Active = false;

			if (result == (int)CommandVM.ResultTypes.Accepted)
				Factory.WriteDefinition(viewModel.DataObject);

			if (this._AppSettings != null)
			{
				// Column widths are saved only when the window's view is an EditObjectView; the
				// star values are cast to int, so 1.5 is stored as 1.
				var wSettings = new WindowSettings((int)this._WinProps.Left, (int)this._WinProps.Top, (int)this._WinProps.Width, (int)this._WinProps.Height);

				if (this._WinProps.View is PLATIUM.Views.CommandViews.EditObjectView editObjectView)
				{
					wSettings = new EditViewSettings((int)this._WinProps.Left, (int)this._WinProps.Top, (int)this._WinProps.Width, (int)this._WinProps.Height, (int)editObjectView.GDXColumnWidth.Value, (int)editObjectView.PropsColumnWidth.Value);
				}

				// Saved under the object type, the same key used to read the settings when the
				// window is built.
				this._AppSettings.WriteWindowSettings(_ObjType, wSettings);
			}

			return result;
		}
	}
}
