// Stands in for the platform's cut class reader: the library in the configuration and the exchange file generated from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cpl_Net;

namespace NetBase.Model.General
{
    /// <summary>
    /// The library lies in the configuration under *CPL_MAT* / CUT_CLASSES, one key per class name with its
    /// description as value. The exchange (dex) file, at *CPL_MAT* / CUT_DEX, holds one line per class:
    /// name, a tab, description.
    /// </summary>
    public static partial class CutClassReader
    {
        private static readonly object[] _LibraryKey = { "*CPL_MAT*", "CUT_CLASSES" };
        private static readonly object[] _DexKey = { "*CPL_MAT*", "CUT_DEX" };

        /// <summary>Reads the library; sorted: by name, else in the stored order.</summary>
        public static CutClassLibrary ReadFromCfg(bool sorted)
        {
            var library = new CutClassLibrary();
            DataItem stored = Main.cfgGet(_LibraryKey);
            if (stored != null)
            {
                IEnumerable<KeyValuePair<object, DataItem>> entries = stored.Children;
                if (sorted)
                {
                    entries = entries.OrderBy(e => Convert.ToString(e.Key), StringComparer.OrdinalIgnoreCase);
                }
                foreach (KeyValuePair<object, DataItem> entry in entries)
                {
                    library.Add(Convert.ToString(entry.Key), Convert.ToString(entry.Value.Value));
                }
            }
            return library;
        }

        /// <summary>Writes the library's classes; context classes are only shown, not stored.</summary>
        public static void WriteToCfg(CutClassLibrary library)
        {
            Main.cfgSet(_LibraryKey, null);
            foreach (CutClass cutClass in library.Items.Where(c => !c.IsContextClass && c.Name.Length > 0))
            {
                Main.cfgSet(new object[] { _LibraryKey[0], _LibraryKey[1], cutClass.Name }, cutClass.Description ?? "");
            }
        }

        /// <summary>The exchange file: the configured path, else CutClasses.dex in the user's application data.</summary>
        public static FileInfo GetDexFileInfo()
        {
            string path = "";
            Main.cfgGet(_DexKey, ref path);
            if (string.IsNullOrWhiteSpace(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CPL", "CutClasses.dex");
            }
            return new FileInfo(path);
        }

        /// <summary>Generates the exchange file from the library in the configuration.</summary>
        public static void WriteCfgToDexFile()
        {
            FileInfo file = GetDexFileInfo();
            file.Directory?.Create();
            File.WriteAllLines(file.FullName, ReadFromCfg(false).Items.Select(c => c.Name + "\t" + c.Description));
        }
    }
}
