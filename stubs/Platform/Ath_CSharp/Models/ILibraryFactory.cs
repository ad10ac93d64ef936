// Stands in for the platform's interface of a library factory: builds the library of a source or a file.
using System.IO;
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;

namespace Ath_CSharp.Models
{
    public interface ILibraryFactory
    {
        Bitmask<LibraryType> LibType { get; }

        Library Create(LibSourceType libSource);

        Library Create(FileInfo file);
    }
}
