// Stands in for the host's drawing tables (block table with model and paper space, layers, named objects, handles) and its drawing file, a plain text of blocks, layers and entities.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        private ObjectId _BlockTableId;
        private ObjectId _LayerTableId;
        private ObjectId _NamedObjectsDictionaryId;
        private ObjectId _ModelSpaceId;

        /// <summary>A drawing without a document (the default drawing's tables are made on first use).</summary>
        public Database(bool buildDefaultDrawing, bool noDocument) : this((Document)null)
        {
        }

        public bool TileMode { get; set; } = true;

        public ObjectId BlockTableId
        {
            get
            {
                EnsureTables();
                return _BlockTableId;
            }
        }

        public ObjectId LayerTableId
        {
            get
            {
                EnsureTables();
                return _LayerTableId;
            }
        }

        public ObjectId NamedObjectsDictionaryId
        {
            get
            {
                EnsureTables();
                return _NamedObjectsDictionaryId;
            }
        }

        public ObjectId CurrentSpaceId
        {
            get
            {
                EnsureTables();
                // Always model space here, even with TileMode false, whereas AutoCAD gives the
                // current paper space block then.
                return _ModelSpaceId;
            }
        }

        public ObjectId Clayer
        {
            // Always layer "0" in this stub, and the setter does nothing, unlike AutoCAD, where
            // setting it changes the current layer.
            get { return ((SymbolTable)Lookup(LayerTableId))["0"]; }
            set { }
        }

        /// <summary>The object of this drawing with the handle; null id when there is none.</summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle handle, int reserved)
        {
            DBObject obj;
            if (_Objects.TryGetValue(handle.Value, out obj) && obj.Database == this)
            {
                return obj.ObjectId;
            }
            if (createIfNotFound)
            {
                throw new InvalidOperationException("eNotImplemented: create by handle");
            }
            return ObjectId.Null;
        }

        private const string _FileHeader = "RALVONOR-DRAWING 1";

        /// <summary>Writes the layers and every block with its entities (class, DXF name, layer, colour, geometry), one per line.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            // The file is plain tab-separated text under this header, not a DWG as AutoCAD writes,
            // and the version argument is ignored; only the ReadDwgFile taking a FileOpenMode
            // reads it back.
            var lines = new List<string> { _FileHeader };
            foreach (ObjectId id in (SymbolTable)Lookup(LayerTableId))
            {
                var layer = (LayerTableRecord)Lookup(id);
                lines.Add("LAYER\t" + layer.Name + "\t" + (layer.IsLocked ? 1 : 0));
            }
            var blocks = (SymbolTable)Lookup(BlockTableId);
            foreach (ObjectId id in blocks)
            {
                lines.Add("BLOCK\t" + ((BlockTableRecord)Lookup(id)).Name);
            }
            foreach (ObjectId id in blocks)
            {
                var block = (BlockTableRecord)Lookup(id);
                lines.Add("IN\t" + block.Name);
                foreach (ObjectId entityId in block)
                {
                    var entity = (Entity)Lookup(entityId);
                    var numbers = new List<double>();
                    var texts = new List<string>();
                    entity.WriteGeometry(numbers, texts);
                    lines.Add(string.Join("\t", new[]
                    {
                        "ENTITY", entity.GetType().Name, entity.DxfName, entity.Layer,
                        ((int)entity.Color.ColorMethod).ToString(CultureInfo.InvariantCulture),
                        entity.Color.ColorIndex.ToString(CultureInfo.InvariantCulture),
                        entity.Color.ColorValue.ToArgb().ToString(CultureInfo.InvariantCulture),
                        string.Join("\u001f", texts),
                        string.Join(" ", numbers.Select(n => n.ToString("R", CultureInfo.InvariantCulture))),
                    }));
                }
            }
            File.WriteAllLines(fileName, lines);
            Filename = fileName;
        }

        /// <summary>Reads a drawing file written by SaveAs into this (empty) drawing.</summary>
        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            // Only files written by SaveAs are read; a real DWG ends in InvalidDataException here,
            // and the open mode, conversion flag and password are ignored.
            string[] lines = File.ReadAllLines(fileName);
            if (lines.Length == 0 || lines[0] != _FileHeader)
            {
                throw new InvalidDataException("eNotADrawing: " + fileName);
            }
            var layers = (LayerTable)Lookup(LayerTableId);
            var blocks = (BlockTable)Lookup(BlockTableId);
            BlockTableRecord current = null;
            foreach (string line in lines.Skip(1))
            {
                string[] f = line.Split('\t');
                switch (f[0])
                {
                    case "LAYER":
                        if (!layers.Has(f[1]))
                        {
                            layers.Add(new LayerTableRecord { Name = f[1] });
                        }
                        ((LayerTableRecord)Lookup(layers[f[1]])).IsLocked = f[2] == "1";
                        break;
                    case "BLOCK":
                        if (!blocks.Has(f[1]))
                        {
                            blocks.Add(new BlockTableRecord { Name = f[1] });
                        }
                        break;
                    case "IN":
                        current = (BlockTableRecord)Lookup(blocks[f[1]]);
                        break;
                    case "ENTITY":
                        Entity entity = NewEntity(f[1]);
                        entity.DxfName = f[2];
                        entity.Layer = f[3];
                        var method = (Colors.ColorMethod)int.Parse(f[4], CultureInfo.InvariantCulture);
                        entity.Color = method == Colors.ColorMethod.ByColor
                            ? Colors.Color.FromColor(System.Drawing.Color.FromArgb(int.Parse(f[6], CultureInfo.InvariantCulture)))
                            : Colors.Color.FromColorIndex(method, short.Parse(f[5], CultureInfo.InvariantCulture));
                        current.AppendEntity(entity);
                        var texts = new Queue<string>(f[7].Length == 0 ? new string[0] : f[7].Split('\u001f'));
                        var numbers = new Queue<double>(f[8].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture)));
                        entity.ReadGeometry(numbers, texts);
                        break;
                }
            }
            Filename = fileName;
        }

        /// <summary>
        /// Does nothing here, since ReadDwgFile has already read every line and keeps no file open.
        /// </summary>
        public void CloseInput(bool closeFile)
        {
        }

        private static Entity NewEntity(string className)
        {
            switch (className)
            {
                case nameof(Line):
                    return new Line();
                case nameof(Circle):
                    return new Circle();
                case nameof(Arc):
                    return new Arc();
                case nameof(Polyline):
                    return new Polyline();
                case nameof(Face):
                    return new Face();
                case nameof(SubDMesh):
                    return new SubDMesh();
                case nameof(Solid3d):
                    return new Solid3d();
                case nameof(BlockReference):
                    return new BlockReference();
                default:
                    return new Entity();
            }
        }

        /// <summary>Makes the tables of an empty drawing: model and paper space, layer "0", the named-objects dictionary.</summary>
        private void EnsureTables()
        {
            if (!_BlockTableId.IsNull)
            {
                return;
            }
            var blocks = new BlockTable();
            _BlockTableId = AddDBObject(blocks);
            _ModelSpaceId = blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            var layers = new LayerTable();
            _LayerTableId = AddDBObject(layers);
            layers.Add(new LayerTableRecord { Name = "0" });
            _NamedObjectsDictionaryId = AddDBObject(new DBDictionary());
        }

        /// <summary>Puts the object back under its id (a transaction's abort).</summary>
        internal static void Restore(DBObject state)
        {
            _Objects[state.ObjectId.OldId] = state;
        }

        /// <summary>Takes the object out of the drawing (the abort of the transaction that added it).</summary>
        internal static void Forget(ObjectId id)
        {
            _Objects.Remove(id.OldId);
        }
    }
}
