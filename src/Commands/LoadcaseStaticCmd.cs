using Cpl_Net;
using CPL;

namespace RalvoNor.Commands
{
    /// <summary>
    /// Load cases of the statics (configuration section *STIK*): a new load case, the load case of a drawing
    /// object, and the favourites the current load case (GEN) is initialized from.
    /// </summary>
    class LoadcaseStaticCmd : IObjCommand
    {
        private bool _Active;

        #region ICommand Members

        public bool Active()
        {
            return _Active;
        }

        /// <summary>
        /// Returns the result of the load case dialog.
        /// </summary>
        public int Run(string helpTopic = null)
        {
            return ShowDialog(helpTopic, null);
        }

        #endregion ICommand Members

        #region IObjCommand Members

        /// <summary>
        /// Opens the load case dialog on the given drawing object.
        /// </summary>
        public int Edit(Ename ename)
        {
            return ShowDialog(null, ename);
        }

        /// <summary>
        /// Copies the favourite with this index into the current load case; false when there is no such favourite.
        /// </summary>
        public bool initFavObj(int Index)
        {
            DataItem favourite = Main.cfgGet(new object[] { "*STIK*", "FAV", Index });
            if (favourite == null)
            {
                return false;
            }
            Main.cfgSet(new object[] { "*STIK*", "GEN" }, favourite);
            return true;
        }

        #endregion IObjCommand Members

        private int ShowDialog(string helpTopic, Ename ename)
        {
            _Active = true;

            var dlg = new Ath_CSharp.Dialoge.LoadcaseStaticDlg();
            if (helpTopic != null)
            {
                dlg.m_helpTopic = helpTopic;
            }
            dlg.obj = ename;
            dlg.ShowDialog();

            _Active = false;
            return dlg.m_ret;
        }
    }
}
