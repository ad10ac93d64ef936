/*
 * Lets the library UI list and edit the library definitions stored in the current drawing, through
 * a LibContainer built lazily from TypeFilter. ReadLibrary (or Init) must run first, since most
 * methods use _LibContainer without checking it. Imports take definitions from LibraryReader or
 * CatalogueReader sources through Main.lib_obj_import, then refresh the container and re-add it to
 * the target Library. Edits go through the container and drawing dictionary paths. SaveAs exports
 * every leaf into the "*OBJ_LIB*" config and writes the merged data to a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Cpl_Net;
using NetBase.Model.General;

namespace RalvoNor.Model.Libs {
  public class CurrentDwgLibReader : ILibraryReader {
    /// <summary>
    /// Null until Init runs and set back to null by both purge methods, so the next ReadLibrary
    /// rebuilds it.
    /// </summary>
    private LibContainer<LObjTreeExt, Ename, Ename> _LibContainer;

    /// <summary>
    /// Maps a folder id to its ContainsHiddenItems result; an entry, once added, is returned on
    /// every later call for that id.
    /// </summary>
    private readonly Dictionary<Guid, bool> _HiddenItemsCache = new Dictionary<Guid, bool>();
    
    public CurrentDwgLibReader(Bitmask<LibraryType> typeFilter) {
      TypeFilter = typeFilter;
    }
    
    private bool IsInitialized => _LibContainer != null;

    public Bitmask<LibraryType> TypeFilter { get; }

    public LibSourceType SourceType => LibSourceType.CurrentDwgLibrary;
    
    public FileInfo File => throw new InvalidOperationException("CurrentDwg doesn't have a file reference");
    
    public bool IsReadOnly => false;

    internal void Init() {
      if (IsInitialized) {
        return;
      }

      _LibContainer = new LibContainer<LObjTreeExt, Ename, Ename>(TypeFilter, true);
    }

    /// <summary>
    /// Fills lib from the container, creating the container on first use.
    /// </summary>
    public void ReadLibrary(Library lib) {
      if (!IsInitialized) {
        Init();
      }

      if (!IsInitialized) {
        throw new Exception("Reader not initialized");
      }

      _LibContainer.AddToLibrary(lib);
    }

    public LibObjectDefinition GetObjectDefinition(Guid id) {
      return _LibContainer.GetObjectDefinition(id);
    }

    public LibObjectDefinition GetObjectDefinition(Ename sourceId) {
      return _LibContainer.GetObjectDefinition(sourceId);
    }

    public Ename GetSourceId(Guid definitionId) {
      return _LibContainer.GetLeafSourceId(definitionId);
    }

    public Ename GetSourceId(LibObjectDefinition definition) {
      return _LibContainer.GetLeafSourceId(definition.Id);
    }

    /// <summary>
    /// Resolves the source id before importing, so a current-drawing source or an unknown reader
    /// type throws before anything is imported.
    /// </summary>
    public LibObjectDefinition Import(Library targetLibrary, Library sourceLibrary, LibObjectDefinition definition, IntPtr enableOverwrite) {
      if (!IsInitialized) {
        throw new InvalidOperationException("Library not initialized");
      }
      
      var sourceId = GetSourceId(sourceLibrary, definition);
      // Request data for new definition
      DataItem newDefinitions = new DataItem();
      // The finally puts the overwrite mode back to Prompt even when the import throws.
      try {
        LibraryHelper.SetOwrite(OWrite.Prompt);
        Import(sourceLibrary, definition, newDefinitions, enableOverwrite);
      }
      finally {
        LibraryHelper.SetOwrite(OWrite.Prompt);
      }

      // The tree is refreshed before AddToLibrary so targetLibrary also receives the newly
      // imported definitions.
      _LibContainer.RefreshTree();
      _LibContainer.AddToLibrary(targetLibrary);

      // The import result is keyed by the source id with its prefix swapped, e.g. "ATE@X" is
      // looked up as "LIB@X".
      sourceId = sourceId.Replace("ATE@", "LIB@");

      Ename newId = null;
      newDefinitions.get(sourceId, ref newId);
      // A missing entry means nothing was imported for this id, so the caller gets null.
      if (Ename.isNullOrEmpty(newId)) {
        return null;
      }

      return _LibContainer.GetObjectDefinition(newId);
    }

    /// <summary>
    /// Undefined object types are skipped silently rather than passed to the import call.
    /// </summary>
    private void Import(Library sourceLibrary, LibObjectDefinition definition, DataItem newDefinitions, IntPtr enableOverwrite) {
      if (definition.ObjectType == LibraryObjectType.Undefined) {
        return;
      }

      var sourceId = GetSourceId(sourceLibrary, definition);
      Main.lib_obj_import(LibraryHelper.ToLibraryStringType(definition.ObjectType), sourceId, newDefinitions, enableOverwrite);
    }
    
    /// <summary>
    /// Imports each source library's items into a fresh DataItem that is then discarded; the
    /// container is refreshed only once, after all libraries. A CurrentDwgLibReader source throws
    /// while libraries earlier in the dictionary's order stay imported.
    /// </summary>
    public void Import(Library targetLibrary, Dictionary<Library, List<LibObjectDefinition>> sortedItems, IntPtr enableOverwrite) {
      foreach (var pair in sortedItems) {
        var library = pair.Key;
        var items = pair.Value;
        switch (library.Reader) {
          case LibraryReader:
          case CatalogueReader:
            try {
              LibraryHelper.SetOwrite(OWrite.Prompt);
              var newDefinitions = new DataItem();
              foreach (var libObjectDefinition in items) {
                Import(library, libObjectDefinition, newDefinitions, enableOverwrite);
              }
            }
            finally {
              LibraryHelper.SetOwrite(OWrite.Prompt);
            }

            // Goes on to the next source library; only the two reader types above reach the
            // refresh after the loop.
            continue;

          case CurrentDwgLibReader:
            throw new InvalidOperationException();

          default:
            throw new NotImplementedException("Unknown library type");
        }
      }

      _LibContainer.RefreshTree();
      _LibContainer.AddToLibrary(targetLibrary);
    }

    /// <summary>
    /// Asks the source library's own reader for the id, deactivating a LibraryReader first; the
    /// current drawing cannot be an import source.
    /// </summary>
    private string GetSourceId(Library sourceLibrary, LibObjectDefinition definition) {
      string sourceId;
      switch (sourceLibrary.Reader) {
        case LibraryReader lr:
          lr.SetActive(false);
          sourceId = lr.GetSourceId(definition);
          break;

        case CatalogueReader cr:
          sourceId = cr.GetSourceId(definition);
          break;

        case CurrentDwgLibReader:
          throw new ArgumentException("Cannot import from current document");

        default:
          throw new NotImplementedException("Unknown library type");
      }

      return sourceId;
    }

    /// <summary>
    /// Returns null when the definition has no source id in the container; otherwise reads the
    /// drawing item's data through a pointer disposed on return.
    /// </summary>
    public DataItem GetDefinitionData(LibObjectDefinition definition) {
      var id = _LibContainer.GetLeafSourceId(definition.Id);

      if (Ename.isNullOrEmpty(id)) {
        return null;
      }

      using var data = DtaFilePointer.open(DtaType.DictionaryItem, DtaFilePointer.kReadWrite, id);
      return data.get(null);
    }

    public bool Save() {
      throw new InvalidOperationException();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "IntroduceOptionalParameters.Local")]
    public bool SaveAs(FileInfo file) {
      // The current "*OBJ_LIB*" and "*LIB_TREE*" values are kept here and cleared below, so the
      // export starts from empty entries; the finally restores both whatever happens.
      var libObj = Main.cfgGet("*OBJ_LIB*");
      var libTree = Main.cfgGet("*LIB_TREE*");
      Main.cfgSet("*LIB_TREE*", null);
      Main.cfgSet("*OBJ_LIB*", null);

      try {
        ExportToLib();

        var libData = LibraryReader.CreateLibDataHeader(file);
        // One merge per flag in TypeFilter, e.g. a filter with two flags merges two "LIB" subtrees
        // into libData.
        var stringTypes = TypeFilter.GetFlags().Select(type => LibraryHelper.ToStringType(type)).ToArray();
        foreach (var stringType in stringTypes) {
          LibraryReader.MergeData(libData, Main.cfgGet(new[] { "*OBJ_LIB*", stringType, "LIB" }), null);
        }

        return Main.d_bwrite(null, file.FullName, libData);
      }
      catch (Exception e) {
        ExceptionLogger.logException(e);
        return false;
      }
      finally {
        Main.cfgSet("*OBJ_LIB*", libObj);
        Main.cfgSet("*LIB_TREE*", libTree);
      }
    }

    /// <summary>
    /// Purges the drawing, empties library and drops the container, so ReadLibrary rebuilds
    /// everything from the purged drawing.
    /// </summary>
    public void PurgeAll(Library library) {
      Main.lib_dwg_purge();
      library.Clear();
      _LibContainer = null;
      ReadLibrary(library);
    }

    public void Purge(Library library) {
      // A library type whose value equals int.MaxValue passes null to the purge call; any other
      // value passes that type's string.
      Main.lib_dwg_purge((int)library.LibraryType.Value == int.MaxValue ? null : LibraryHelper.ToStringType(library.LibraryType.Value));
      library.Clear();
      _LibContainer = null;
      ReadLibrary(library);
    }

    /// <summary>
    /// Throws for referenced or used definitions; returns false when no source id exists, true
    /// after removing it from the container.
    /// </summary>
    public bool Delete(LibObjectDefinition definition) {
      if (definition.IsReferenced || definition.IsUsed) {
        throw new InvalidOperationException("Definition is used and cannot be removed");
      }

      var id = GetSourceId(definition);
      if (Ename.isNullOrEmpty(id)) {
        return false;
      }

      _LibContainer.Remove(definition);
      return true;
    }

    /// <summary>
    /// Refuses removal when any nested definition is referenced or used, or when the drawing
    /// dictionary holds entries the folder doesn't show.
    /// </summary>
    public bool Delete(LibraryFolder folder) {
      if (folder.CollectDefinitions().Any(x => x.IsReferenced || x.IsUsed)) {
        throw new InvalidOperationException("A definition in this folder is used and cannot be removed");
      }

      if (ContainsHiddenItems(folder)) {
        throw new InvalidOperationException("This folder contains hidden definitions and cannot be removed");
      }

      _LibContainer.Remove(folder);
      return true;
    }

    /// <summary>
    /// Exports every leaf the container knows, grouped by library type, with overwrite mode Yes
    /// during the loop and Prompt afterwards.
    /// </summary>
    internal void ExportToLib() {
      var leaves = _LibContainer.GetAllLeaves();

      LibraryHelper.SetOwrite(OWrite.Yes);
      Main.cfgSet(new[] { "*OBJ_LIB*", "ATTACH" }, 2);
      foreach (var entry in leaves) {
        var stringType = LibraryHelper.ToStringType(entry.Key);
        foreach (var id in entry.Value) {
          Main.lib_obj_export(stringType, id, new DataItem(), IntPtr.Zero);
        }
      }

      LibraryHelper.SetOwrite(OWrite.Prompt);
    }

    public void Rename(LibObjectDefinition definition, string newName) {
      _LibContainer.Rename(definition, newName);
    }

    public void Rename(LibraryFolder folder, string newName) {
      _LibContainer.Rename(folder, newName);
    }

    /// <summary>
    /// When newName is given, the definition carries a temporary GUID name while its dictionary
    /// path changes and takes newName only after the move.
    /// </summary>
    public void Move(LibObjectDefinition definition, LibraryFolder target, string newName) {
      var hasNewname = newName != null;
      if (newName != null) {
        var randomTempName = Guid.NewGuid().ToString();
        _LibContainer.Rename(definition, randomTempName);
      }

      var id = _LibContainer.GetLeafSourceId(definition.Id);
      var targetId = _LibContainer.GetNodeSourceId(target.Id);
      string[] path = { };

      // The first element of the target's dictionary path is dropped, e.g. ["X","A","B"] becomes
      // ["A","B"]; if objDictPath fails, path stays empty.
      if (Main.objDictPath(targetId, ref path)) {
        if (path.Length > 0) {
          // CPL_OBJ\\
          path = path.Skip(1).ToArray();
        }
      }

      Main.objDictPathSet(id, path);
      if (hasNewname) {
        _LibContainer.Rename(definition, newName);
      }
    }

    /// <summary>
    /// Same rename-around-move order as for definitions, but an invalid target dictionary throws
    /// instead of leaving an empty path.
    /// </summary>
    public void Move(LibraryFolder folder, LibraryFolder target, string newName) {
      var hasNewname = newName != null;
      var id = _LibContainer.GetNodeSourceId(folder.Id);
      // Guid.Empty marks the root folder, which has no node id and gets a fixed one-element path
      // below.
      var targetId = target.Id == Guid.Empty ? null : _LibContainer.GetNodeSourceId(target.Id);
      string[] path = null;

      if (Ename.isNullOrEmpty(targetId)) {
        // Is Library Root
        path = new[] { "CPL_OBJ" };
      }
      else if (Main.objDictPath(targetId, ref path)) {
        if (path.Length > 0) {
          // CPL_OBJ\\
          path = path.Skip(1).ToArray();
        }
      }
      else {
        throw new Exception("targetId is not a valid dictionary");
      }

      if (hasNewname) {
        var randomTempName = Guid.NewGuid().ToString();
        _LibContainer.Rename(folder, randomTempName);
      }

      Main.objDictPathSet(id, path);
      if (hasNewname) {
        _LibContainer.Rename(folder, newName);
      }
    }

    /// <summary>
    /// Joins target.Path and name and splits on backslashes, e.g. "A\\" plus "B" gives ["A","B"],
    /// then turns that into a dictionary path.
    /// </summary>
    public LibraryFolder CreateFolder(LibraryFolder target, string name) {
      string[] parts = (target.Path + name).Split('\\');
      string newPath = Main.ateRef("FOLDER", parts);
      string[] path = { };
      Main.atePath(newPath, out path, false);
      // Fewer than two path elements leaves no folder under the root, so no folder is created.
      if (path.Length < 2) {
        return null;
      }

      path[0] = "CPL_OBJ";

      var newId = Main.dictObj(path, true);
      if (Ename.isNullOrEmpty(newId)) {
        return null;
      }

      var date = DateTime.UtcNow;
      // The same UTC timestamp is passed for both dates of the new folder's data.
      var data = LibraryReader.CreateFolderData(date, date, string.Empty);
      using (var folderPointer = DtaFilePointer.open(DtaType.DictionaryFolder, DtaFilePointer.kReadWrite, newId)) {
        folderPointer.set(string.Empty, data);
      }

      // Only the first tree in LibTrees is refreshed; First throws if LibTrees is empty.
      var cplLibTree = _LibContainer.LibTrees.First().Value;
      cplLibTree.Refresh();

      return _LibContainer.AddFolder(target, newId);
    }

    /// <summary>
    /// Reports hidden items when the dictionary's entry count differs from the folder's item count,
    /// e.g. 5 entries against 4 items gives true.
    /// </summary>
    public bool ContainsHiddenItems(LibraryFolder folder) {
      if (_HiddenItemsCache.TryGetValue(folder.Id, out var cachedValue)) {
        return cachedValue;
      }

      var dictCount = Main.dictDir(_LibContainer.GetNodeSourceId(folder.Id), false).Count;
      var itemCount = folder.Items.Count;

      var value = dictCount != itemCount;
      _HiddenItemsCache.Add(folder.Id, value);
      return value;
    }

    /// <summary>
    /// Returns null when no tree exists for the definition's type or the leaf copy fails; otherwise
    /// copies the references, refreshes the tree and registers the copy.
    /// </summary>
    public LibObjectDefinition Copy(LibObjectDefinition definition, LibraryFolder target, string newName) {
      var libType = LibraryHelper.ToLibraryType(definition.ObjectType);
      if (!_LibContainer.LibTrees.TryGetValue(libType, out LObjTreeExt cplLibTree)) {
        return null;
      }

      var targetNodeId = _LibContainer.GetNodeSourceId(target.Id);
      var newSourceId = CopyLeaf(definition, targetNodeId, newName);
      if (Ename.isNullOrEmpty(newSourceId)) {
        return null;
      }

      var referencedIds = definition.IsReferencing;
      _LibContainer.AddReferences(newSourceId, referencedIds);
      cplLibTree.Refresh();

      return _LibContainer.AddDefinition(newSourceId, target, libType);
    }

    private Ename CopyLeaf(LibObjectDefinition definition, Ename targetNodeId, string newName) {
      var libType = LibraryHelper.ToLibraryType(definition.ObjectType);
      if (!_LibContainer.LibTrees.TryGetValue(libType, out LObjTreeExt cplLibTree)) {
        return null;
      }

      var sourceId = _LibContainer.GetLeafSourceId(definition.Id);
      // A blank or whitespace newName keeps the source definition's name.
      var name = string.IsNullOrWhiteSpace(newName) ? definition.Name : newName;
      return cplLibTree.CopyLeaf(sourceId, targetNodeId, name);
    }

    /// <summary>
    /// Copies the folder tree in the drawing, then refreshes the whole container before registering
    /// the new folder under target.
    /// </summary>
    public LibraryFolder Copy(LibraryFolder folder, LibraryFolder target, string newName, ISet<LibraryObjectType> objectFilter) {
      var targetNodeId = _LibContainer.GetNodeSourceId(target.Id);
      var newSourceId = CopyNode(folder, targetNodeId, newName, objectFilter);

      if (Ename.isNullOrEmpty(newSourceId)) {
        return null;
      }

      _LibContainer.RefreshTree();

      return _LibContainer.AddFolder(target, newSourceId);
    }

    /// <summary>
    /// Recursive: items pass objectFilter (null lets all through), while every subfolder is copied
    /// with its own name, even if the filter leaves it empty. Results of the item copies are not
    /// checked.
    /// </summary>
    private Ename CopyNode(LibraryFolder folder, Ename targetNodeId, string newName, ISet<LibraryObjectType> objectFilter) {
      var sourceId = _LibContainer.GetNodeSourceId(folder.Id);
      var name = string.IsNullOrWhiteSpace(newName) ? folder.Name : newName;
      
      // Copy Node non recursively 
      var newId = LObjTreeExt.CopyNode(sourceId, targetNodeId, name);
      if (Ename.isNullOrEmpty(newId)) {
        return null;
      }

      // Copy Items in node
      foreach (var libObjectDefinition in folder.Items) {
        if (objectFilter != null && !objectFilter.Contains(libObjectDefinition.ObjectType)) {
          continue;
        }

        CopyLeaf(libObjectDefinition, newId, null);
      }

      // Copy Folders in node
      foreach (var libraryFolder in folder.Folders) {
        CopyNode(libraryFolder, newId, null, objectFilter);
      }

      return newId;
    }

    /// <summary>
    /// Writes the description under DataKeys.EmptyLabel and does nothing when the definition has no
    /// source id.
    /// </summary>
    public void UpdateDescription(LibObjectDefinition definition, string newDescription) {
      var sourceId = _LibContainer.GetLeafSourceId(definition.Id);
      if (Ename.isNullOrEmpty(sourceId)) {
        return;
      }

      using var data = DtaFilePointer.open(DtaType.DictionaryItem, DtaFilePointer.kReadWrite, sourceId);
      data.SetValue(DataKeys.EmptyLabel, newDescription);
    }

    /// <summary>
    /// Same as for definitions, but opens the drawing entry as a folder.
    /// </summary>
    public void UpdateDescription(LibraryFolder folder, string newDescription) {
      var sourceId = _LibContainer.GetNodeSourceId(folder.Id);
      if (Ename.isNullOrEmpty(sourceId)) {
        return;
      }

      using var data = DtaFilePointer.open(DtaType.DictionaryFolder, DtaFilePointer.kReadWrite, sourceId);
      data.SetValue(DataKeys.EmptyLabel, newDescription);
    }
  }
}
