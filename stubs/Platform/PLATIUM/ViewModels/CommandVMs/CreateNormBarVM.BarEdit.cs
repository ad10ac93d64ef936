// Stands in for the platform's norm profile dialog model: a material, a norm profile of it, and the profile's properties.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PLATIUM.Model;
using PLATIUM.Model.Data.Objects.HVac;
using PLATIUM.Model.Definitions.Properties;
using PLATIUM.Model.Geometry;
using PLATIUM.ViewModels.Persistence;

namespace PLATIUM.ViewModels.CommandVMs.NormProfileVMs
{
    public partial class CreateNormBarVM : PLATIUM.ViewModels.Core.CommandVM
    {
        private const string _Owner = nameof(CreateNormBarVM);

        /// <summary>Starts on the profile accepted last, when one is remembered.</summary>
        public CreateNormBarVM(IApplication app, object parent, object source)
        {
            Application = app;
            Source = source;
            Materials = Material.Norm;
            Dictionary<string, string> remembered = PersistentPropertyManager.Read(_Owner);
            remembered.TryGetValue(nameof(SelectedMaterial), out string material);
            remembered.TryGetValue(nameof(SelectedProfiles), out string series);
            remembered.TryGetValue(nameof(SelectedProfile), out string profile);
            SelectedMaterial = Materials.FirstOrDefault(m => m.Name == material) ?? Materials.First();
            SelectedProfiles = ProfileSeries.FirstOrDefault(p => p.Name == series);
            SelectedProfile = profile;
            CmdOk = new Ath_CSharp.RelayCommand(_ => Accept(), new System.Predicate<object>[] { _ => SelectedProfiles != null && SelectedProfile != null });
            CmdCancel = new Ath_CSharp.RelayCommand(_ => CompleteAction?.Invoke(0));
        }

        public IApplication Application { get; }

        /// <summary>The element the dialog was opened on, if any.</summary>
        public object Source { get; }

        public IList<Material> Materials { get; }

        public Material SelectedMaterial { get; set; }

        /// <summary>The norm series available in the selected material.</summary>
        public IList<MaterialProfiles> ProfileSeries => MaterialProfiles.Norm.Where(p => p.MaterialName == SelectedMaterial?.Name).ToList();

        public MaterialProfiles SelectedProfiles { get; set; }

        public string SelectedProfile { get; set; }

        /// <summary>The properties of the accepted profile.</summary>
        public ProfileProperties Result { get; private set; }

        public ICommand CmdOk { get; }
        public ICommand CmdCancel { get; }

        /// <summary>The properties of a profile in a material; by default derived from its norm designation.</summary>
        protected virtual ProfileProperties GetProfileProperties(MaterialProfiles profiles, Material material)
        {
            return ProfileProperties.FromDesignation(SelectedProfile, material);
        }

        /// <summary>Takes the host's properties of the chosen profile, or the norm's when the host gives none, remembers the profile and closes with 1.</summary>
        public void Accept()
        {
            if (SelectedProfiles == null || !SelectedProfiles.Sizes.Contains(SelectedProfile))
            {
                return;
            }
            Result = GetProfileProperties(SelectedProfiles, SelectedMaterial) ?? ProfileProperties.FromDesignation(SelectedProfile, SelectedMaterial);
            PersistentPropertyManager.Write(_Owner, new Dictionary<string, string>
            {
                { nameof(SelectedMaterial), SelectedMaterial?.Name },
                { nameof(SelectedProfiles), SelectedProfiles.Name },
                { nameof(SelectedProfile), SelectedProfile },
            });
            CompleteAction?.Invoke(1);
        }
    }
}
