// Stands in for the platform's application base: description, settings, language and registry access.
using System;
using System.Globalization;
using Microsoft.Win32;
using PLATIUM.Model.Enums;
using PLATIUM.Model.Definitions;

namespace PLATIUM.Model.Application
{
    public enum Language
    {
        German = 0,
        English = 1,
        French = 2,
        Italian = 3,
        Dutch = 4,
        Japanese = 5,
    }

    /// <summary>What an application says of itself: names, version, registry key, folders.</summary>
    public abstract partial class ApplicationDescription
    {
        public abstract string CompanyName { get; }
        public abstract string AppShortname { get; }
        public abstract string AppFullname { get; }
        public abstract string AppAlias { get; }
        public abstract Version Version { get; }
        public abstract Language InitialLanguage { get; }
        public abstract string RegKey { get; }
        public abstract string AppFolder { get; }
        public abstract string DataFolder { get; }

        public virtual RegistryKey UninstallRegkey => null;
        public virtual string UpdateVersionAddress => string.Empty;
        public virtual string UpdateVersionUser => string.Empty;
        public virtual string UpdateVersionPasswd => string.Empty;

        protected static string ProgramFiles(string subPath)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), subPath);
        }

        protected static string CommonDocuments(string subPath)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), subPath);
        }
    }

    /// <summary>The running application's settings, taken from its description.</summary>
    public partial class ApplicationSettings
    {
        private readonly ApplicationDescription _Description;

        public ApplicationSettings(ApplicationDescription description)
        {
            _Description = description;
            CurrentLanguage = description.InitialLanguage;
        }

        public string AppAlias => _Description.AppAlias;
        public string AppShortname => _Description.AppShortname;
        public string RegKey => _Description.RegKey;
        public string AppFolder => _Description.AppFolder;
        public string DataFolder => _Description.DataFolder;
        public string PersistentPropertiesFolder => System.IO.Path.Combine(DataFolder, "Properties");
        public Language CurrentLanguage { get; set; }
    }

    /// <summary>Base of an application on the platform; the host's plug-in derives from it.</summary>
    public abstract partial class PlatiumApplication
    {
        protected PlatiumApplication(ApplicationDescription description)
        {
            Settings = new ApplicationSettings(description);
            Current = this;
        }

        public static PlatiumApplication Current { get; private set; }

        public ApplicationSettings Settings { get; }

        public abstract IElementRef CurrentObject { get; }
        public virtual IBarPartDefinition CurrentBarPartDefinition { get; set; }
        public virtual BlockEditMode ActiveBlockEditMode { get; set; }
        public abstract object PlatformApplication { get; }
        public abstract int MainWindowHandle { get; }

        public abstract void ResetCurrentElement();

        /// <summary>Applies the current settings; the language first.</summary>
        public virtual void ApplySettings(object parameter)
        {
            SetLanguage(Settings.CurrentLanguage);
        }

        protected virtual void SetLanguage(Language lang)
        {
            CultureInfo.DefaultThreadCurrentUICulture = GetCulture(lang);
        }

        public static CultureInfo GetCulture(Language lang)
        {
            switch (lang)
            {
                case Language.English:
                    return new CultureInfo("en-GB");
                case Language.French:
                    return new CultureInfo("fr-FR");
                case Language.Italian:
                    return new CultureInfo("it-IT");
                case Language.Dutch:
                    return new CultureInfo("nl-NL");
                case Language.Japanese:
                    return new CultureInfo("ja-JP");
                default:
                    return new CultureInfo("de-DE");
            }
        }
    }

    /// <summary>Reads values under the application's registry key (current user first, then machine).</summary>
    public partial class ApplicationRegistry
    {
        private readonly string _RegKey;

        public ApplicationRegistry(string regKey)
        {
            _RegKey = regKey;
        }

        public string ReadString(string name, string defaultValue)
        {
            foreach (RegistryKey root in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                try
                {
                    using (RegistryKey key = root.OpenSubKey(_RegKey))
                    {
                        if (key?.GetValue(name) is string value && value.Length > 0)
                        {
                            return value;
                        }
                    }
                }
                catch (System.Security.SecurityException)
                {
                }
            }
            return defaultValue;
        }
    }

    public static partial class PathUtils
    {
        public static string AddBackslash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + "\\";
        }
    }
}

namespace PLATIUM.Model
{
    /// <summary>A reference to a drawing element the platform's view models work on.</summary>
    public partial interface IElementRef
    {
    }
}

namespace PLATIUM.Model.Definitions
{
    public partial interface IBarPartDefinition
    {
    }
}

namespace PLATIUM.Model.Enums
{
    public enum BlockEditMode
    {
        None = 0,
        Edit = 1,
    }

    public static partial class EnumsExtensions
    {
        /// <summary>The language of a configured country code (telephone codes); unknown codes give German.</summary>
        public static PLATIUM.Model.Application.Language CountryCodeToLanguage(this string countryCode)
        {
            switch ((countryCode ?? string.Empty).Trim())
            {
                case "1":
                case "44":
                case "61":
                    return PLATIUM.Model.Application.Language.English;
                case "33":
                    return PLATIUM.Model.Application.Language.French;
                case "39":
                    return PLATIUM.Model.Application.Language.Italian;
                case "31":
                    return PLATIUM.Model.Application.Language.Dutch;
                case "81":
                    return PLATIUM.Model.Application.Language.Japanese;
                default:
                    return PLATIUM.Model.Application.Language.German;
            }
        }
    }
}
