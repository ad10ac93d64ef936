// Stands in for the platform's window helpers: a view shown in the platform's dialog window.
using System;
using System.Windows.Controls;
using NetBase.Views;
using NetBase.Views.Dicts;

namespace PLATIUM.Views.Extensions
{
    public static partial class ViewExtensions
    {
        /// <summary>Shows the view with its view model over the owner; gives the window's return code.</summary>
        public static int ShowWindow(this UserControl view, NetBase.VMs.CommandVM vm, IntPtr owner, bool modal, bool showDialog)
        {
            var window = new BaseWindow(view, owner, new BaseWindowDict());
            view.DataContext = vm;
            if (vm != null)
            {
                vm.WindowHandle = window.WindowHandle;
                vm.CompleteAction = o => window.SetReturnCodeAndClose((int)o);
            }
            if (modal && showDialog)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
            return window.ReturnCode;
        }
    }
}
