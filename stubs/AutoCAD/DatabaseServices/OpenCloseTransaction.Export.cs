// Stands in for the host's transaction that opens and closes objects directly.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database database)
            : base(database)
        {
        }
    }
}
