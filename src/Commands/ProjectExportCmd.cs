/*
 * Exports each build project listed in the BUILD_PROJECT dictionary to an XML file in ExportPath.
 * ExportPath and FilePrefix must be set before Run, which checks both. For each project whose tree
 * items are all valid, Run stores the target file path under *BUILD* TARGET and then calls the XML
 * project export. GetInvalidProjects uses the same check to list the names of the projects Run
 * skips.
 */
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.Build;
using CPL;
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ath_CSharp.Models.AthProject.Model;

namespace RalvoNor.Commands
{
    internal class ProjectExportCmd : ICommand
    {
        private bool _Active;

        public bool Active()
        {
            return _Active;
        }

        public string ExportPath { get; set; }

        public string FilePrefix { get; set; }

        /// <summary>
        /// Throws ArgumentException for a bad path or prefix; otherwise returns 0 whether or not
        /// any project was exported.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            if (!ValidatePath(ExportPath))
                throw new ArgumentException("parameter 1: invalid path");

            if (!ValidateFile(FilePrefix))
                throw new ArgumentException("parameter 2: invalid file name");

            var projectIds = GetProjectIds();
            var key = new DataKey(new object[] { "*BUILD*", "TARGET" });

            try
            {
                foreach (var projectId in projectIds)
                {
                    string projectName;
                    if (!IsProjectValid(projectId, out projectName))
                        continue;

                    // Each invalid file name character in the project name becomes an underscore,
                    // and a null name becomes empty; prefix exp with project A/B gives
                    // exp_A_B.xml.
                    var fileName = FilePrefix + "_" + string.Join("_", (projectName ?? "").Split(Path.GetInvalidFileNameChars())) + ".xml";
                    var filePath = Path.Combine(ExportPath, fileName);
                    // TARGET is set right before each export call, so each project gets its own
                    // path.
                    Cpl_Net.Main.cfgSet(key, filePath);
                    Ath_Net.Ath.exportFile(projectId, Ath_Net.ExportType.XMLProject);
                }
            }
            finally
            {
                // Clears TARGET even when an export throws.
                Cpl_Net.Main.cfgSet(key, null);
            }

            return 0;
        }

        private List<Ename> GetProjectIds()
        {
            var projects = new List<Ename>();
            var entryNames = Cpl_Net.Main.dictDir("BUILD_PROJECT");

            foreach (var entryName in entryNames)
            {
                var keyPath = new[] { "BUILD_PROJECT", entryName };
                Ename id = null;
                // Only entries whose record resolves to an id are collected; the rest are skipped.
                if (Cpl_Net.Main.dictXRec(ref id, keyPath, false))
                {
                    projects.Add(id);
                }
            }

            return projects;
        }

        /// <summary>
        /// Rejects null and any prefix that contains an invalid file name character; an empty
        /// prefix passes.
        /// </summary>
        private bool ValidateFile(string filePrefix)
        {
            if (filePrefix == null)
                return false;

            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            if (invalidFileNameChars.Any(c => filePrefix.Contains(c)))
                return false;

            return true;
        }

        private bool ValidatePath(string exportPath)
        {
            if (exportPath == null)
                return false;

            // check for invalid character
            var invalidPathChars = Path.GetInvalidPathChars();
            if (invalidPathChars.Any(c => exportPath.Contains(c)))
                return false;

            // check if directory does exist
            if (!Directory.Exists(exportPath))
                return false;

            return true;
        }

        internal List<string> GetInvalidProjects()
        {
            var incorrectProjectNames = new List<string>();
            foreach (var projectId in GetProjectIds())
            {
                string projectName;
                if (!IsProjectValid(projectId, out projectName))
                {
                    incorrectProjectNames.Add(projectName);
                }
            }

            return incorrectProjectNames;
        }

        /// <summary>
        /// Loads and updates the project, then reports it valid unless some item in its tree has
        /// IsValid false; the name is returned in both cases.
        /// </summary>
        private bool IsProjectValid(Ename id, out string projectName)
        {
            var project = new Project(id, true);
            project.Update(false);
            projectName = project.Name;
            var hasInvalidItem = project.GetTreeItems<Item>(true).Any(i => !i.IsValid);

            if (hasInvalidItem)
                return false;

            return true;
        }
    }
}
