// Stands in for the platform's settings view models: the application's and the active document's settings.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cpl_Net;

namespace NetBase.VMs
{
    public enum Themes
    {
        Light = 0,
        Dark = 1,
    }

    /// <summary>Base of the platform's view models: property change notification.</summary>
    public abstract partial class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }

    /// <summary>The palettes' colours; the theme-changed flag is set when the theme switches.</summary>
    public partial class PaletteColorSettings
    {
        public bool IsThemeChanged { get; set; }
        public System.Drawing.Color BackgroundColor { get; set; }
        public System.Drawing.Color ExpanderBackgroundColor { get; set; }
        public System.Drawing.Color ExpanderBorderColor { get; set; }
    }

    /// <summary>The application's settings: theme (from the host's COLORTHEME), country, palette colours.</summary>
    public partial class ApplicationSettingsVM : ViewModelBase
    {
        private Themes _Theme = Themes.Light;
        private bool _ThemeRead;
        private string _CountryCode = "-1";

        public static ApplicationSettingsVM Instance { get; } = new ApplicationSettingsVM();

        /// <summary>The application alias, from the configuration.</summary>
        public static string Application
        {
            get
            {
                string alias = string.Empty;
                Main.cfgGet(Main._DKCFG_ANWPFAD, ref alias);
                return alias;
            }
        }

        public static string ProductName => "ATHENA";

        public static System.Drawing.Icon Icon => System.Drawing.SystemIcons.Application;

        public PaletteColorSettings PaletteColorSettings { get; } = new PaletteColorSettings();

        public Themes Theme
        {
            get { return _Theme; }
            private set { SetProperty(ref _Theme, value); }
        }

        public string CountryCode
        {
            get { return _CountryCode; }
            private set { SetProperty(ref _CountryCode, value); }
        }

        /// <summary>Reads the theme and the country again; a changed theme sets the palettes' flag.</summary>
        public void Update()
        {
            object theme = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME");
            Themes current = theme != null && Convert.ToInt32(theme) == 0 ? Themes.Dark : Themes.Light;
            if (!_ThemeRead || current != Theme)
            {
                Theme = current;
                PaletteColorSettings.IsThemeChanged = true;
                _ThemeRead = true;
            }
            string cc = "-1";
            Main.cfgGet(new DataKey("_COUNTRY"), ref cc);
            CountryCode = cc;
        }
    }

}

namespace PLATIUM.ViewModels.Core
{
    /// <summary>The active document's settings, refreshed by the application on activation and idle.</summary>
    public partial class DocumentSettingsVM : NetBase.VMs.ViewModelBase
    {
        public static DocumentSettingsVM Instance { get; } = new DocumentSettingsVM();

        public lUnit Unit { get; set; } = lUnit.kMillimeter;
        public bool IsUnitImperial { get; set; }
        public System.Drawing.Color BackgroundColor { get; set; }
        public lFormat Format { get; set; } = lFormat.FormatDecimal;
        public int Precision { get; set; }
        public AngleUnit AngleUnit { get; set; }
        public int AnglePrecision { get; set; }
    }
}

namespace NetBase.Properties
{
    public static partial class Resources
    {
        public static System.Drawing.Icon ATHENA => System.Drawing.SystemIcons.Application;
    }
}

namespace NetBase.VMs.General
{
    /// <summary>Opens the help at a topic; here it records the topic last asked for.</summary>
    public partial class HelpAction
    {
        public HelpAction(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; }

        public static string LastTopic { get; private set; }

        public void Execute()
        {
            LastTopic = Topic;
        }
    }
}
