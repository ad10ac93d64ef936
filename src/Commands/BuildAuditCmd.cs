/*
 * Lets the user pick a project and reads its audit model. A null result only shows a no-defects
 * message. Otherwise the findings are shown in a modal window, and a result of 1 writes each
 * assigned item's value back through Main.buildAuditOrderSet.
 */
using System.Windows;

using Ath_CSharp.VMs.BuildAudit;
using Ath_CSharp.Models.BuildAudit;
using Cpl_Net;
using NetBase.VMs;
using Ath_CSharp.Views;
using Ath_CSharp.Dialoge;

namespace RalvoNor.Commands
{
    public class BuildAuditCmd : CPL.ICommand
    {
        private bool _Active = false;

        public bool Active()
        {
            return _Active;
        }

        public int Run(string helpTopic = null)
        {
            _Active = true;

            // A null or empty id from the selection ends the command with 0.
            Ename projectId = BuildSelectDlg.SelectProject(true);

            if (Ename.isNullOrEmpty(projectId))
            {
                _Active = false;
                return 0;
            }   

            ItemNumberDBChecker audit = BuildAuditReader.ReadModel(projectId);

            if (audit == null)
            {
                MessageBox.Show(new Message("ATH_BUILD_107", "Keine Maengel festgestellt"));
                _Active = false;
                return 0;
            }

            if (audit != null)
            {
                BuildAuditMainVM vm = new BuildAuditMainVM(audit);
                vm.HelpTopic = helpTopic;
                vm.WindowTitle = new Message("ATH_BUILD_AUDIT_006", "Projekt prüfen");
                // The window's result becomes Run's return value.
                int result = new BuildAuditView().ShowModalWindow(vm, true, true);

                //Setze die Positionsnummern aller Bauteile auf den Wert des Projektes wenn
                //das ganze Modell und nicht nur das Projekt geprüft worden ist.
                if(result == 1)
                {
                    foreach (var item in vm.CurrentBuildAudit.AssignedItems)
                    {
                        // Item1 identifies the object by class and key; Item2.Value is the value
                        // written to it.
                        Main.buildAuditOrderSet(item.Item1.ObjectClass, item.Item1.ObjKey, item.Item2.Value);
                    }
                }

                _Active = false;
                return result;
            }

            _Active = false;
            return 0;
        }
    }

}
