// Stands in for the platform's store of the dialogs' remembered values: one file per view model under a folder.
using System.Collections.Generic;
using System.IO;

namespace PLATIUM.ViewModels.Persistence
{
    public static partial class PersistentPropertyManager
    {
        /// <summary>The folder the remembered values are read from and written to.</summary>
        public static string DirectoryPath { get; set; }

        /// <summary>The remembered values of a view model (name=value lines), empty when none are stored.</summary>
        public static Dictionary<string, string> Read(string owner)
        {
            var values = new Dictionary<string, string>();
            string path = FilePath(owner);
            if (path == null || !File.Exists(path))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            return values;
        }

        /// <summary>Writes the values of a view model; without a folder nothing is written.</summary>
        public static void Write(string owner, Dictionary<string, string> values)
        {
            string path = FilePath(owner);
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var lines = new List<string>();
            foreach (var pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(path, lines);
        }

        private static string FilePath(string owner)
        {
            if (string.IsNullOrEmpty(DirectoryPath))
            {
                return null;
            }
            return Path.Combine(DirectoryPath.Replace('\\', Path.DirectorySeparatorChar), owner + ".properties");
        }
    }
}
