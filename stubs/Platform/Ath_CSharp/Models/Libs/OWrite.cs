// Stands in for the platform's overwrite modes of library imports; the values are the answers of the overwrite question.
namespace Ath_CSharp.Models.Libs
{
    public enum OWrite
    {
        Ask = 0,
        Prompt = Ask,
        OFF = Ask,
        Overwrite = 1,
        Yes = Overwrite,
        ON = Overwrite,
        OverwriteAll = 2,
        BadEntrysOnly = 3,
    }
}
