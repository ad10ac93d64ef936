/*
 * Exposes the default catalogue library as a read-only ILibraryReader filtered by a library-type
 * bitmask. Reading a library lazily creates an internal LibContainer over AteTreeExt trees and
 * adds the library to it. Lookups of definitions, source ids and definition data all go through
 * that container, so ReadLibrary must be called before any of them. Every insert, rename, move,
 * copy, delete, purge, save and description update throws InvalidOperationException, and the File
 * property throws as well.
 */
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using static Ath_CSharp.Models.General.Bitmask<Ath_CSharp.Models.Libs.LibraryType>;

namespace RalvoNor.Model.Libs
{
    /// <summary>
    ///  CatalogueReader refers to the default provided library for each LibraryType (SURFACE, TEMPLATE).
    ///  Note that the Catalogue is readonly.
    ///     Attempts to INSERT/RENAME/DELETE/MODIFY/PURGE will result in exceptions.
    /// </summary>
    public class CatalogueReader : ILibraryReader
    {
        #region Member

        /// <summary>
        /// Created on the first ReadLibrary call and null until then, so container lookups made
        /// before that cannot succeed.
        /// </summary>
        private LibContainer<AteTreeExt, string, string> _LibContainer;

        #endregion Member

        #region Properties

        /// <summary>
        /// Set once in the constructor and handed to the container when it is created.
        /// </summary>
        public Bitmask<LibraryType> TypeFilter { get; }
        public LibSourceType SourceType => Ath_CSharp.Models.Libs.LibSourceType.Catalogue;

        public FileInfo File => throw new InvalidOperationException("Catalogue doesn't have a file reference");

        public bool IsReadOnly => true;

        public bool IsInitialized { get; private set; }

        #endregion Properties

        #region Methods

        public CatalogueReader(Bitmask<LibraryType> typeFilter)
        {
            TypeFilter = typeFilter;
        }

        private void Init()
        {
            // Runs its body at most once: later calls return here without replacing the container,
            // so libraries added earlier stay in it.
            if (IsInitialized)
            {
                return;
            }

            _LibContainer = new LibContainer<AteTreeExt, string, string>(TypeFilter, false);
            IsInitialized = true;
        }

        public void ReadLibrary(Library lib)
        {
            if (!IsInitialized)
            {
                Init();
            }

            if (!IsInitialized)
            {
                throw new Exception("Reader not initialized");
            }
            // Each call adds another library to the same shared container.
            _LibContainer.AddToLibrary(lib);
        }

        public LibObjectDefinition GetObjectDefinition(Guid id)
        {
            return _LibContainer.GetObjectDefinition(id);
        }

        /// <summary>
        /// Builds the catalogue file path from the application name read from configuration, the
        /// DataGroup registry value for that name with environment variables expanded, and a fixed
        /// file name chosen by type.
        /// </summary>
        private static FileInfo GetCatalogueFile(LibraryType typeFilter)
        {
            var libName = string.Empty;
            Main.cfgGet("*APPL*", ref libName);
            var dataGroupDirectory = Main.regRead(libName, "DataGroup");
            dataGroupDirectory = Environment.ExpandEnvironmentVariables(dataGroupDirectory);

            string path;
            // Only SurfaceObject selects the surface file; every other value falls through to the
            // template file.
            if (typeFilter == LibraryType.SurfaceObject)
            {
                path = System.IO.Path.Combine(dataGroupDirectory, "ath_surface.olbx");
            }
            else
            {
                path = System.IO.Path.Combine(dataGroupDirectory, "ath_template.olbx");
            }

            return new FileInfo(path);
        }

        /// <summary>
        /// The Import overloads reject writes like every other mutating member, changing nothing
        /// before the exception.
        /// </summary>
        public LibObjectDefinition Import(Library library, Library sourceLibrary, LibObjectDefinition definition, IntPtr enableOverwrite)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Import(Library library, Dictionary<Library, List<LibObjectDefinition>> sortedItems, IntPtr enableOverwrite)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        /// <summary>
        /// Resolves the definition's id to its leaf source id in the container, turns that into a
        /// tree path with atePath, and returns the configuration data stored at that path.
        /// </summary>
        public DataItem GetDefinitionData(LibObjectDefinition definition)
        {
            var sourceId = _LibContainer.GetLeafSourceId(definition.Id);
            var path = new string[0];
            Main.atePath(sourceId, out path);
            return Main.cfgGet(path);
        }

        /// <summary>
        /// Same id-to-source-id lookup as GetDefinitionData, without fetching the data.
        /// </summary>
        internal string GetSourceId(LibObjectDefinition definition)
        {
            return _LibContainer.GetLeafSourceId(definition.Id);
        }

        public bool Save()
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public bool SaveAs(FileInfo file)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void PurgeAll(Library library)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Purge(Library library)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public bool Delete(LibObjectDefinition definition)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public bool Delete(LibraryFolder folder)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Rename(LibObjectDefinition definition, string newName)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Rename(LibraryFolder folder, string freeName)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Move(LibObjectDefinition what, LibraryFolder target, string newName)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void Move(LibraryFolder folder, LibraryFolder target, string newName)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public LibraryFolder CreateFolder(LibraryFolder target, string name)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public LibObjectDefinition Copy(LibObjectDefinition definition, LibraryFolder target, string newName)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public LibraryFolder Copy(LibraryFolder folder, LibraryFolder target, string newName, ISet<LibraryObjectType> objectFilter)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void UpdateDescription(LibObjectDefinition definition, string newDescription)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        public void UpdateDescription(LibraryFolder folder, string newDescription)
        {
            throw new InvalidOperationException("Catalogue is readonly");
        }

        /// <summary>
        /// The catalogue reports no hidden items for any folder.
        /// </summary>
        public bool ContainsHiddenItems(LibraryFolder folder)
        {
            return false;
        }

        #endregion Methods
    }
}
