// Stands in for the platform's item number of a component in the assembly editor.
using System;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;
using NetBase.VMs;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    /// <summary>The item number of a component: editable at the top level only.</summary>
    public partial class ItemNumberVM : ViewModelBase
    {
        private readonly AssemblyPartVM _Owner;

        internal ItemNumberVM(AssemblyPartVM owner)
        {
            _Owner = owner;
        }

        public bool IsEnabled => _Owner.Parent == null && _Owner.Model is ComponentDefinition;

        public string Value
        {
            get { return _Owner.Model.ItemNumber; }
            set
            {
                ((ComponentDefinition)_Owner.Model).ItemNumber = value;
                OnPropertyChanged();
            }
        }
    }
}
