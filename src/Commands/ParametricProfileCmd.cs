/*
 * Opens the modal parametric profile dialog inside AutoCAD and returns its result. The nested
 * MyApp adapts the host to the PlatiumApplication base, and ATHDescription gives it the
 * application identity, registry key and folders. Window properties are cached across runs and
 * rebuilt when the _COUNTRY setting changes. NormProfileCmd reuses MyApp for its own dialog.
 */
using Ath_CSharp.Models.AthProject;
using CPL;
using Cpl_Net;
using PLATIUM.Model;
using PLATIUM.Model.Application;
using PLATIUM.ViewModels.CommandVMs.ParametricProfiles;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.Persistence;
using PLATIUM.Views.CommandViews.ParametricProfiles;
using System;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace RalvoNor.Commands
{
    internal class ParametricProfileCmd : ICommand
    {
        private bool _Active;
        private WindowProperties _Window;

        public bool Active()
        {
            return _Active;
        }

        public int Run(string helpTopic = null)
        {
            this._Active = true;

            string countryCode = "";
            Main.cfgGet("_COUNTRY", ref countryCode);

            var app = new MyApp();

            // Rebuilt on the first run or when the country code differs from the cached window's.
            if (this._Window == null || this._Window.CountryCode != countryCode)
            {
                this._Window = new WindowProperties(new ParametricProfileView(), null, countryCode);
            }

            // The current object and the parametric profile library both come from the same MyApp
            // instance.
            var res = new CreateParametricProfileVM(app, app.CurrentObject, null, app.CurrentParametricProfileLib)
            {
                WindowTitle = Text.DB["TODO_TRANSLATE", "Halbzeug"],
            }.ShowModalWindow(this._Window);

            this._Active = false;

            return res;
        }

        internal class MyApp : PlatiumApplication
        {
            private IElementRef _IElement;

            /// <summary>
            /// Sets a static directory on PersistentPropertyManager, so the folder holds for all
            /// code reading that property, not only for this instance.
            /// </summary>
            internal MyApp()
                : base(new ATHDescription())
            {
                PLATIUM.ViewModels.Persistence.PersistentPropertyManager.DirectoryPath = Settings.PersistentPropertiesFolder;
            }

            /// <summary>
            /// Backed by _IElement, which ResetCurrentElement sets to null.
            /// </summary>
            public override IElementRef CurrentObject
            {
                get { return _IElement; }
            }

            public override object PlatformApplication
            {
                get
                {
                    return Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
                }
            }

            /// <summary>
            /// The AutoCAD main window handle, cast to int.
            /// </summary>
            public override int MainWindowHandle
            {
                get
                {
                    return (int)Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
                }
            }

            public override void ResetCurrentElement()
            {
                _IElement = null;
            }
        }

        /// <summary>
        /// The registry object is created in the constructor from RegKey, so RegKey and what it
        /// reads (CompanyName, AppAlias, Version) must not depend on _Registry.
        /// </summary>
        private class ATHDescription : ApplicationDescription
        {
            private readonly ApplicationRegistry _Registry;

            public ATHDescription()
            {
                _Registry = new ApplicationRegistry(RegKey);
            }

            public override string CompanyName
            {
                get { return "NORSADEX"; }
            }

            public override string AppShortname
            {
                get { return "ATHENA"; }
            }

            public override string AppFullname
            {
                get { return AppShortname; }
            }

            public override string AppAlias
            {
                get { return "ATH"; }
            }

            /// <summary>
            /// Comes from this assembly's version; only Major is used in the registry key and the
            /// default folders.
            /// </summary>
            public override Version Version
            {
                get { return typeof(ATHDescription).Assembly.GetName().Version; }
            }

            public override Language InitialLanguage
            {
                get { return Language.German; }
            }

            /// <summary>
            /// For assembly version 7.2 this gives SOFTWARE, CompanyName, AppAlias and 7, joined by
            /// backslashes.
            /// </summary>
            public override string RegKey
            {
                get { return string.Format(@"SOFTWARE\{0}\{1}\{2}", CompanyName, AppAlias, Version.Major); }
            }

            /// <summary>
            /// Reads the Applic value under RegKey, passing the ProgramFiles folder for major
            /// version and full name as default, and ensures a trailing backslash; DataFolder does
            /// the same with DataGroup and CommonDocuments.
            /// </summary>
            public override string AppFolder
            {
                get { return PathUtils.AddBackslash(_Registry.ReadString("Applic", ProgramFiles(string.Format(@"{0}\{1}", Version.Major, AppFullname)))); }
            }

            public override string DataFolder
            {
                get { return PathUtils.AddBackslash(_Registry.ReadString("DataGroup", CommonDocuments(string.Format(@"{0}\{1}", Version.Major, AppFullname)))); }
            }
        }
    }
}
