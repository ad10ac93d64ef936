/*
 * Remembers the last chosen library object for each object type and resolves it again later.
 * StoreSelection records where the object came from as a SelectionInfo and replaces any earlier
 * entry for the same type. GetLastSelection looks up the entry for the requested type, picks the
 * library by source kind, and loads it before finding the definition by its stored path. The
 * result is null when nothing was stored for that type or the library cannot be found.
 */
using System.Collections.Generic;
using System.IO;
using Ath_CSharp.Models.Libs;

namespace RalvoNor.Model.Libs
{
    internal class LibraryObjectSelection
    {
        internal LibObjectDefinition GetLastSelection(Libraries model, LibraryObjectType typeFilter)
        {
            var lastSelection = GetLastSelectionInfo(typeFilter);

            if (lastSelection == null)
                return null;

            // Only file-based sources use the stored file and root folder type, because the
            // current drawing and the catalogue map to fixed libraries of the model.
            var lastLib = FindLibrary(model, lastSelection.LibrarySource, lastSelection.RootFolderType, lastSelection.File);
            return FindDefinition(lastLib, lastSelection.DefinitionPath);
        }


        private Library FindLibrary(Libraries model, LibSourceType librarySource, FolderType rootFolderType, FileInfo file)
        {
            switch (librarySource)
            {
                case LibSourceType.CurrentDwg:
                    return model.CurrentLibrary;
                case LibSourceType.Catalogue:
                    return model.Catalogue;
                case LibSourceType.LibraryFile:
                case LibSourceType.SccProjectFolder:
                    return model.FindLibrary(rootFolderType, file);
                default:
                    // A stored source kind not covered above throws rather than returning null.
                    throw new System.NotImplementedException("unknown library source");
            }
        }


        internal static LibObjectDefinition FindDefinition(Library lastUsedLibrary, string definitionPath)
        {
            // A library that could not be found yields null rather than an exception.
            if (lastUsedLibrary == null)
                return null;

            lastUsedLibrary.Load();
            return lastUsedLibrary.FindDefinition(definitionPath);
        }


        internal void StoreSelection(Libraries libraries, Library library, LibObjectDefinition obj)
        {
            // The key is the object's own type, which GetLastSelection later matches against its
            // typeFilter.
            _SelectionInfos[obj.ObjectType] = new SelectionInfo(libraries, library, obj);
        }


        private SelectionInfo GetLastSelectionInfo(LibraryObjectType typeFilter)
        {
            _SelectionInfos.TryGetValue(typeFilter, out var result);
            return result;
        }


        private readonly Dictionary<LibraryObjectType, SelectionInfo> _SelectionInfos = new Dictionary<LibraryObjectType, SelectionInfo>();


        private class SelectionInfo
        {
            internal SelectionInfo(Libraries libraries, Library library, LibObjectDefinition obj)
            {
                LibrarySource = library.SourceType;
                DefinitionPath = obj.Path;
                // File and root folder are captured only for file-based sources. For the others
                // they keep their defaults, which FindLibrary never reads.
                if (LibrarySource == LibSourceType.LibraryFile ||
                    LibrarySource == LibSourceType.SccProjectFolder)
                {
                    File = library.File;
                    var root = libraries.GetRootFolder(library);
                    // If the library has no known root folder, SCC is assumed as the folder type.
                    RootFolderType = root?.Type ?? FolderType.SCC;
                }
            }


            internal LibSourceType LibrarySource { get; }

            internal FolderType RootFolderType { get; }

            internal FileInfo File { get; }

            internal string DefinitionPath { get; }
        }
    }
}
