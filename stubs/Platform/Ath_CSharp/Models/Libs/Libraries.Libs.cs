// Stands in for the platform's set of libraries a dialog offers: the current drawing's, the catalogue, library files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ath_CSharp.Models.Libs
{
    public partial class Libraries
    {
        private readonly ILibraryFactory _Factory;
        private readonly List<Library> _Files = new List<Library>();
        private readonly Dictionary<Library, RootFolder> _Roots = new Dictionary<Library, RootFolder>();

        public Libraries(ILibraryFactory factory, ISet<LibSourceType> sources)
        {
            _Factory = factory;
            if (sources.Contains(LibSourceType.CurrentDwg))
            {
                CurrentLibrary = factory.Create(LibSourceType.CurrentDwg);
            }
            if (sources.Contains(LibSourceType.Catalogue))
            {
                Catalogue = factory.Create(LibSourceType.Catalogue);
            }
        }

        public Library CurrentLibrary { get; }
        public Library Catalogue { get; }
        public IReadOnlyList<Library> LibraryFiles => _Files;

        /// <summary>Opens a library file through the factory (once per file), under a root folder of the given kind.</summary>
        public Library OpenLibrary(FileInfo file, FolderType folderType)
        {
            Library open = _Files.FirstOrDefault(l => string.Equals(l.File.FullName, file.FullName, StringComparison.OrdinalIgnoreCase));
            if (open != null)
            {
                return open;
            }
            Library lib = _Factory.Create(file);
            _Files.Add(lib);
            _Roots[lib] = new RootFolder(folderType, file.DirectoryName);
            return lib;
        }

        /// <summary>The library of the file, opened when it is not yet; null when the file is gone.</summary>
        public Library FindLibrary(FolderType folderType, FileInfo file)
        {
            if (file == null)
            {
                return null;
            }
            file.Refresh();
            return file.Exists ? OpenLibrary(file, folderType) : null;
        }

        public RootFolder GetRootFolder(Library library)
        {
            RootFolder root;
            return library != null && _Roots.TryGetValue(library, out root) ? root : null;
        }
    }
}
