// Stands in for the platform's kinds of library root folders.
namespace Ath_CSharp.Models.Libs
{
    public enum FolderType
    {
        SCC = 0,
        User = 1,
    }
}
