// Stands in for the platform's palettes: the form-plate parameter palette (Windows Forms) and the project browser and item property views (WPF).
using System.Collections.Generic;
using System.Windows.Controls;

namespace Ath_CSharp
{
    public static partial class Main
    {
        /// <summary>Configuration key of the country code.</summary>
        public const string _DKCFG_COUNTRY = "_COUNTRY";
    }
}

namespace Ath_CSharp.Interfaces
{
    public interface IProgressBar
    {
        void Start(string displayMessage, int steps);
        void Stop();
        void Progress(uint steps);
        void Progress();
    }
}

namespace Ath_CSharp.Paletten
{
    /// <summary>The form-plate parameter palette.</summary>
    public partial class FPlateParmPal : System.Windows.Forms.UserControl
    {
        public FPlateParmPal()
        {
            Width = 240;
            Height = 400;
        }
    }
}

namespace Ath_CSharp.VMs
{
    /// <summary>The project browser's model: the drawing it shows and the projects read for it.</summary>
    public partial class AthProjectTreeVM : NetBase.VMs.ViewModelBase
    {
        public string DocumentName { get; private set; }

        public IList<string> Projects { get; } = new List<string>();

        /// <summary>Shows the given drawing.</summary>
        public void Update(string documentName)
        {
            DocumentName = documentName;
            RefreshData();
        }

        /// <summary>Reads the drawing's projects again.</summary>
        public void RefreshData()
        {
            Projects.Clear();
            foreach (string name in ReadProjects())
            {
                Projects.Add(name);
            }
            OnPropertyChanged(nameof(Projects));
        }
    }
}

namespace Ath_CSharp.Views
{
    public partial class AthProjectTreeView : UserControl
    {
        public AthProjectTreeView()
        {
            DataContext = new Ath_CSharp.VMs.AthProjectTreeVM();
        }
    }

    public partial class AthItemPropsView : UserControl
    {
    }
}

namespace Ath_CSharp.VMs
{
    public partial class AthProjectTreeVM
    {
        /// <summary>The projects are the entries of the drawing's BUILD_PROJECT dictionary.</summary>
        private static IEnumerable<string> ReadProjects() => Cpl_Net.Main.dictDir("BUILD_PROJECT");
    }
}
