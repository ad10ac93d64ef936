// Stands in for the platform's view model of the paths dialog: the application's paths in the configuration.
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.VMs
{
    /// <summary>
    /// The named paths of section *ATH_PATHS*. Accept writes them back, has the host reload its menus and
    /// ends the dialog with 1; Cancel ends it with 0 and writes nothing.
    /// </summary>
    public partial class AthPathsVM : NetBase.VMs.CommandVM
    {
        public const string Section = "*ATH_PATHS*";

        public AthPathsVM()
        {
            DataItem paths = Cpl_Net.Main.cfgGet(Section);
            if (paths != null)
            {
                foreach (KeyValuePair<object, DataItem> entry in paths.Children)
                {
                    Paths[System.Convert.ToString(entry.Key)] = System.Convert.ToString(entry.Value.Value);
                }
            }
        }

        /// <summary>The paths by name, as the user edits them.</summary>
        public IDictionary<string, string> Paths { get; } = new SortedDictionary<string, string>();

        public void Accept()
        {
            Cpl_Net.Main.cfgSet(Section, null);
            foreach (KeyValuePair<string, string> path in Paths)
            {
                Cpl_Net.Main.cfgSet(new object[] { Section, path.Key }, path.Value ?? "");
            }
            ReloadMenus();
            CompleteAction?.Invoke(1);
        }

        public void Cancel()
        {
            CompleteAction?.Invoke(0);
        }

        /// <summary>Has the host reload the menus, whose files may lie on the changed paths.</summary>
        protected virtual void ReloadMenus()
        {
        }
    }
}
