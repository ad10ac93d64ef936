// Stands in for the host's application services: the working database (the active drawing's unless another is set).
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HostApplicationServices
    {
        private static Database _WorkingDatabase;

        public static Database WorkingDatabase
        {
            get
            {
                return _WorkingDatabase ?? Application.DocumentManager.MdiActiveDocument?.Database;
            }
            set
            {
                // Setting the active drawing's database goes back to following the active drawing.
                _WorkingDatabase = value == Application.DocumentManager.MdiActiveDocument?.Database ? null : value;
            }
        }
    }
}
