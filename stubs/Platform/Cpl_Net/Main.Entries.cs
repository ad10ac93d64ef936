// Stands in for the platform's panel overview: the list of the panels of a build or a pick, written to the output folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>The file name of the panel overview in the output folder.</summary>
        public const string PanelOverviewFile = "PanelOverview.txt";

        /// <summary>
        /// Writes the overview of the panels chosen in *PANEL_OVERVIEW*: the picked panels (OBJ), else the build
        /// (BUILD), one line each, into the file in OUTPUTPATH.
        /// </summary>
        public static void panel_overview()
        {
            string folder = "";
            cfgGet(new object[] { "*PANEL_OVERVIEW*", "OUTPUTPATH" }, ref folder);
            Ename build = new Ename();
            cfgGet(new object[] { "*PANEL_OVERVIEW*", "BUILD" }, ref build);
            Ename[] panels = new Ename[0];
            cfgGet(new object[] { "*PANEL_OVERVIEW*", "OBJ" }, ref panels);

            var lines = new List<string>();
            if (!build.isNull())
            {
                lines.Add("BUILD " + build.e0.ToString("x"));
            }
            else
            {
                lines.AddRange(panels.Where(p => p != null && !p.isNull()).Select(p => "PANEL " + p.e0.ToString("x")));
            }
            // The folder is stored with a trailing backslash; a bare one means the current folder.
            folder = folder.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar);
            if (folder.Length == 0)
            {
                folder = ".";
            }
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, PanelOverviewFile), lines);
        }
    }
}
