// Stands in for the host's object id: opening its object through the drawing's top transaction.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct ObjectId
    {
        /// <summary>The object, opened in the top transaction of its drawing; there must be one.</summary>
        public DBObject GetObject(OpenMode mode)
        {
            Database database = Database;
            Transaction top = database?.TransactionManager.TopTransaction;
            if (top == null)
            {
                throw new InvalidOperationException("eNoActiveTransactions");
            }
            return top.GetObject(this, mode);
        }
    }
}
