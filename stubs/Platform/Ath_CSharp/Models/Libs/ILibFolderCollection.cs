// Stands in for the platform's interface of what holds library folders (a library, a folder).
using System;
using System.Collections.Generic;

namespace Ath_CSharp.Models.Libs
{
    public interface ILibFolderCollection
    {
        IEnumerable<LibraryFolder> Folders { get; }
        LibraryFolder AddFolder(Guid id, LibMetaData metaData);
    }
}
