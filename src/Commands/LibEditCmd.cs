/*
 * Opens the library editor on the current drawing's library. The editor gets a factory for every
 * library type and the LibLoadCmd this command was built with. Run returns 1 whatever the dialog
 * result is.
 */
using Ath_CSharp.Models.General;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries;
using Ath_CSharp.Views.Libraries;
using RalvoNor.Model.Libs;
using CPL;

namespace RalvoNor.Commands
{
    class LibEditCmd : ICommand
    {
        public bool Active()
        {
            return _Active;
        }

        private bool _Active;

        private readonly LibLoadCmd _LibLoadCmd;

        /// <summary>
        /// The load command is kept and passed to every edit view model this command creates.
        /// </summary>
        public LibEditCmd(LibLoadCmd libLoadCmd) 
        {
            _LibLoadCmd = libLoadCmd;
        }

        public int Run(string helpTopic = null)
        {
            _Active = true;

            // With LibraryType.ALL the factory covers every library type.
            LibraryFactory libFactory = LibraryFactory.Create(LibraryType.ALL);

            // Opens on the current drawing's library of every type; the edit dialog has no type filter.
            LibEditVM viewModel = new LibEditVM(libFactory.Create(LibSourceType.CurrentDwg), libFactory, 
                _LibLoadCmd, new LibObjectPreviewFactory(), new LibObjectTest());

            viewModel.HelpTopic = helpTopic;

            ExtensionMethods.ShowModalWindow(new LibEditView(), viewModel, true, true);

            _Active = false;

            return 1;
        }
    }
}
