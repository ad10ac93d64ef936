// Stands in for the platform's parametric profile dialog model: a profile's parameters stored into the library.
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Input;
using PLATIUM.Model;
using PLATIUM.Model.Definitions;
using PLATIUM.ViewModels.Persistence;

namespace PLATIUM.ViewModels.CommandVMs.ParametricProfiles
{
    public partial class CreateParametricProfileVM : PLATIUM.ViewModels.Core.CommandVM
    {
        private const string _Owner = nameof(CreateParametricProfileVM);

        public CreateParametricProfileVM(IApplication app, IElementRef current, object parent, ParametricProfileLibrary library)
        {
            Application = app;
            Current = current;
            Library = library;
            Dictionary<string, string> remembered = PersistentPropertyManager.Read(_Owner);
            Name = remembered.TryGetValue(nameof(Name), out string name) ? name : "Profile";
            Width = Remembered(remembered, nameof(Width), 50.0);
            Height = Remembered(remembered, nameof(Height), 30.0);
            Thickness = Remembered(remembered, nameof(Thickness), 2.0);
            CmdOk = new Ath_CSharp.RelayCommand(_ => Accept(), new System.Predicate<object>[] { _ => IsValid });
            CmdCancel = new Ath_CSharp.RelayCommand(_ => CompleteAction?.Invoke(0));
        }

        public IApplication Application { get; }
        public IElementRef Current { get; }
        public ParametricProfileLibrary Library { get; }

        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Thickness { get; set; }

        /// <summary>A profile needs a name, positive sizes and a wall thinner than half of each side.</summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(Name) && Width > 0 && Height > 0 && Thickness > 0
            && 2 * Thickness < Width && 2 * Thickness < Height;

        public ICommand CmdOk { get; }
        public ICommand CmdCancel { get; }

        /// <summary>Stores the profile in the library, remembers the values and closes with 1.</summary>
        public void Accept()
        {
            if (!IsValid)
            {
                return;
            }
            var parameters = new Dictionary<string, double>
            {
                { nameof(Width), Width },
                { nameof(Height), Height },
                { nameof(Thickness), Thickness },
            };
            Library?.Save(Name, parameters);
            var remembered = new Dictionary<string, string> { { nameof(Name), Name } };
            foreach (var p in parameters)
            {
                remembered[p.Key] = p.Value.ToString(CultureInfo.InvariantCulture);
            }
            PersistentPropertyManager.Write(_Owner, remembered);
            CompleteAction?.Invoke(1);
        }

        private static double Remembered(Dictionary<string, string> values, string key, double defaultValue)
        {
            return values.TryGetValue(key, out string s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : defaultValue;
        }
    }
}
