// Stands in for the platform's dialog view-model base: the window handle and the action that closes the dialog.
using System;
using System.ComponentModel;

namespace NetBase.VMs
{
    public partial class CommandVM : ViewModelBase
    {
        public IntPtr WindowHandle { get; set; }

        /// <summary>Closes the dialog with the given return code (set by the window that shows the view model).</summary>
        public Action<object> CompleteAction { get; set; }

        /// <summary>Called when the window closes; a view model may cancel it.</summary>
        public virtual void ClosingHandler(object sender, CancelEventArgs e)
        {
        }
    }
}

namespace PLATIUM.ViewModels.Core
{
    public partial class CommandVM : NetBase.VMs.CommandVM
    {
        private static Func<string, PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult> _MessageBox;

        /// <summary>Sets the message box the view models ask their questions with.</summary>
        public static void InitMessageBox(Func<string, PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult> messageBox)
        {
            _MessageBox = messageBox;
        }

        public static PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult ShowMessageBox(string message)
        {
            return _MessageBox != null ? _MessageBox(message) : PLATIUM.Views.Controls.GeneralMessageBox.MessageBoxResult.None;
        }
    }
}

namespace PLATIUM.Views.Controls.GeneralMessageBox
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }
}

namespace PLATIUM.Views.Controls
{
    using System.Collections.Generic;
    using PLATIUM.Views.Controls.GeneralMessageBox;

    /// <summary>The platform's message box; its answers are the user's, queued by the host console or a test.</summary>
    public static partial class GeneralMessageBoxHelper
    {
        public static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();

        public static System.Drawing.Icon Icon { get; private set; }
        public static string Title { get; private set; }
        public static string LastMessage { get; private set; }

        public static void Init(System.Drawing.Icon icon, string title)
        {
            Icon = icon;
            Title = title;
        }

        public static MessageBoxResult ShowMessageBox(string message)
        {
            LastMessage = message;
            return Answers.Count > 0 ? Answers.Dequeue() : MessageBoxResult.Cancel;
        }
    }
}

namespace PLATIUM.Views.CommandViews
{
    /// <summary>The platform's command dialogs: where they keep their placement, and the object type shown.</summary>
    public static partial class CommandView
    {
        public static string RegistryKey { get; private set; }

        public static string _ObjType;

        public static void SetRegistryKey(string key)
        {
            RegistryKey = key;
        }
    }
}
