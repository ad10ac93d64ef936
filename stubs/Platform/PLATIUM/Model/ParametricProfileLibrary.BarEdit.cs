// Stands in for the platform's library of parametric profiles: one file of parameters per profile in a folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PLATIUM.Model.Definitions
{
    public partial class ParametricProfileLibrary
    {
        public ParametricProfileLibrary(string folder)
        {
            Folder = folder.Replace('\\', Path.DirectorySeparatorChar);
        }

        public string Folder { get; }

        /// <summary>The names of the stored profiles, sorted.</summary>
        public IList<string> Names
        {
            get
            {
                if (!Directory.Exists(Folder))
                {
                    return new List<string>();
                }
                return Directory.GetFiles(Folder, "*.profile").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList();
            }
        }

        /// <summary>Stores a profile's parameters under its name (an existing one is replaced).</summary>
        public void Save(string name, IDictionary<string, double> parameters)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Path.Combine(Folder, name + ".profile"),
                parameters.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>The parameters of a stored profile, or null.</summary>
        public IDictionary<string, double> Load(string name)
        {
            string path = Path.Combine(Folder, name + ".profile");
            if (!File.Exists(path))
            {
                return null;
            }
            var parameters = new Dictionary<string, double>();
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    parameters[line.Substring(0, i)] = double.Parse(line.Substring(i + 1), CultureInfo.InvariantCulture);
                }
            }
            return parameters;
        }
    }
}
