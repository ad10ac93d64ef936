// Stands in for the platform's library picker: the import the library editor asks of it.
using Ath_CSharp.Models.Libs;

namespace Ath_CSharp.Views.Interfaces
{
    public partial interface ILibLoadCmd
    {
        bool ImportDefinitions(Library targetLibrary);
    }
}
