/*
 * LibraryReader opens an object library stored either as an .olbx file or inside a DWG, loads it
 * into the Cpl_Net in-memory configuration under "*OBJ_LIB*", and wraps it in a LibContainer that
 * mirrors the folders and definitions as a tree. ReadLibrary triggers a one-time Init, and most
 * other members dereference _LibContainer, so ReadLibrary has to run successfully before them.
 * Imports pull definitions from another LibraryReader, a CurrentDwgLibReader or a CatalogueReader
 * into this library. Edits such as rename, move, copy and delete go through LibContainer and its
 * LibTreeExt instances and then rewrite stored references. Save merges every tree's "LIB" data
 * under a fresh header and writes it with d_bwrite, and the global overwrite mode is set to Ask
 * again after each bulk Cpl_Net call.
 */
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalvoNor.Model.Libs
{
    public class LibraryReader : ILibraryReader
    {
        /// <summary>
        /// Maps a definition to the string id its source library uses, so the catalogue import path
        /// can work without knowing the reader type.
        /// </summary>
        private delegate string IdSelector(LibObjectDefinition def);
        /// <summary>
        /// Supplies the raw data of a source definition; the library-to-library import reads it
        /// through the source reader without making that reader active.
        /// </summary>
        private delegate Cpl_Net.DataItem DataProvider(LibObjectDefinition def);
        /// <summary>
        /// Resolves a referenced Guid to a definition in the source library, so the import can
        /// queue referenced definitions too.
        /// </summary>
        private delegate LibObjectDefinition DefinitionProvider(Guid id);

        /// <summary>
        /// This message and the next one become the second and third lines of the overwrite
        /// question in PromptForOverwrite, below the definition name.
        /// </summary>
        private static readonly Cpl_Net.Message _MessageNameExists = new Cpl_Net.Message("ATH_OBJ024", "Name vorhanden");

        private static readonly Cpl_Net.Message _MessageOverWrite = new Cpl_Net.Message("ATH_OBJ019", "Daten überschreiben");

        /// <summary>
        /// Creates a reader for a new, unsaved library backed by a random .olbx name in the temp
        /// folder; that file is not created here, so Init loads nothing and IsReadOnly stays true
        /// until SaveAs writes a real file.
        /// </summary>
        public LibraryReader(Bitmask<LibraryType> typeFilter)
        {
            SourceType = LibSourceType.File;
            TypeFilter = typeFilter;
            LibFile = new FileInfo(Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".olbx")));
        }

        /// <summary>
        /// Opens an existing library; the extension decides the source type, ".dwg" for a drawing
        /// and ".olbx" for a library file (case-insensitive), and any other extension or a missing
        /// file throws ArgumentException.
        /// </summary>
        public LibraryReader(FileInfo libFile, Bitmask<LibraryType> typeFilter)
        {
            if (!libFile.Exists)
                throw new ArgumentException("Library file does not exist");
            switch (libFile.Extension.ToLowerInvariant())
            {
                case ".dwg":
                    SourceType = LibSourceType.CurrentDwg;
                    break;
                case ".olbx":
                    SourceType = LibSourceType.File;
                    break;
                default:
                    throw new ArgumentException("file type not supported");
            }
            LibFile = libFile;
            TypeFilter = typeFilter;
        }

        /// <summary>
        /// Stays null until Init finishes without error; IsInitialized is simply the null check on
        /// this field.
        /// </summary>
        private LibContainer<LibTreeExt, string, string> _LibContainer;

        private bool IsInitialized
        {
            get { return _LibContainer != null; }
        }

        private FileInfo LibFile
        {
            get;
            set;
        }

        public Bitmask<LibraryType> TypeFilter { get; }

        public LibSourceType SourceType { get; private set; }

        public FileInfo File
        {
            get { return LibFile; }
        }

        /// <summary>
        /// Only an existing, writable .olbx file counts as writable, so a DWG source, a missing
        /// file (including the temp file from the first constructor) or a read-only file makes
        /// Import and Save throw.
        /// </summary>
        public bool IsReadOnly => SourceType != LibSourceType.File || !LibFile.Exists || LibFile.IsReadOnly;

        /// <summary>
        /// Loads the library data once; later calls return at once when the container already
        /// exists.
        /// </summary>
        private void Init()
        {
            if (IsInitialized)
                return;
            // Clears both global configuration branches first so that data left by an earlier
            // library is not mixed into this load.
            Cpl_Net.Main.cfgSet("*OBJ_LIB*", null);
            Cpl_Net.Main.cfgSet("*LIB_TREE*", null);

            var libtypes = GetInternalLibTypes();

            var fi = LibFile;
            switch (fi.Extension.ToLowerInvariant())
            {
                case ".olbx":
                    if (fi.Exists)
                    {
                        // The file is loaded with overwrite limited to bad entries, and then the
                        // mode is set back to Ask for later interactive operations.
                        LibraryHelper.SetOwrite(OWrite.BadEntrysOnly);
                        Cpl_Net.Main.libLoad(fi.FullName, libtypes);
                        LibraryHelper.SetOwrite(OWrite.Ask);
                        // Runs after libLoad so that the per-type library data it copies folder
                        // records between is already in memory.
                        SynchronizeFolders(libtypes);
                    }
                    break;
                case ".dwg":
                    if (!fi.Exists)
                        throw new Exception("lib file doesn't exist");
                    // CurrentDwgLibReader works on the host's working database, so the target
                    // drawing is made the working database for the export and the previous one is
                    // restored in the finally block.
                    var currentDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                    Autodesk.AutoCAD.DatabaseServices.Database db = null;
                    bool shouldDispose = false;
                    try
                    {
                        // A drawing already open in the editor is reused and must not be disposed,
                        // while a drawing read from disk here belongs to this method and is
                        // disposed once the export is done.
                        if (IsDwgOpen(fi.FullName, out Autodesk.AutoCAD.ApplicationServices.Document doc))
                        {
                            shouldDispose = false;
                            db = doc.Database;
                        }
                        else
                        {
                            shouldDispose = true;
                            db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                            db.ReadDwgFile(fi.FullName, System.IO.FileShare.ReadWrite, false, string.Empty);
                        }
                        Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = db;
                        var reader = new CurrentDwgLibReader(TypeFilter);
                        reader.Init();
                        reader.ExportToLib();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        // The container is not created, so ReadLibrary reports the reader as not
                        // initialized.
                        return;
                    }
                    finally
                    {
                        Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = currentDb;
                        if (shouldDispose)
                            db?.Dispose();
                    }
                    break;
                default:
                    throw new Exception("unknown file extension");
            }
            // The container is built after the raw data is in memory and is then bound to the file
            // name and made active, which is the order SetFileName and SetActive depend on.
            _LibContainer = new LibContainer<LibTreeExt, string, string>(TypeFilter, false);
            SetFileName(LibFile);
            SetActive();
        }

        /// <summary>
        /// Turns every flag set in TypeFilter into the string type name the Cpl_Net library calls
        /// expect.
        /// </summary>
        private string[] GetInternalLibTypes()
        {
            return TypeFilter.GetFlags()
                .Select(type => type.ToStringType())
                .ToArray();
        }

        /// <summary>
        /// Collects the folder records of all types first and only then writes the whole set into
        /// each type, so every type ends up with every folder found in any of them.
        /// </summary>
        private void SynchronizeFolders(string[] libtypes)
        {
            var folderData = new List<Tuple<Cpl_Net.DataKey, Cpl_Net.DataItem>>();
            foreach (var type in libtypes)
            {
                folderData.AddRange(CollectFolderData(type));
            }

            foreach (var type in libtypes)
            {
                InitFolders(type, folderData);
            }
        }

        /// <summary>
        /// Opens the in-memory library branch of one type and walks it from the root; an empty path
        /// stack converts to a null key for the top-level listing.
        /// </summary>
        private List<Tuple<Cpl_Net.DataKey, Cpl_Net.DataItem>> CollectFolderData(string type)
        {
            var folderData = new List<Tuple<Cpl_Net.DataKey, Cpl_Net.DataItem>>();
            var key = new[] { "*OBJ_LIB*", type, "LIB" };
            using (var fp = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Memory, Cpl_Net.DtaFilePointer.kReadWrite, key))
            {
                var path = new Stack<object>();
                CollectFolderData(fp, path, folderData);
            }
            return folderData;
        }

        /// <summary>
        /// Walks the tree depth-first, using the path stack as the current key: each child key is
        /// pushed, and if it is a folder, its record stored under the extra empty key is collected
        /// before recursing, then the child is popped so the stack is unchanged on return.
        /// </summary>
        private void CollectFolderData(Cpl_Net.DtaFilePointer fp, Stack<object> path, List<Tuple<Cpl_Net.DataKey, Cpl_Net.DataItem>> folderData)
        {
            var key = ConvertToKey(path);
            //get all keys/folders one level deeper and check if they are folders
            object[] keys = new object[0];
            fp.dir(key, ref keys);
            foreach (var k in keys)
            {
                path.Push(k);
                if (IsFolderPath(fp, path))
                {
                    path.Push(string.Empty);
                    var folderKey = ConvertToKey(path);
                    path.Pop();
                    var data = fp.get(folderKey);
                    if (data != null)
                        folderData.Add(Tuple.Create(folderKey, data));
                    CollectFolderData(fp, path, folderData);
                }
                path.Pop();
            }
        }

        /// <summary>
        /// A Stack enumerates from the top, so it is reversed to get root-first order; after
        /// pushing "A" then "B" the key becomes { "A", "B" }, and an empty or null stack gives
        /// null.
        /// </summary>
        private static Cpl_Net.DataKey ConvertToKey(Stack<object> path)
        {
            if (path == null || path.Count == 0)
                return null;
            return new Cpl_Net.DataKey(path.Reverse().ToArray());
        }

        /// <summary>
        /// A path is a folder when its empty-key sub-entry has TYPE equal to "FOLDER"; the two
        /// extra keys are pushed temporarily and popped in finally, so the caller's stack is
        /// restored even if the read throws.
        /// </summary>
        private static bool IsFolderPath(Cpl_Net.DtaFilePointer fp, Stack<object> path)
        {
            path.Push(string.Empty);
            path.Push("TYPE");
            try
            {
                var res = string.Empty;
                if (fp.get(ConvertToKey(path), ref res) && res == "FOLDER")
                    return true;
                return false;
            }
            finally
            {
                path.Pop();
                path.Pop();
            }
        }

        private void InitFolders(string type, List<Tuple<Cpl_Net.DataKey, Cpl_Net.DataItem>> folderData)
        {
            var key = new[] { "*OBJ_LIB*", type, "LIB" };
            using(var fp = Cpl_Net.DtaFilePointer.open(Cpl_Net.DtaType.Memory, Cpl_Net.DtaFilePointer.kReadWrite, key))
            {
                //add all folder information
                foreach (var node in folderData)
                {
                    fp.set(node.Item1, node.Item2);
                }
            }
        }

        /// <summary>
        /// Matches the open documents by name with an ordinal case-insensitive comparison against
        /// the full path, so a drawing open under differently cased path text still counts as open.
        /// </summary>
        private static bool IsDwgOpen(string fullFileName, out Autodesk.AutoCAD.ApplicationServices.Document document)
        {
            foreach (Autodesk.AutoCAD.ApplicationServices.Document allDocument in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                if (string.Equals(allDocument.Name, fullFileName, StringComparison.OrdinalIgnoreCase))
                {
                    document = allDocument;
                    return true;
                }
            }
            document = null;
            return false;
        }

        /// <summary>
        /// Init can return without a container when reading the DWG fails, so the second check
        /// turns that case into an exception instead of a null dereference.
        /// </summary>
        public void ReadLibrary(Library lib)
        {
            if (!IsInitialized)
                Init();

            if (!IsInitialized)
                throw new Exception("Reader not initialized");

            _LibContainer.AddToLibrary(lib);
        }

        /// <summary>
        /// Imports a single definition and returns its new definition in this library, or null when
        /// no target id could be determined.
        /// </summary>
        public LibObjectDefinition Import(Library targetLibrary, Library sourceLibrary, LibObjectDefinition definition,
            IntPtr enableOverwrite)
        {
            if (IsReadOnly)
                throw new InvalidOperationException();

            //customized libpaths or serialized active flags may cause a problem
            SetActive();

            string id;
            switch (sourceLibrary.Reader)
            {
                // The DWG export fills idMap with the new library ids mapped to their source
                // entity names, and the id whose value equals the exported entity becomes the
                // lookup id.
                case CurrentDwgLibReader dwgReader:
                    id = null;
                    var idMap = new Cpl_Net.DataItem();
                    LibraryHelper.SetOwrite(OWrite.Ask);
                    Cpl_Net.Ename newKey = ImportFrom(dwgReader, definition, idMap, enableOverwrite);
                    LibraryHelper.SetOwrite(OWrite.Ask);
                    object[] keys = new object[0];
                    idMap.getKeyList(ref keys);
                    foreach (var tmpId in keys.OfType<string>())
                    {
                        Cpl_Net.Ename sourceKey = null;
                        idMap.get(tmpId, ref sourceKey);
                        if (Equals(sourceKey, newKey))
                        {
                            id = tmpId;
                            break;
                        }
                    }
                    idMap.get(newKey, ref id);
                    break;
                case LibraryReader libraryReader:
                    ImportFrom(libraryReader, new List<LibObjectDefinition>() { definition }, enableOverwrite);
                    id = libraryReader.GetSourceId(definition);
                    break;
                case CatalogueReader catalogueReader:
                    ImportFrom(catalogueReader, new List<LibObjectDefinition>() { definition }, enableOverwrite);
                    // The catalogue reader's ids use the "ATE@" prefix, while this library's
                    // leaves use "LIB@", so the prefix is swapped before the lookup.
                    id = catalogueReader.GetSourceId(definition).Replace("ATE@", "LIB@");
                    break;
                default:
                    throw new NotImplementedException("unknown library type");
            }
            if (string.IsNullOrWhiteSpace(id))
                return null;
            // The tree is rebuilt from the changed data before the target library is refreshed and
            // the new definition is looked up by id.
            _LibContainer.RefreshTree();
            _LibContainer.AddToLibrary(targetLibrary);
            return _LibContainer.GetObjectDefinition(id);
        }

        /// <summary>
        /// Imports many definitions grouped by their source library; unlike the single import there
        /// is no read-only check here, and the tree is refreshed once after all groups.
        /// </summary>
        public void Import(Library targetLibrary,
            Dictionary<Library, List<LibObjectDefinition>> sortedItems, IntPtr enableOverwrite)
        {
            //catalogue/dwg library change the current lib type values, enable overwriting
            SetActive(true);

            foreach (var itemPair in sortedItems)
            {
                switch (itemPair.Key.Reader)
                {
                    case CurrentDwgLibReader dwgReader:
                        LibraryHelper.SetOwrite(OWrite.Ask);
                        var newDefinitions = new Cpl_Net.DataItem();
                        foreach (var definition in itemPair.Value)
                            ImportFrom(dwgReader, definition, newDefinitions, enableOverwrite);
                        LibraryHelper.SetOwrite(OWrite.Ask);
                        break;
                    case LibraryReader libraryReader:
                        ImportFrom(libraryReader, itemPair.Value, enableOverwrite);
                        break;
                    case CatalogueReader catalogueReader:
                        ImportFrom(catalogueReader, itemPair.Value, enableOverwrite);
                        break;
                    default:
                        throw new NotImplementedException("unknown library type");
                }
            }
            _LibContainer.RefreshTree();
            _LibContainer.AddToLibrary(targetLibrary);
        }

        /// <summary>
        /// Exports one DWG definition into the active library and returns its source entity name;
        /// definitions of undefined type are skipped but their entity name is still returned.
        /// </summary>
        private Cpl_Net.Ename ImportFrom(CurrentDwgLibReader dwgReader, LibObjectDefinition definition, Cpl_Net.DataItem newDefinitions, IntPtr parentWindow)
        {
            var id = dwgReader.GetSourceId(definition.Id);
            if (definition.ObjectType != LibraryObjectType.Undefined)
            {
                Cpl_Net.Main.lib_obj_export(definition.ObjectType.ToLibraryStringType(), id, newDefinitions, parentWindow);
            }
            return id;
        }

        /// <summary>
        /// Catalogue data is imported into a throw-away database that uses the current drawing's
        /// units, so the user's drawing is not changed; the working database is restored and the
        /// temporary one disposed in finally.
        /// </summary>
        private void ImportFrom(CatalogueReader catalogueReader, List<LibObjectDefinition> libObjectDefinitions,
            IntPtr parentWindow)
        {
            // save current workingdatabase
            var currentDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            Autodesk.AutoCAD.DatabaseServices.Database tempDb = null;
            try
            {
                tempDb = CreateTempDatabase(currentDb);
                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = tempDb;

                ImportFrom(libObjectDefinitions, (def) => catalogueReader.GetSourceId(def), parentWindow);
            }
            finally
            {
                Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = currentDb;
                tempDb?.Dispose();
            }
        }

        /// <summary>
        /// First imports every definition that no other definition in the list references,
        /// collecting the created entities in dataItem, and then exports those entities into the
        /// active library.
        /// </summary>
        private void ImportFrom(List<LibObjectDefinition> libObjectDefinitions, IdSelector idSelector, IntPtr parentWindow)
        {
            // Definitions referenced by others in the list are left out of the import groups
            // below.
            var refIds = new HashSet<Guid>(
                GetRefIds(libObjectDefinitions)
            );

            var elemGroups = libObjectDefinitions
                .Where(def => !refIds.Contains(def.Id) && def.ObjectType != LibraryObjectType.Undefined)
                .GroupBy(def => def.ObjectType.ToLibraryStringType());
            LibraryHelper.SetOwrite(OWrite.BadEntrysOnly);
            var dataItem = new Cpl_Net.DataItem();
            foreach (var item in elemGroups)
            {
                string[] ids = item.Select(def => idSelector(def)).ToArray();
                var libType = item.Key;
                foreach (var id in ids)
                {
                    Cpl_Net.Main.lib_obj_import(libType, id, dataItem, parentWindow);
                }
            }

            var importedDefinitions = new Dictionary<string, Cpl_Net.Ename>();
            object[] importedIds = null;
            // Imported keys carry the "LIB@" prefix; changing it to "ATE@" makes them match the
            // catalogue ids returned by idSelector, so the export pass can find each definition's
            // entity.
            if (dataItem.getKeyList(ref importedIds))
            {
                foreach (var id in importedIds.OfType<string>())
                {
                    Cpl_Net.Ename ename = null;
                    if (dataItem.get(id, ref ename))
                    {
                        var key = id.Replace("LIB@", "ATE@");
                        importedDefinitions[key] = ename;
                    }
                }
            }

            LibraryHelper.SetOwrite(OWrite.Ask);

            if (importedDefinitions.Count <= 0)
                return;

            // elemGroups is a lazy query and is evaluated again here; only ids that produced an
            // entity in the import pass are exported.
            var cache = new Cpl_Net.DataItem();
            foreach (var group in elemGroups)
            {
                var libType = group.Key;
                foreach (var key in group.Select(def => idSelector(def))
                    .Where(id => importedDefinitions.ContainsKey(id))
                    .Select(id => importedDefinitions[id])
                    .ToArray())
                {
                    Cpl_Net.Main.lib_obj_export(libType, key, cache, parentWindow);
                }
            }
            LibraryHelper.SetOwrite(OWrite.Ask);
        }

        private IEnumerable<Guid> GetRefIds(List<LibObjectDefinition> libObjectDefinitions)
        {
            foreach (var definition in libObjectDefinitions)
            {
                foreach (var refId in definition.IsReferencing)
                {
                    yield return refId;
                }
            }
        }

        /// <summary>
        /// Database(true, true) builds a default drawing that is not tied to a document; only the
        /// insertion units are carried over from the current database.
        /// </summary>
        internal static Autodesk.AutoCAD.DatabaseServices.Database CreateTempDatabase(Autodesk.AutoCAD.DatabaseServices.Database currentDb)
        {
            return new Autodesk.AutoCAD.DatabaseServices.Database(true, true)
            {
                //copy over attributes
                Insunits = currentDb.Insunits
            };
        }

        /// <summary>
        /// Copies definitions from another .olbx library, reading its data without making that
        /// library active and asking the user before overwriting.
        /// </summary>
        private void ImportFrom(LibraryReader libraryReader, List<LibObjectDefinition> libObjectDefinitions, 
            IntPtr parentWindow)
        {
            DefinitionProvider defProvider = id => libraryReader.GetObjectDefinition(id);
            DataProvider dataProvider = def => libraryReader.GetDefinitionData(def, false);

            ImportFrom(libObjectDefinitions, dataProvider, defProvider, parentWindow,
                OWrite.Ask);
        }

        /// <summary>
        /// Copies each definition's data into the matching tree, creating missing parent folders
        /// first, and then repeats the process for the referenced definitions it queued.
        /// </summary>
        private void ImportFrom(ICollection<LibObjectDefinition> libObjectDefinitions,
                                DataProvider dataProvider, DefinitionProvider defProvider,
                                IntPtr parentWindow, OWrite overwriteExisting, HashSet<string> importedDefinitions = null)
        {
            // The set of imported paths is shared with every recursive call, so a definition
            // reached again through references is not imported twice and reference cycles end.
            importedDefinitions = importedDefinitions ?? new HashSet<string>();
            var elemGroups = libObjectDefinitions
                .Where(def => def.ObjectType != LibraryObjectType.Undefined)
                .GroupBy(def => def.ObjectType.ToLibraryStringType());
            HashSet<LibObjectDefinition> pendingDefinitions = new HashSet<LibObjectDefinition>();
            foreach (var item in elemGroups)
            {
                var libType = item.Key;
                foreach (var obj in item)
                {
                    var path = obj.Path;
                    bool shouldImport = !importedDefinitions.Contains(path);
                    if (shouldImport)
                    {
                        if (DefinitionExists(libType, path))
                        {
                            // Once the mode is OverwriteAll or BadEntrysOnly there are no more
                            // prompts; Ask and Overwrite prompt for each existing definition, and
                            // the answer is carried into the recursive call.
                            if (overwriteExisting != OWrite.BadEntrysOnly && overwriteExisting != OWrite.OverwriteAll)
                            {
                                overwriteExisting = PromptForOverwrite(obj, parentWindow);
                            }
                            // Only Overwrite and OverwriteAll import over an existing definition,
                            // so a prompt answered as Ask, or the BadEntrysOnly mode, leaves the
                            // existing one in place.
                            shouldImport = overwriteExisting == OWrite.OverwriteAll || overwriteExisting == OWrite.Overwrite;
                        }
                        if (shouldImport)
                        {
                            ImportFolder(obj.Parent);
                            //import definition
                            ImportDefinition(obj, dataProvider, path);
                            importedDefinitions.Add(path);

                            //collect what is referenced by the definition
                            bool isReferencingDefGroup = false;
                            foreach (var refId in GetRefIds(obj))
                            {
                                var def = defProvider(refId);
                                if (def == null)
                                    continue;
                                var refType = def.ObjectType.ToLibraryStringType();
                                // A referenced definition is queued when its type string equals
                                // the type of the group being imported; unresolvable Guids are
                                // skipped.
                                if (isReferencingDefGroup || refType == libType)
                                {
                                    pendingDefinitions.Add(def);
                                }
                            }
                        }
                    }
                }
            }
            // Recursion stops when a pass queues nothing; every pass adds the paths it imports to
            // the shared set, and paths already in it are skipped.
            if (pendingDefinitions.Count > 0)
            {
                ImportFrom(pendingDefinitions, dataProvider, defProvider,
                   parentWindow, overwriteExisting, importedDefinitions);
            }
        }

        /// <summary>
        /// Builds the prompt from the definition name and both messages; an answer that is not a
        /// defined OWrite value is treated as Ask.
        /// </summary>
        private static OWrite PromptForOverwrite(LibObjectDefinition def, IntPtr parentWindow)
        {
            int answer = Cpl_Net.Main.dlgQuestionAll(
                def.Name + Environment.NewLine +
                $"{_MessageNameExists}{Environment.NewLine}" +
                $"{_MessageOverWrite}",
                parentWindow);
            return System.Enum.IsDefined(typeof(OWrite), answer) ? (OWrite)answer : OWrite.Ask;
        }

        private void ImportDefinition(LibObjectDefinition def, DataProvider dataProvider, string definitionPath)
        {
            var libType = def.ObjectType.ToLibraryType();
            var libTree = _LibContainer.LibTrees[libType];

            // get current defintion data from source
            var value = dataProvider(def);
            libTree.ImportDefinition(definitionPath, value);
        }

        /// <summary>
        /// Creates a missing folder and, recursively, its missing parents first, in every loaded
        /// type tree; a trailing backslash is removed, so "A\B\" is checked and created as "A\B".
        /// </summary>
        private void ImportFolder(LibraryFolder folder)
        {
            if (folder is null)
                return;
            var path = folder.Path;
            if (string.IsNullOrWhiteSpace(path))
                return;
            if (path.EndsWith("\\"))
                path = path.Remove(path.Length - 1);

            if (!FolderExists(path))
            {
                ImportFolder(folder.Parent);
                // The folder keeps the source folder's creation time, while its change time is
                // now.
                var dataItem = CreateFolderData(folder.CreationTime, DateTime.UtcNow, folder.Description.ToFormattedLabel());
                foreach (var libTree in _LibContainer.LibTrees.Values)
                {
                    libTree.CreateFolder(path, dataItem);
                }
            }
        }

        private bool FolderExists(string node)
        {
            return _LibContainer.NodeExists(node);
        }

        /// <summary>
        /// Leaf keys have the form "LIB@&lt;type&gt;@&lt;path&gt;", for example "LIB@t@A\x" for
        /// path "A\x" of type "t".
        /// </summary>
        private bool DefinitionExists(string libType, string definitionPath)
        {
            var definitionKey = $"LIB@{libType}@{definitionPath}";
            return _LibContainer.LeafExists(definitionKey);
        }

        private IEnumerable<Guid> GetRefIds(LibObjectDefinition definition)
        {
            var ids = definition.IsReferencing;
            foreach (var id in ids)
            {
                yield return id;
            }
        }

        public LibObjectDefinition GetObjectDefinition(Guid id)
        {
            return _LibContainer.GetObjectDefinition(id);
        }

        public Cpl_Net.DataItem GetDefinitionData(LibObjectDefinition definition)
        {
            return GetDefinitionData(definition, true);
        }

        /// <summary>
        /// Returns null when the definition's type has no tree in this library; setAsActive is
        /// false when another reader copies data out during an import.
        /// </summary>
        private Cpl_Net.DataItem GetDefinitionData(LibObjectDefinition definition, bool setAsActive)
        {
            var libType = definition.ObjectType.ToLibraryType();
            if (!_LibContainer.LibTrees.ContainsKey(libType))
                return null;
            if (setAsActive)
                SetActive();
            string id = GetSourceId(definition);
            var path = LibTreeExt.GetPath(id, true, false);
            return _LibContainer.LibTrees[libType].LibData.get(path);
        }

        internal void SetActive(bool forceOverride = false)
        {
            foreach (var libTree in _LibContainer.LibTrees.Values)
            {
                libTree.SetActive(forceOverride);
            }
        }

        /// <summary>
        /// Stores the full path under "LBR" in each tree's data and initialises each tree with the
        /// file.
        /// </summary>
        private void SetFileName(FileInfo file)
        {
            foreach (var libTree in _LibContainer.LibTrees.Values)
            {
                libTree.LibData.set("LBR", file.FullName);
                libTree.Init(file);
            }
        }

        internal string GetSourceId(LibObjectDefinition definition)
        {
            return _LibContainer.GetLeafSourceId(definition.Id);
        }

        /// <summary>
        /// FileInfo keeps its state from when it was created, so after a successful write a new
        /// instance is made to refresh Exists and IsReadOnly.
        /// </summary>
        public bool Save()
        {
            if (IsReadOnly)
                throw new InvalidOperationException();
            //cataloge path could have been customized or serialized active flags may cause a problem.
            //the lib was opened in AC lib browser it may be in archived mode
            SetActive(true);
            var success = Save(LibFile);
            if (success)
                LibFile = new FileInfo(LibFile.FullName);
            return success;
        }

        /// <summary>
        /// After a successful write the reader switches to the new file: the trees get the new
        /// name, and the source type becomes File, so a DWG or unsaved temp library becomes
        /// writable.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            //cataloge path could have been customized or serialized active flags may cause a problem.
            //the lib was opened in AC lib browser it may be in archived mode
            SetActive(true);
            var success = Save(file);
            if (success)
            {
                LibFile = new FileInfo(file.FullName);
                SetFileName(LibFile);
                SourceType = LibSourceType.File;
            }
            return success;
        }

        /// <summary>
        /// Builds the header and merges every tree's "LIB" branch into it; the result of d_bwrite
        /// is returned as the success flag.
        /// </summary>
        private bool Save(FileInfo file)
        {
            var newData = CreateLibDataHeader(file);
            foreach (var tree in _LibContainer.LibTrees.Values)
            {
                MergeData(newData, tree.LibData.get("LIB"), null);
            }
            return Cpl_Net.Main.d_bwrite(null, file.FullName, newData);
        }

        /// <summary>
        /// A file that already exists keeps its creation time, and a new one gets the same time for
        /// creation and change; all header values sit under the empty root key.
        /// </summary>
        internal static Cpl_Net.DataItem CreateLibDataHeader(FileInfo file)
        {
            var dataItem = new Cpl_Net.DataItem();
            var changeTime = DateTime.UtcNow;
            var createTime = file.Exists ? file.CreationTimeUtc : changeTime;
            dataItem.set(new[] { "", "TYPE" }, "LIBRARY");
            dataItem.set(new[] { "", "FORMAT" }, "2014");
            dataItem.set(new[] { "", "CREATE" }, createTime);
            dataItem.set(new[] { "", "CHANGE" }, changeTime);
            return dataItem;
        }

        /// <summary>
        /// Copies the source into the target without replacing existing entries: when a key already
        /// exists in the target, the merge goes one level deeper, and otherwise the whole source
        /// subtree is set; for example, when target has { "", "TYPE" } and source has { "", "X" },
        /// only { "", "X" } is added.
        /// </summary>
        internal static void MergeData(Cpl_Net.DataItem target, Cpl_Net.DataItem source, Stack<object> path)
        {
            if (source is null || target is null) return;
            path = path ?? new Stack<object>();
            object[] keys = new object[0];
            source.getKeyList(ref keys, ConvertToKey(path));
            foreach (var key in keys)
            {
                path.Push(key);
                var dataKey = ConvertToKey(path);
                if (target.HasItem(dataKey))
                {
                    MergeData(target, source, path);
                }
                else
                {
                    target.set(dataKey, source.get(dataKey));
                }
                path.Pop();
            }
        }

        public void PurgeAll(Library library)
        {
            throw new NotImplementedException();
        }

        public void Purge(Library library)
        {
            throw new NotImplementedException();
        }

        public bool Delete(LibObjectDefinition definition)
        {
            _LibContainer.Remove(definition);
            return true;
        }

        /// <summary>
        /// Removes every definition in the folder, as collected by CollectDefinitions, before
        /// removing the folder node itself.
        /// </summary>
        public bool Delete(LibraryFolder folder)
        {
            var defs = folder.CollectDefinitions();
            foreach (var def in defs)
            {
                Delete(def);
            }
            _LibContainer.Remove(folder);
            return true;
        }

        /// <summary>
        /// The leaf id is read before and after renaming, so references in other definitions can be
        /// rewritten from the old id to the new one.
        /// </summary>
        public void Rename(LibObjectDefinition definition, string newName)
        {
            string oldLibId = _LibContainer.GetLeafSourceId(definition.Id);
            _LibContainer.Rename(definition, newName);
            string newLibId = _LibContainer.GetLeafSourceId(definition.Id);
            UpdateReferences(definition, oldLibId, newLibId);
            _LibContainer.RefreshTree();
        }

        /// <summary>
        /// Both node paths are captured around the rename so the leaf ids below the folder and the
        /// references to them can be moved from the old path to the new one.
        /// </summary>
        public void Rename(LibraryFolder folder, string newName)
        {
            string oldPath = _LibContainer.GetNodeSourceId(folder.Id);
            _LibContainer.Rename(folder, newName);
            string newPath = _LibContainer.GetNodeSourceId(folder.Id);
            UpdateReferences(folder, oldPath, newPath);
            _LibContainer.RefreshTree();
        }

        /// <summary>
        /// Walks the folder's items and all nested subfolders recursively, replacing the old root
        /// path prefix in every leaf and node id below it.
        /// </summary>
        private void UpdateChildSourceIds(LibraryFolder folder, string oldRootPath, string newRootPath)
        {
            foreach (var def in ((Tree<LibObjectDefinition>)folder).Items)
            {
                UpdateSourceId(def, oldRootPath, newRootPath);
            }
            foreach (var child in folder.Folders)
            {
                UpdateSourceId(child, oldRootPath, newRootPath);
                UpdateChildSourceIds(child, oldRootPath, newRootPath);
            }
        }

        /// <summary>
        /// Splits the id after its last '@' and swaps the path prefix; for "LIB@t@A\B\x" with old
        /// root "A" and new root "C", the prefix "LIB@t@" is kept and the new id is "LIB@t@C\B\x".
        /// </summary>
        private void UpdateSourceId(LibObjectDefinition definition, string oldRootPath, string newRootPath)
        {
            string sourceId = _LibContainer.GetLeafSourceId(definition.Id);
            int index = sourceId.LastIndexOf('@');
            var prefix = sourceId.Substring(0, index + 1);
            var path = sourceId.Substring(index + 1);
            if (!path.StartsWith(oldRootPath))
                return;
            path = newRootPath + path.Substring(oldRootPath.Length);
            string newSourceId = prefix + path;
            _LibContainer.UpdateLeafId(sourceId, newSourceId);
        }

        private void UpdateSourceId(LibraryFolder folder, string oldRootPath, string newRootPath)
        {
            string path = _LibContainer.GetNodeSourceId(folder.Id);
            if (!path.StartsWith(oldRootPath))
                return;
            var newPath = newRootPath + path.Substring(oldRootPath.Length);
            _LibContainer.UpdateNodeId(path, newPath);
        }

        /// <summary>
        /// Nothing is rewritten when either id is empty, when both are equal or for macro
        /// definitions; otherwise the old id is replaced by the new one inside each definition that
        /// references this one.
        /// </summary>
        private void UpdateReferences(LibObjectDefinition definition, string oldId, string newId)
        {
            if (string.IsNullOrEmpty(oldId) || string.IsNullOrEmpty(newId))
                return;
            if (oldId == newId)
                return;
            var defLibType = definition.ObjectType.ToLibraryType();
            if (defLibType == LibraryType.Macros)
                return;
            var refDefinitions = definition.IsReferencedBy;
            foreach (var refDef in refDefinitions)
            {
                var refId = _LibContainer.GetLeafSourceId(refDef);
                Cpl_Net.LibTree.RefReplace(defLibType.ToStringType(), refId, oldId, newId);
            }
        }

        private void UpdateReferences(LibraryFolder folder, string oldPath, string newPath)
        {
            if (oldPath == newPath)
                return;
            // The leaf ids are copied before the child ids change, so each definition's old id can
            // still be found by its Guid afterwards.
            var leafDic = _LibContainer.GetLeafIds();
            UpdateChildSourceIds(folder, oldPath, newPath);
            foreach(var def in folder.CollectDefinitions())
            {
                string oldId = leafDic.FirstOrDefault(pair => pair.Value == def.Id).Key;
                string newId = _LibContainer.GetLeafSourceId(def.Id);
                UpdateReferences(def, oldId, newId);
            }
        }

        /// <summary>
        /// Moves the leaf only in the tree of the definition's type, keeping the current name when
        /// newName is blank, and then updates the id map and the references.
        /// </summary>
        public void Move(LibObjectDefinition definition, LibraryFolder target, string newName)
        {
            var libType = definition.ObjectType.ToLibraryType();
            var oldFullId = _LibContainer.GetLeafSourceId(definition.Id);
            var targetId = _LibContainer.GetNodeSourceId(target.Id);
            var name = string.IsNullOrWhiteSpace(newName) ? definition.Name : newName;
            var newFullId = _LibContainer.LibTrees[libType].MoveLeaf(oldFullId, targetId, name);
            _LibContainer.UpdateLeafId(oldFullId, newFullId);
            UpdateReferences(definition, oldFullId, newFullId);
            _LibContainer.RefreshTree();
        }

        /// <summary>
        /// A target with an empty Guid stands for the root, giving an empty target path; the node
        /// is moved in every tree, and the id from the last tree is the one recorded.
        /// </summary>
        public void Move(LibraryFolder folder, LibraryFolder target, string newName)
        {
            var oldId = _LibContainer.GetNodeSourceId(folder.Id);
            var targetId = target.Id == Guid.Empty ? string.Empty : _LibContainer.GetNodeSourceId(target.Id);
            var nodeName = string.IsNullOrWhiteSpace(newName) ? folder.Name : newName;
            var newId = oldId;
            foreach (var tree in _LibContainer.LibTrees.Values)
            {
                newId = tree.MoveNode(oldId, targetId, nodeName);
            }
            _LibContainer.UpdateNodeId(oldId, newId);
            UpdateReferences(folder, oldId, newId);
            _LibContainer.RefreshTree();
        }

        /// <summary>
        /// Folder ids are backslash-joined paths, so creating "New" under "A" gives "A\New", while
        /// a target with a blank id puts the folder at the root as "New".
        /// </summary>
        public LibraryFolder CreateFolder(LibraryFolder target, string name)
        {
            var dataItem = CreateFolderData(DateTime.UtcNow, DateTime.UtcNow, string.Empty);
            var targetId = _LibContainer.GetNodeSourceId(target.Id);
            var folderId = string.IsNullOrWhiteSpace(targetId) ? name : targetId + "\\" + name;
            foreach (var tree in _LibContainer.LibTrees.Values)
            {
                tree.CreateFolder(folderId, dataItem);
            }
            return _LibContainer.AddFolder(target, folderId);
        }

        internal static Cpl_Net.DataItem CreateFolderData(DateTime createTime, DateTime changeTime, string label)
        {
            var folderData = new Cpl_Net.DataItem();
            folderData.set("TYPE", "FOLDER");
            folderData.set("CREATE", createTime);
            folderData.set("CHANGE", changeTime);
            folderData.set("LABEL", label);
            return folderData;
        }

        /// <summary>
        /// Returns null when this library has no tree for the definition's type; the copy takes
        /// over the source's outgoing references before it is added to the target folder.
        /// </summary>
        public LibObjectDefinition Copy(LibObjectDefinition definition, LibraryFolder target, string newName)
        {
            var libType = definition.ObjectType.ToLibraryType();
            if (!_LibContainer.LibTrees.TryGetValue(libType, out var tree))
                return null;
            var sourceId = _LibContainer.GetLeafSourceId(definition.Id);
            var targetFolderId = _LibContainer.GetNodeSourceId(target.Id);
            var name = string.IsNullOrWhiteSpace(newName) ? definition.Name : newName;
            var newSourceId = tree.Copy(sourceId, targetFolderId, name);
            var references = definition.IsReferencing;
            _LibContainer.AddReferences(newSourceId, references);
            return _LibContainer.AddDefinition(newSourceId, target, libType);
        }

        /// <summary>
        /// Copies the folder node in every tree; the new id is the target path joined with the
        /// name, so copying "A" into "B" gives "B\A", and a leaf "LIB@t@A\x" is copied as
        /// "LIB@t@B\A\x".
        /// </summary>
        public LibraryFolder Copy(LibraryFolder folder, LibraryFolder target, string newName, ISet<LibraryObjectType> objectFilter)
        {
            var sourceFolderId = _LibContainer.GetNodeSourceId(folder.Id);
            var targetFolderId = _LibContainer.GetNodeSourceId(target.Id);
            var name = string.IsNullOrWhiteSpace(newName) ? folder.Name : newName;
            foreach (var lt in _LibContainer.LibTrees.Values)
            {
                lt.CopyNode(sourceFolderId, targetFolderId, name);
            }
            string newFolderId = string.IsNullOrWhiteSpace(targetFolderId) ? name : targetFolderId + "\\" + name;
            // The copies of definitions whose type the filter leaves out are removed again (not when
            // the folder was copied onto itself). A copy's id is the original's with the folder path
            // replaced, as in UpdateSourceId.
            foreach (var def in folder.CollectDefinitions().Where(d => objectFilter != null && newFolderId != sourceFolderId && !objectFilter.Contains(d.ObjectType)))
            {
                string sourceId = _LibContainer.GetLeafSourceId(def.Id);
                int index = sourceId.LastIndexOf('@') + 1;
                _LibContainer.LibTrees[def.ObjectType.ToLibraryType()].RemoveLeaf(sourceId.Substring(0, index) + newFolderId + sourceId.Substring(index + sourceFolderId.Length));
            }
            _LibContainer.RefreshTree();
            return _LibContainer.AddFolder(target, newFolderId);
        }

        /// <summary>
        /// Definitions of undefined type have no tree and are skipped; otherwise only the tree of
        /// the definition's type is updated.
        /// </summary>
        public void UpdateDescription(LibObjectDefinition definition, string newDescription)
        {
            if (definition.ObjectType == LibraryObjectType.Undefined)
                return;
            var libTreeKey = definition.ObjectType.ToLibraryType();
            var libTreeExt = _LibContainer.LibTrees[libTreeKey];
            var id = this._LibContainer.GetLeafSourceId(definition.Id);
            libTreeExt.UpdateLeafDescription(id, newDescription);
        }

        /// <summary>
        /// A folder exists in every type tree, so its description is updated in each of them.
        /// </summary>
        public void UpdateDescription(LibraryFolder folder, string newDescription)
        {
            foreach (var libTree in _LibContainer.LibTrees.Values)
            {
                var id = this._LibContainer.GetNodeSourceId(folder.Id);
                libTree.UpdateNodeDescription(id, newDescription);
            }
        }

        public bool ContainsHiddenItems(LibraryFolder folder)
        {
            return false;
        }
    }
}
