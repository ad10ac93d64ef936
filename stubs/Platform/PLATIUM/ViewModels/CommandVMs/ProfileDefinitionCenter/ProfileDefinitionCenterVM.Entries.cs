// Stands in for the platform's profile definition centre view model: the library, the settings and the cut classes offered.
using System.Collections.Generic;
using System.Linq;
using NetBase.Model.General;
using PLATIUM.Model.Application;
using PLATIUM.Model.Libraries;

namespace PLATIUM.ViewModels.CommandVMs.ProfileDefinitionCenter
{
    public partial class ProfileDefinitionCenterVM : PLATIUM.ViewModels.Core.CommandVM
    {
        public ProfileDefinitionCenterVM(BarDefLibrary library, object selectedDefinition, object platformFunctionality,
            ApplicationSettings settings, IEnumerable<CutClass> cutClasses, bool readOnly, bool selectMode)
        {
            Library = library;
            SelectedDefinition = selectedDefinition;
            Settings = settings;
            CutClasses = cutClasses?.ToList() ?? new List<CutClass>();
            IsReadOnly = readOnly;
            IsSelectMode = selectMode;
        }

        public BarDefLibrary Library { get; }
        public object SelectedDefinition { get; }
        public ApplicationSettings Settings { get; }
        public IList<CutClass> CutClasses { get; }
        public bool IsReadOnly { get; }
        public bool IsSelectMode { get; }
    }
}
