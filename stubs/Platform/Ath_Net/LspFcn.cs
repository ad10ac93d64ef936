// Stands in for the platform's licence check: no licence can be had here, so every feature is refused.
namespace Ath_Net
{
    public enum AthenaFeatures
    {
        MODULGETBASICS = 1,
        Library_extended = 2,
    }

    public static partial class LspFcn
    {
        /// <summary>Whether the licence covers the feature: always false.</summary>
        public static bool dlAuthorized(AthenaFeatures feature, bool showMessage)
        {
            return false;
        }
    }
}
