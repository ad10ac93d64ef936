// Stands in for the platform's tree node holding items.
using System.Collections.Generic;

namespace Ath_CSharp.Models.Libs
{
    public partial class Tree<T>
    {
        private readonly List<T> _Items = new List<T>();

        public List<T> Items => _Items;
    }
}
