// Stands in for the platform's library folder: its definitions and sub-folders, its path from the library's top.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ath_CSharp.Models.Libs
{
    public partial class LibraryFolder : Tree<LibObjectDefinition>, ILibFolderCollection
    {
        private readonly List<LibraryFolder> _Folders = new List<LibraryFolder>();

        public LibraryFolder(LibraryFolder parent, Guid id, LibMetaData metaData)
        {
            Parent = parent;
            Id = id;
            metaData = metaData ?? new LibMetaData();
            Name = metaData.Name ?? string.Empty;
            Description = new LibDescription(metaData.Label);
            CreationTime = metaData.CreationTime;
            ChangedTime = metaData.ChangedTime;
        }

        public Guid Id { get; }
        public string Name { get; internal set; }
        public LibraryFolder Parent { get; private set; }
        public LibDescription Description { get; internal set; }
        public DateTime CreationTime { get; }
        public DateTime ChangedTime { get; }

        /// <summary>The folder names from the root, each followed by a backslash; the root's path is empty.</summary>
        public string Path => Parent == null ? string.Empty : Parent.Path + Name + "\\";

        public IEnumerable<LibraryFolder> Folders => _Folders;

        /// <summary>Puts the definition into this folder, out of the folder it was in.</summary>
        public void Add(LibObjectDefinition definition)
        {
            if (definition.Parent != null && definition.Parent != this)
            {
                definition.Parent.Items.Remove(definition);
            }
            definition.Parent = this;
            if (!Items.Contains(definition))
            {
                Items.Add(definition);
            }
        }

        public LibraryFolder AddFolder(Guid id, LibMetaData metaData)
        {
            var folder = new LibraryFolder(this, id, metaData);
            _Folders.Add(folder);
            return folder;
        }

        /// <summary>The definitions of this folder and of all folders below.</summary>
        public IEnumerable<LibObjectDefinition> CollectDefinitions()
        {
            return Items.ToList().Concat(_Folders.ToList().SelectMany(f => f.CollectDefinitions()));
        }

        /// <summary>The folders below this one, however deep.</summary>
        public IEnumerable<LibraryFolder> CollectFolders()
        {
            return _Folders.ToList().SelectMany(f => new[] { f }.Concat(f.CollectFolders()));
        }

        public override string ToString() => Path;
    }
}
