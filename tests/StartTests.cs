/*
 * Tests for the plug-in's start-up, each changing global state and restoring it in a finally
 * block. ATHDescription is checked for the alias, registry key, folder and language it builds from
 * the configuration. AthCommandsPlugin's private assembly-resolve handler and ATHENAApp's private
 * document-settings update are reached through reflection; the handler runs with an unknown
 * CPL_BASE_PATH, and the settings update runs after system variables are set.
 */
using System.Reflection;
using Cpl_Net;
using PLATIUM.Model.Application;
using PLATIUM.ViewModels.Core;
using RalvoNor;
using Xunit;

namespace Tests
{
    /// <summary>The plug-in's start: its description read from the configuration, the drawing's settings from the system variables.</summary>
    [Collection("Host")]
    public class StartTests
    {
        [Fact]
        public void DescriptionTakesAliasAndRegistryKeyFromTheConfiguration()
        {
            // The ANWPFAD configuration value is the alias the description reads, and the registry
            // key is built from it plus the assembly's major version.
            Main.cfgSet(Main._DKCFG_ANWPFAD, "ATH");
            try
            {
                var description = new ATHDescription();

                Assert.Equal("ATH", description.AppAlias);
                Assert.Equal(@"SOFTWARE\NORSADEX\ATH\" + description.Version.Major, description.RegKey);
                Assert.EndsWith("\\", description.AppFolder);
            }
            finally
            {
                // The value is reset to null so later tests see the setting as unset.
                Main.cfgSet(Main._DKCFG_ANWPFAD, null);
            }
        }

        [Fact]
        public void LanguageFollowsTheCountryAndAMissingCountryKeepsTheDefault()
        {
            // With the country setting cleared, the description falls back to German.
            Main.cfgSet(new DataKey(Ath_CSharp.Main._DKCFG_COUNTRY), null);
            Assert.Equal(Language.German, new ATHDescription().InitialLanguage);

            // The same country key is passed as a DataKey, an object array and a plain value in
            // this test; with "33" the expected language is French.
            Main.cfgSet(new object[] { Ath_CSharp.Main._DKCFG_COUNTRY }, "33");
            try
            {
                Assert.Equal(Language.French, new ATHDescription().InitialLanguage);
            }
            finally
            {
                Main.cfgSet(Ath_CSharp.Main._DKCFG_COUNTRY, null);
            }
        }

        [Fact]
        public void AssemblyResolveWithoutTheFolderSettingLeavesTheRequestToOthers()
        {
            MethodInfo resolve = typeof(NetCommands.AthCommandsPlugin).GetMethod("OnAssemblyResolve", BindingFlags.NonPublic | BindingFlags.Static);
            // A random, unknown CPL_BASE_PATH means the handler cannot find its folder setting.
            System.Environment.SetEnvironmentVariable("CPL_BASE_PATH", "NoSuchKey" + System.Guid.NewGuid().ToString("N"));
            try
            {
                // Null from the handler lets the runtime ask other resolvers, for both a platform
                // assembly and a resources assembly.
                Assert.Null(resolve.Invoke(null, new object[] { null, new System.ResolveEventArgs("Platform, Version=1.0.0.0") }));
                Assert.Null(resolve.Invoke(null, new object[] { null, new System.ResolveEventArgs("RalvoNor.resources, Version=1.0.0.0") }));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("CPL_BASE_PATH", null);
            }
        }

        [Fact]
        public void DocumentSettingsFollowTheSystemVariablesWithAunitsTwoInGradians()
        {
            void set(string name, short value) => Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(name, value);
            // ATHENAApp is not public, so the type and its private static method are looked up by
            // name.
            MethodInfo update = typeof(ATHDescription).Assembly.GetType("RalvoNor.ATHENAApp").GetMethod("UpdateDocumentSettings", BindingFlags.NonPublic | BindingFlags.Static);
            set("INSUNITS", 6);
            set("LUNITS", 4);
            set("LUPREC", 3);
            set("AUNITS", 2);
            set("AUPREC", 1);
            try
            {
                // The update copies the system variables into the DocumentSettingsVM singleton;
                // the assertion expects meters, non-imperial, architectural format, precision 3,
                // gradians and angle precision 1.
                update.Invoke(null, null);

                DocumentSettingsVM s = DocumentSettingsVM.Instance;
                Assert.Equal(new object[] { lUnit.kMeter, false, lFormat.FormatArchitectural, 3, AngleUnit.Grad, 1 },
                    new object[] { s.Unit, s.IsUnitImperial, s.Format, s.Precision, s.AngleUnit, s.AnglePrecision });
            }
            finally
            {
                set("INSUNITS", 4);
                set("LUNITS", 2);
                set("LUPREC", 4);
                set("AUNITS", 0);
                set("AUPREC", 0);
                // The update runs again after the variables change, so the singleton does not keep
                // the test's values.
                update.Invoke(null, null);
            }
        }
    }
}
