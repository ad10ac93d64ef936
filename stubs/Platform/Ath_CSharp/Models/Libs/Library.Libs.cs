// Stands in for the platform's library model: a named source of definitions in a tree of folders, read through its reader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ath_CSharp.Models.General;
using Cpl_Net;

namespace Ath_CSharp.Models.Libs
{
    public partial class Library : ILibFolderCollection
    {
        private bool _Loaded;

        public Library(string name, ILibraryReader reader)
        {
            Name = name;
            Reader = reader;
            Root = new LibraryFolder(null, Guid.Empty, new LibMetaData { Name = name });
        }

        public string Name { get; }
        public ILibraryReader Reader { get; }

        /// <summary>The library's top folder (id Guid.Empty, empty path).</summary>
        public LibraryFolder Root { get; private set; }

        public Bitmask<LibraryType> LibraryType => Reader.TypeFilter;
        public LibSourceType SourceType => Reader.SourceType;
        public FileInfo File => Reader.File;
        public bool IsReadOnly => Reader.IsReadOnly;
        public bool IsLoaded => _Loaded;

        public IEnumerable<LibraryFolder> Folders => Root.Folders;

        public LibraryFolder AddFolder(Guid id, LibMetaData metaData) => Root.AddFolder(id, metaData);

        /// <summary>Reads the definitions once; again after Clear.</summary>
        public void Load()
        {
            if (_Loaded)
            {
                return;
            }
            Reader.ReadLibrary(this);
            _Loaded = true;
        }

        /// <summary>Forgets the folders and definitions read.</summary>
        public void Clear()
        {
            Root = new LibraryFolder(null, Guid.Empty, new LibMetaData { Name = Name });
            _Loaded = false;
        }

        public IEnumerable<LibObjectDefinition> CollectDefinitions() => Root.CollectDefinitions();

        /// <summary>The definition under the path "A\B\name", or null.</summary>
        public LibObjectDefinition FindDefinition(string path)
        {
            if (path == null)
            {
                return null;
            }
            return CollectDefinitions().FirstOrDefault(d => string.Equals(d.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The folder under the path "A\B" (a trailing backslash allowed), or null; the empty path is the root.</summary>
        public LibraryFolder FindFolder(string path)
        {
            if (path == null)
            {
                return null;
            }
            string wanted = path.TrimEnd('\\');
            if (wanted.Length == 0)
            {
                return Root;
            }
            return Root.CollectFolders().FirstOrDefault(f => string.Equals(f.Path.TrimEnd('\\'), wanted, StringComparison.OrdinalIgnoreCase));
        }

        public DataItem GetDefinitionData(LibObjectDefinition definition) => Reader.GetDefinitionData(definition);

        /// <summary>Imports the definition of the other library into this one; gives the new definition.</summary>
        public LibObjectDefinition ImportFrom(Library source, LibObjectDefinition definition, IntPtr ownerWindow)
        {
            Load();
            return Reader.Import(this, source, definition, ownerWindow);
        }

        public override string ToString() => Name;
    }
}
