// Stands in for the platform's library selection a view model asks for a definition.
using Ath_CSharp.Models.Libs;
using Cpl_Net;

namespace Ath_CSharp.Views.Interfaces
{
    public partial interface ILibLoadCmd
    {
        Ename SelectDefinition(LibraryType libType, LibraryObjectType typeFilter, Ename preSelection);
    }
}
