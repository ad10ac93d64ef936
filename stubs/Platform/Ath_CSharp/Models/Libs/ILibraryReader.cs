// Stands in for the platform's interface of a library source: reading, importing, saving and editing its definitions and folders.
using System;
using System.Collections.Generic;
using System.IO;
using Ath_CSharp.Models.General;
using Cpl_Net;

namespace Ath_CSharp.Models.Libs
{
    public interface ILibraryReader
    {
        Bitmask<LibraryType> TypeFilter { get; }
        LibSourceType SourceType { get; }
        FileInfo File { get; }
        bool IsReadOnly { get; }

        void ReadLibrary(Library lib);
        LibObjectDefinition GetObjectDefinition(Guid id);
        LibObjectDefinition Import(Library targetLibrary, Library sourceLibrary, LibObjectDefinition definition, IntPtr enableOverwrite);
        void Import(Library targetLibrary, Dictionary<Library, List<LibObjectDefinition>> sortedItems, IntPtr enableOverwrite);
        DataItem GetDefinitionData(LibObjectDefinition definition);
        bool Save();
        bool SaveAs(FileInfo file);
        void PurgeAll(Library library);
        void Purge(Library library);
        bool Delete(LibObjectDefinition definition);
        bool Delete(LibraryFolder folder);
        void Rename(LibObjectDefinition definition, string newName);
        void Rename(LibraryFolder folder, string newName);
        void Move(LibObjectDefinition definition, LibraryFolder target, string newName);
        void Move(LibraryFolder folder, LibraryFolder target, string newName);
        LibraryFolder CreateFolder(LibraryFolder target, string name);
        LibObjectDefinition Copy(LibObjectDefinition definition, LibraryFolder target, string newName);
        LibraryFolder Copy(LibraryFolder folder, LibraryFolder target, string newName, ISet<LibraryObjectType> objectFilter);
        void UpdateDescription(LibObjectDefinition definition, string newDescription);
        void UpdateDescription(LibraryFolder folder, string newDescription);
        bool ContainsHiddenItems(LibraryFolder folder);
    }
}
