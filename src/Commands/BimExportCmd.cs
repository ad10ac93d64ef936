/*
 * Runs an interactive BIM export for one build node. The node comes either from a one-shot config
 * value or from a selection dialog. Run builds a BimProject from the drawing, merges in the IFC
 * attributes stored on the node, and shows the export dialog. On confirmation it writes either an
 * IFC file or a Revit family XML plus IFC; after an IFC export it stores the edited attributes
 * back on the node. The "*IFC_EXPORT_MODE*" config value is 0 while the dialog is in use and -1
 * once Run has finished.
 */
using Ath_CSharp.Dialoge;
using Ath_CSharp.Models.BimExport;
using Ath_CSharp.VMs.BIMExport;
using Ath_CSharp.Views.BIMExport;
using RalvoNor.Model.Ifc;
using CPL;
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using Message = Cpl_Net.Message;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Command behind the BIM export dialog; Active lets callers see whether Run is currently
    /// executing.
    /// </summary>
    class BimExportCmd : ICommand
    {
        /// <summary>
        /// Set at the start of Run and cleared before each of its return statements.
        /// </summary>
        private bool _Active;

        public bool Active()
        {
            return _Active;
        }

        /// <summary>
        /// Returns 0 when no build node is chosen or no output path is given, and 1 otherwise,
        /// including when the export dialog is cancelled.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            _Active = true;

            // Check for a pre-choosen BuildNode
            Ename projectId = new Ename();
            // The key is read and then cleared at once, so a preset node applies to this run only;
            // the next run falls back to the dialog unless the key is set again.
            object[] exportKey = new object[] { "*BUILD*", "EXPORT" };
            Main.cfgGet(exportKey, ref projectId);
            Main.cfgSet(exportKey, null);

            // The user is asked only when no node was preset.
            if (Ename.isNullOrEmpty(projectId))
            {
                // Select BuildNode Dialog
                projectId = SelectProject();
            }

            // The selection was cancelled or gave an empty id, so Run ends without touching the
            // export mode.
            if (Ename.isNullOrEmpty(projectId))
            {
                _Active = false;
                return 0;
            }

            int exportMode = 0;
            // Mode 0 holds while the export dialog runs; every later return in Run sets it back to
            // -1.
            Main.cfgSet(new object[] { "*IFC_EXPORT_MODE*", "MODE" }, exportMode);

            // Read BIM model data
            BimProject bimProject = InitializeBimData(projectId);

            // If there is no bim model found, create empty model
            // it should be filled with element attributes 
            if (bimProject == null)
            {
                // No BIM Items found
                bimProject = new BimProject();
            }

            // Null when the drawing holds no matching dictionary entry or reading fails; the view
            // model receives it as is.
            RevitExportParameterData revitExportParameter = ReadRevitExportParameterData();
            string acadDocumentName = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name;

            // Runs after the model exists, because stored attributes are applied to its items by
            // item number.
            ReadIFCAttributesinProject(projectId, ref bimProject);

            BimExportVM viewModel = new BimExportVM(bimProject, revitExportParameter, acadDocumentName);
            viewModel.HelpTopic = helpTopic;
            string path_Ifc = string.Empty;
            // A result of 1 means the user confirmed; any other value skips to resetting the mode
            // and returning 1.
            if (ExtensionMethods.ShowModalWindow(new BimExportView(), viewModel, true, true) == 1)
            {
                // Item numbers of the chosen items; both export branches hand them to the
                // exporter.
                List<string> selectedBimItemNumbers = viewModel.SelectedItems.Select(item => item.ItemNumber).ToList();

                // With an empty path Run warns, resets the mode to -1 and returns 0 without
                // exporting.
                if (viewModel.ExportPath.Length == 0)
                {
                    string message = (string)new Message("ATH_BIM_EXPORT_041", "Keine Ausgabedatei gewählt.");
                    string title = (string)new Message("ATH_BIM_EXPORT_040", "BIM-Export Error");
                    System.Windows.Forms.MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Main.cfgSet(new object[] { "*IFC_EXPORT_MODE*", "MODE" }, -1);
                    _Active = false;
                    return 0;
                }

                switch (viewModel.ExportType)
                {
                    case BimExportType.IFC:
                        // The IFC branch gives the exporter the selected items' attributes before
                        // writing, and passes the flag pair true, false, the reverse of the Revit
                        // branch.
                        RalvoNor.Model.Ifc.Exporter exporter = new RalvoNor.Model.Ifc.Exporter();
                        exporter.setAttributes(viewModel.SelectedItems);
                        exporter.ExportBimRevit(viewModel.ExportPath, selectedBimItemNumbers, true, false);

                        // Stores the attributes edited in the dialog on the build node, where
                        // ReadIFCAttributesinProject picks them up on the next run.
                        WriteIFCAttributesinProject(projectId, viewModel.SelectedItems);

                        // The success bubble appears only if the file exists after the export.
                        if (File.Exists(viewModel.ExportPath))
                        {
                            ShowBubbleMessage(viewModel.ExportPath, (string)new Message("ATH_BIM_EXPORT_026", "IFC-Export"));
                        }

                        break;

                    case BimExportType.REVIT_FAMILY:
                        // In this branch the dialog's context view model holds the edited Revit
                        // parameter rows.
                        RevitFamilyExportVM revitFamilyVM = viewModel.ContextVM as RevitFamilyExportVM;

                        RevitXmlData revitParams = revitFamilyVM.CurrentXMLParams;
                        // Each edited row is copied onto the parameter at the same index, so rows
                        // and parameterRevit are paired by position.
                        for (int index = 0; index < revitFamilyVM.RevitDataItems.Count; index++)
                        {
                            revitParams.parameterRevit[index].Name = revitFamilyVM.RevitDataItems[index].Name;
                            revitParams.parameterRevit[index].Parametertype = revitFamilyVM.RevitDataItems[index].ParameterType;
                            revitParams.parameterRevit[index].revUnit = revitFamilyVM.RevitDataItems[index].AttributeValueUnit;
                            revitParams.parameterRevit[index].revValue = revitFamilyVM.RevitDataItems[index].AttributeValue;
                        }

                        // Write revit export xml file
                        string platinumFilename = "";
                        string platinumdirectory = "";
                        // Splits the chosen path into a directory and a base name; with directory
                        // D and name N the files become D\N.xml and D\N.ifc.
                        revitParams.splitRevitdwgName(viewModel.ExportPath, ref platinumdirectory, ref platinumFilename);
                        string platinumXmlPath = platinumdirectory + "\\" + platinumFilename + ".xml";
                        // An existing XML is not overwritten; the user is warned and neither file
                        // is written.
                        if (File.Exists(platinumXmlPath))
                        {
                            string message = (string)new Message("ATH_BIM_EXPORT_039", "Revitfamilie-Export Datei existiert!");
                            string title = (string)new Message("ATH_BIM_EXPORT_040", "BIM-Export Error");
                            System.Windows.Forms.MessageBox.Show(platinumXmlPath + " " + message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            revitParams.WriteXML(platinumdirectory, platinumFilename);

                            // Write revit ifc export file
                            path_Ifc = platinumdirectory + "\\" + platinumFilename + ".ifc";
                            RalvoNor.Model.Ifc.Exporter exporter_Rvt = new RalvoNor.Model.Ifc.Exporter();

                            exporter_Rvt.ExportBimRevit(path_Ifc, selectedBimItemNumbers, false, true);
                        }

                        // If the XML already existed, path_Ifc is still empty, ChangeExtension
                        // returns it unchanged and no bubble appears; otherwise this checks the
                        // XML written above.
                        if (File.Exists(System.IO.Path.ChangeExtension(path_Ifc, ".xml")))
                        {
                            ShowBubbleMessage(System.IO.Path.ChangeExtension(path_Ifc, ".xml"), (string)new Message("ATH_BIM_EXPORT_027", "Revitfamilie-Export"));
                        }

                        break;

                    default:
                        break;
                }
            }

            // Reset, sonst bleibt der Mode Modal...
            exportMode = -1;
            Main.cfgSet(new object[] { "*IFC_EXPORT_MODE*", "MODE" }, exportMode);

            _Active = false;

            return 1;
        }

        /// <summary>
        /// Shows a tray bubble with the given title that names the written file, using the shared
        /// tray item.
        /// </summary>
        private void ShowBubbleMessage(string path, string title)
        {
            Autodesk.AutoCAD.Windows.TrayItemBubbleWindow tip = new Autodesk.AutoCAD.Windows.TrayItemBubbleWindow();
            tip.Title = title;
            tip.Text = System.IO.Path.GetFileName(path) + " " + (string)new Message("ATH_BIM_EXPORT_028", "erfolgreich geschrieben!");
            _TrayItem.ShowBubbleWindow(tip);
            Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.Update();
        }

        /// <summary>
        /// One tray item shared by all instances; the static constructor adds it to the status bar
        /// once.
        /// </summary>
        private static readonly Autodesk.AutoCAD.Windows.TrayItem _TrayItem = new Autodesk.AutoCAD.Windows.TrayItem();

        /// <summary>
        /// Runs before the class is first used, so the tray item is already on the status bar when
        /// ShowBubbleMessage shows a bubble on it.
        /// </summary>
        static BimExportCmd()
        {
            Autodesk.AutoCAD.ApplicationServices.Application.StatusBar.TrayItems.Add(_TrayItem);
        }

        /// <summary>
        /// Stores each item's attributes under the key ("IFC", item number) as a flat array
        /// alternating key and value; ReadIFCAttributesinProject reads this layout back.
        /// </summary>
        private void WriteIFCAttributesinProject(Ename projectId, List<BimItem> bimItems)
        {
            DtaFilePointer fp = null;

            if (!Ename.isNullOrEmpty(projectId))
            {
                fp = DtaFilePointer.open(DtaType.NODE, DtaFilePointer.kReadWrite, projectId, null);

                foreach (BimItem item in bimItems)
                {
                    // Two slots per attribute: attributes A=1 and B=2 give ["A","1","B","2"].
                    string[] attList = new string[item.Attributes.Count * 2];
                    int nInd = 0;

                    foreach (KeyValuePair<string, string> att in item.Attributes)
                    {
                        attList[nInd] = att.Key;
                        nInd++;
                        attList[nInd] = att.Value;
                        nInd++;
                    }

                    // Items with no attributes are skipped, so any entry stored earlier for such
                    // an item stays unchanged.
                    if (attList.Length > 0)
                    {
                        fp.set(new object[] { "IFC", item.ItemNumber }, attList);
                    }
                }

                DtaFilePointer.close(ref fp);
            }
        }

        /// <summary>
        /// Lists the item numbers stored under "IFC" on the node, rebuilds each flat key/value
        /// array into a dictionary and hands it to bimProject.ModifyAttributes.
        /// </summary>
        private void ReadIFCAttributesinProject(Ename projectId, ref BimProject bimProject)
        {
            DtaFilePointer fp = null;

            if (!Ename.isNullOrEmpty(projectId))
            {
                fp = DtaFilePointer.open(DtaType.NODE, DtaFilePointer.kReadWrite, projectId, null);

                //
                // suche alle
                //
                object[] itemNumbers = new object[] { };
                // Fills itemNumbers with the entries found under "IFC"; each is then used as a
                // string key.
                fp.lobjDir(new object[] { "IFC" }, ref itemNumbers);
                foreach (string itemNumber in itemNumbers)
                {
                    string[] attr = new string[] { };
                    if (fp.lobjGet(new object[] { "IFC", itemNumber }, ref attr))
                    {
                        if (attr.Length > 0)
                        {
                            IDictionary<string, string> dict = new Dictionary<string, string>();

                            // Steps by two, with attr[i] as the key and attr[i+1] as the value:
                            // ["A","1","B","2"] gives A→1 and B→2. Dictionary.Add throws if a key
                            // repeats within one item.
                            for (int index = 0; index < attr.Length; index += 2)
                            {
                                KeyValuePair<string, string> row = new KeyValuePair<string, string>(attr[index], attr[index + 1]);
                                dict.Add(row);
                            }
                            bimProject.ModifyAttributes(itemNumber, dict);
                        }
                    }
                }

                DtaFilePointer.close(ref fp);
            }
        }

        /// <summary>
        /// Searches the drawing's named objects dictionary under CPL_DICT, then ATH_REVIT, for an
        /// Xrecord that holds a "folder" tag. The entry name becomes XmlFilename and the value
        /// after the tag becomes Folder. Returns null when nothing is found or any lookup throws.
        /// </summary>
        private RevitExportParameterData ReadRevitExportParameterData()
        {
            string ERP_REVIT = "ATH_REVIT";
            string CPL_DICT = "CPL_DICT";

            string xmlFilename = "";
            string xfolder = "";

            var acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var acCurDb = acDoc.Database;
            bool gefunden = false;
            try
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Objekt in der Named Object Liste
                    Autodesk.AutoCAD.DatabaseServices.DBDictionary namedDictionary =
                        (Autodesk.AutoCAD.DatabaseServices.DBDictionary)trans.GetObject(acCurDb.NamedObjectsDictionaryId,
                                                    Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                    // CPL Verzeichnis
                    Autodesk.AutoCAD.DatabaseServices.DBDictionary cplDict = (Autodesk.AutoCAD.DatabaseServices.DBDictionary)trans.GetObject(namedDictionary.GetAt(CPL_DICT), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                    if (cplDict != null)
                    {
                        // ERP Verzeichnis
                        Autodesk.AutoCAD.DatabaseServices.DBDictionary erpDict = (Autodesk.AutoCAD.DatabaseServices.DBDictionary)trans.GetObject(cplDict.GetAt(ERP_REVIT), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                        // Every entry is scanned; when several hold a "folder" tag, the last match
                        // wins.
                        foreach (Autodesk.AutoCAD.DatabaseServices.DBDictionaryEntry entry in erpDict)
                        {
                            Autodesk.AutoCAD.DatabaseServices.Xrecord componentXrec = (Autodesk.AutoCAD.DatabaseServices.Xrecord)trans.GetObject(erpDict.GetAt(entry.Key), Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if ((componentXrec != null) && (componentXrec.Data != null))
                            {
                                Autodesk.AutoCAD.DatabaseServices.TypedValue[] dataArray = componentXrec.Data.AsArray();
                                for (int index = 0; index < dataArray.Length; index++)
                                {
                                    // The value after a "folder" marker is the folder path, and
                                    // index is advanced past it.
                                    if (dataArray[index].Value.ToString() == "folder")
                                    {
                                        // A "folder" marker at the end of the data, with no value
                                        // after it, is ignored.
                                        if (index + 1 < dataArray.Length)
                                        {
                                            xmlFilename = entry.Key;
                                            xfolder = (string)dataArray[index + 1].Value;
                                            gefunden = true;
                                            index++;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception while reading the dictionaries gives null rather than an error.
                return null;
            }
            if (gefunden)
            {
                RevitExportParameterData retVal = new RevitExportParameterData();
                retVal.XmlFilename = xmlFilename;
                retVal.Folder = xfolder;
                return retVal;
            }

            return null;
        }

        /// <summary>
        /// Displays a selection dialog for BuildNodes.
        /// </summary>
        /// <returns>Id of the selected BuildNode (or null-Id if there is none)</returns>
        private Ename SelectProject()
        {
            return BuildSelectDlg.SelectNode(false);
        }

        /// <summary>
        /// Initializes the model with its elements matching the target project.
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        private BimProject InitializeBimData(Ename projectId)
        {
            // Reset all BIM data
            Main.cfgSet("*IFC_OBJECTS*", null);
            Main.cfgSet("*IFC_PROJECT*", null);

            // Map BIM model elements to drawing elements
            Main.ifc_export_map(projectId);

            // ExportBim works on the mapping built just above; when it returns null, Run replaces
            // the result with an empty BimProject.
            Exporter exporter = new Exporter();
            return exporter.ExportBim();
        }
    }
}
