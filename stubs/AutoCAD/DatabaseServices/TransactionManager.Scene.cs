// Stands in for the host's open transactions of a drawing: the newest is the top one.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class TransactionManager
    {
        private readonly List<Transaction> _Open = new List<Transaction>();

        public Transaction TopTransaction => _Open.Count > 0 ? _Open[_Open.Count - 1] : null;

        public int NumberOfActiveTransactions => _Open.Count;

        private Transaction Open(Transaction transaction)
        {
            _Open.Add(transaction);
            return transaction;
        }

        internal void Close(Transaction transaction)
        {
            _Open.Remove(transaction);
        }
    }
}
