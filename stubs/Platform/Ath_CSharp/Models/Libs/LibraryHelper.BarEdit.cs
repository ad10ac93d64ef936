// Stands in for the platform's library helpers: the overwrite mode of imports.
using Cpl_Net;

namespace Ath_CSharp.Models.Libs
{
    public static partial class LibraryHelper
    {
        /// <summary>Whether library imports overwrite objects of the same name.</summary>
        public static OWrite Owrite { get; private set; } = OWrite.OFF;

        public static void SetOwrite(OWrite mode)
        {
            Owrite = mode;
        }
    }
}
