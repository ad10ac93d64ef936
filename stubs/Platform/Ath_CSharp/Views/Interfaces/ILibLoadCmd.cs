// Stands in for the platform's interface of the library picker the editors call.
using Ath_CSharp.Models.Libs;
using Cpl_Net;

namespace Ath_CSharp.Views.Interfaces
{
    public interface ILibLoadCmd
    {
        bool ImportDefinitions(Library targetLibrary);

        Ename SelectDefinition(LibraryType libType, LibraryObjectType typeFilter, Ename preSelection);
    }
}
