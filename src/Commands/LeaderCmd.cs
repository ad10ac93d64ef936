/*
 * Runs the leader dialog for the object type "LDR" and remembers its window geometry between runs.
 * The window is rebuilt only when it does not exist yet or the configured country code has
 * changed, and it then takes position and size from the saved window settings where present. After
 * the modal dialog closes, whatever its result, the current geometry is written back to the
 * application settings.
 */
using Ath_CSharp;
using Ath_CSharp.CPL.Views;
using Ath_CSharp.Data;
using Ath_CSharp.Resources.Styles;
using Ath_CSharp.VMs;
using Ath_CSharp.Views;
using CPL;
using NetBase.Utilities;
using NetBase.VMs;
using PLATIUM.Model;
using PLATIUM.Model.Application;
using PLATIUM.Model.Data.Objects;
using PLATIUM.Views.CommandViews;
using PLATIUM.Views.GraphView;
using static PLATIUM.Model.Application.ApplicationSettings;

namespace RalvoNor.Commands
{
	/// <summary>
	/// Sub command to create a leader.
	/// </summary>
	internal class LeaderCmd : ICommand
	{
		private bool _Active = false;
		private const string _ObjType = "LDR";
		private WindowProperties _WinProps;
		/// <summary>
		/// Null when the command is built without an application; then settings are neither read
		/// nor written.
		/// </summary>
		private readonly ApplicationSettings _AppSettings;

		public bool Active()
		{
			return this._Active;
		}

		internal LeaderCmd(IApplication app)
		{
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
			Cpl_Net.Main.cfgGet("_COUNTRY", ref countryCode);

			// A static shared by all command views; every run sets it to this command's type
			// before the dialog is shown.
			PLATIUM.Views.CommandViews.CommandView._ObjType = _ObjType;
			if (_WinProps == null
			 || _WinProps.CountryCode != countryCode)
			{
				_WinProps = new WindowProperties(new LeaderView2(), null, countryCode);
				var windowSettings = this._AppSettings?.ReadWindowSettings(_ObjType);
				// Each value falls back to the new window's own default when no saved setting
				// exists.
				_WinProps.Left = windowSettings?.Left ?? _WinProps.Left;
				_WinProps.Top = windowSettings?.Top ?? _WinProps.Top;
				_WinProps.Width = windowSettings?.Width ?? _WinProps.Width;
				_WinProps.Height = windowSettings?.Height ?? _WinProps.Height;
			}

			int result = new Leader2VM(Factory.ReadDefinition(_ObjType) as AthLeaderDefinition).ShowModalWindow(_WinProps);

			this._Active = false;

			if (this._AppSettings != null)
			{
				WindowSettings s = new WindowSettings(
						(int)this._WinProps.Left,
						(int)this._WinProps.Top,
						(int)this._WinProps.Width,
						(int)this._WinProps.Height);
				this._AppSettings.WriteWindowSettings(_ObjType, s);
			}

			return result;
		}
	}
}
