/*
 * Opens the modal norm profile dialog on the application wrapper from ParametricProfileCmd and
 * returns the dialog's result. Window properties are kept between runs and rebuilt only when the
 * _COUNTRY setting differs from the cached one.
 */
using CPL;
using Cpl_Net;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.CommandVMs.NormProfileVMs;
using PLATIUM.Views.CommandViews.NormProfileView;
using PLATIUM.Model.Application;
using PLATIUM.Model;
using PLATIUM.Model.Data.Objects.HVac;
using PLATIUM.Model.Geometry;
using PLATIUM.Model.Definitions.Properties;

namespace RalvoNor.Commands
{
    internal class NormProfileCmd : ICommand
    {
        private WindowProperties _Window;
        private bool _Active;

        public bool Active()
        {
            return _Active;
        }

        public int Run(string helpTopic = null)
        {
            this._Active = true;

            string countryCode = "";
            Main.cfgGet("_COUNTRY", ref countryCode);

            // A new view is created on the first run and again each time the country code changes,
            // for example when switching between two countries.
            if (this._Window == null || this._Window.CountryCode != countryCode)
            {
                this._Window = new WindowProperties(new CreateNormBarView(), null, countryCode);
            }

            int result = new CreateNormBarAcadVM(new ParametricProfileCmd.MyApp())
            {
                WindowTitle = Text.DB["TODO_TRANSLATE", "Normprofile"],
            }.ShowModalWindow(this._Window);

            this._Active = false;

            return result;
        }

        /// <summary>
        /// Hands the current object's source to the base view model, or null when there is no
        /// current object.
        /// </summary>
        private class CreateNormBarAcadVM : CreateNormBarVM
        {
            internal CreateNormBarAcadVM(IApplication app)
                : base(app, null, app.CurrentObject?.Source)
            {

            }

            protected override ProfileProperties GetProfileProperties(MaterialProfiles profiles, Material material)
            {
                return null;
            }
        }
    }
}
