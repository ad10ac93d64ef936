// Stands in for the platform's editable value of a view model: a value, whether it can be edited, and what a change does.
using System;

namespace Ath_CSharp.VMs.BarDefEditor
{
    public partial class ValueVM<T> : NetBase.VMs.ViewModelBase
    {
        private readonly Action<T> _Changed;
        private T _Value;
        private bool _IsEnabled = true;

        public ValueVM(T value, Action<T> changed = null)
        {
            _Value = value;
            _Changed = changed;
        }

        /// <summary>The value; setting a new one runs the change.</summary>
        public T Value
        {
            get { return _Value; }
            set
            {
                if (Equals(_Value, value))
                {
                    return;
                }
                _Value = value;
                OnPropertyChanged(nameof(Value));
                _Changed?.Invoke(value);
            }
        }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        /// <summary>Shows the value without running the change.</summary>
        public void SetValue(T value)
        {
            _Value = value;
            OnPropertyChanged(nameof(Value));
        }
    }
}
