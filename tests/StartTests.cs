using Cpl_Net;
using PLATIUM.Model.Application;
using RalvoNor;
using Xunit;

namespace Tests
{
    /// <summary>The plug-in's start: its description read from the configuration.</summary>
    [Collection("Host")]
    public class StartTests
    {
        [Fact]
        public void DescriptionTakesAliasAndRegistryKeyFromTheConfiguration()
        {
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
                Main.cfgSet(Main._DKCFG_ANWPFAD, null);
            }
        }

        [Fact]
        public void LanguageFollowsTheCountryAndAMissingCountryKeepsTheDefault()
        {
            Main.cfgSet(new DataKey(Ath_CSharp.Main._DKCFG_COUNTRY), null);
            Assert.Equal(Language.German, new ATHDescription().InitialLanguage);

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
    }
}
