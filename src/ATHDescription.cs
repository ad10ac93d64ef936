/*
 * Supplies application identity and folder settings to the application framework by overriding
 * ApplicationDescription. The constructor reads the alias from configuration and then builds an
 * ApplicationRegistry on RegKey, which combines company name, alias and major version. AppFolder
 * and DataFolder read their locations from that registry key, with defaults under program files
 * and common documents. The uninstall and update members throw NotSupportedException.
 */
using PLATIUM.Model.Application;
using System;

namespace RalvoNor
{
    class ATHDescription : ApplicationDescription
    {
        public override string CompanyName
        {
            get { return "NORSADEX"; }
        }

        public override string AppShortname
        {
            get { return "ATHENA"; }
        }

        /// <summary>
        /// The full name equals the short name and forms the last part of the folder defaults.
        /// </summary>
        public override string AppFullname
        {
            get { return AppShortname; }
        }

        public override string AppAlias
        {
            get { return _AppAlias; }
        }

        public override Version Version
        {
            get { return typeof(ATHDescription).Assembly.GetName().Version; }
        }

        public override PLATIUM.Model.Application.Language InitialLanguage
        {
            get
            {
                // sCountry keeps this initial value if the config read does not set it.
                string sCountry = "-1";

                Cpl_Net.Main.cfgGet(new Cpl_Net.DataKey(Ath_CSharp.Main._DKCFG_COUNTRY), ref sCountry);

                return PLATIUM.Model.Enums.EnumsExtensions.CountryCodeToLanguage( sCountry );
            }
        }
        public override string RegKey
        {
            get
            {
                // Only the major version is used, so all builds with the same major number share
                // one registry key.
                return string.Format(@"SOFTWARE\{0}\{1}\{2}", CompanyName, AppAlias, Version.Major);
            } 
        }

        public override Microsoft.Win32.RegistryKey UninstallRegkey
        {
            get { throw new NotSupportedException(); }
        }

        private readonly ApplicationRegistry _Registry;
        private readonly string _AppAlias;

        public ATHDescription()
        {
            string sAlias = string.Empty;

            Cpl_Net.Main.cfgGet(Cpl_Net.Main._DKCFG_ANWPFAD, ref sAlias);

            // _AppAlias must be set before the registry object is built, because RegKey reads
            // AppAlias.
            _AppAlias = sAlias;
            _Registry = new ApplicationRegistry(RegKey);
        }

        public override string AppFolder
        {
            get 
            {
                // Reads the "Applic" value, defaulting to the program files path for major version
                // and full name, and ends the result with a backslash.
                return PathUtils.AddBackslash( _Registry.ReadString("Applic", ProgramFiles(string.Format(@"{0}\{1}", Version.Major, AppFullname))));
            }
        }

        public override string DataFolder
        {
            get {
                // Reads the "DataGroup" value, defaulting to the common documents path for major
                // version and full name.
                return PathUtils.AddBackslash(_Registry.ReadString("DataGroup", CommonDocuments(string.Format(@"{0}\{1}", Version.Major, AppFullname))));
            }
    }

        public override string UpdateVersionAddress {
            get {
                throw new NotSupportedException();
            }
        }

        public override string UpdateVersionUser
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string UpdateVersionPasswd
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
