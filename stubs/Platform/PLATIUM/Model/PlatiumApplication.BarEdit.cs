// Stands in for the platform's application base: the application interface and its parametric profile library.
using PLATIUM.Model.Definitions;

namespace PLATIUM.Model.Application
{
    public abstract partial class PlatiumApplication : PLATIUM.Model.IApplication
    {
        private ParametricProfileLibrary _CurrentParametricProfileLib;

        /// <summary>The parametric profiles under the application's data folder.</summary>
        public virtual ParametricProfileLibrary CurrentParametricProfileLib
        {
            get
            {
                if (_CurrentParametricProfileLib == null)
                {
                    _CurrentParametricProfileLib = new ParametricProfileLibrary(System.IO.Path.Combine(Settings.DataFolder ?? string.Empty, "ParametricProfiles"));
                }
                return _CurrentParametricProfileLib;
            }
        }
    }
}
