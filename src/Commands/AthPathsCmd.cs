/*
 * Command that shows the paths dialog bound to the AutoCAD paths view model and returns the
 * dialog's exit status.
 */
using Ath_CSharp.Views;
using CPL;

namespace RalvoNor.Commands
{
    class AthPathsCmd : ICommand
    {
        private bool _Active;

        #region ICommand Members

        public bool Active()
        {
            return _Active;
        }

        public int Run(string helpTopic = null)
        {
            _Active = true;

            AthPathsView view = new AthPathsView();
            AthPathsACADVM vm = new AthPathsACADVM();
            view.DataContext = vm;

            // Active reports true only while this modal call is open.
            int exitStatus = view.ShowModalWindow(null, false, true);
            _Active = false;

            return exitStatus;
        }

        #endregion ICommand Members
    }
}
