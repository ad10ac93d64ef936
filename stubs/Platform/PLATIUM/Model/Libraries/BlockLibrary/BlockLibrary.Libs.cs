// Stands in for the platform's standard block library: its blocks, read from and written to the configuration ("*NORM_BLK*/BLOCKS").
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;

namespace PLATIUM.Model.Libraries.BlockLibrary
{
    public partial class BlockLibrary
    {
        private static readonly string[] _Key = { "*NORM_BLK*", "BLOCKS" };
        private readonly List<Block> _Blocks = new List<Block>();

        public IReadOnlyList<Block> Blocks => _Blocks;

        /// <summary>Reads the blocks of the configuration that the working drawing holds: each key a drawing block's name, its NAME the name shown.</summary>
        public int ReadBlocksCfg()
        {
            _Blocks.Clear();
            DataItem cfg = Main.cfgGet(_Key);
            if (cfg != null)
            {
                object[] keys = null;
                cfg.getKeyList(ref keys);
                Database db = HostApplicationServices.WorkingDatabase;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    var table = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    foreach (string key in keys.OfType<string>().Where(table.Has))
                    {
                        string name = key;
                        cfg.get(new object[] { key, "NAME" }, ref name);
                        _Blocks.Add(new Block(key, name));
                    }
                }
            }
            return _Blocks.Count;
        }

        /// <summary>Adds the drawing block to the library and the configuration.</summary>
        public Block CreateNewBlock(string internalName)
        {
            if (string.IsNullOrEmpty(internalName))
            {
                return null;
            }
            var block = new Block(internalName, internalName);
            _Blocks.RemoveAll(b => b.InternalName == internalName);
            _Blocks.Add(block);
            Main.cfgSet(_Key.Concat(new[] { internalName, "NAME" }).ToArray(), block.Name);
            return block;
        }
    }
}
