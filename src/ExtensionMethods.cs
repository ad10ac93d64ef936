/*
 * Shows WPF dialogs modally over AutoCAD and chains their owners through a handle stack kept by
 * Dlg. GetOwnerHandle takes the top of that stack, or AutoCAD's main window when the stack is
 * empty. Each dialog's handle is pushed while the dialog is shown and popped in finally, so a
 * dialog opened from inside another is owned by it. The two CommandVM overloads also connect the
 * view model to the window through its handle, a completion callback that closes with a return
 * code, and the Closing handler, which is removed afterwards. The WindowProperties overload also
 * restores and records the dialog's bounds. ExecuteWithUserInteraction depends on the handle set
 * there.
 */
using Autodesk.AutoCAD.ApplicationServices;
using CPL;
using NetBase.VMs;
using PLATIUM.ViewModels.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using Cpl_Net;
using NetBase.Views;
using NetBase.Views.Dicts;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RalvoNor
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// The view model comes from the argument or, when that is null, from the view's
        /// DataContext. It may still be null, and then the dialog runs without completion or
        /// closing hooks and only its own ReturnCode is reported. Sizing is manual, and both resize
        /// flags default to true.
        /// </summary>
        public static int ShowModalWindow(this UserControl view, NetBase.VMs.CommandVM dataContext = null, bool isHeightResizeable = true, bool isWidthResizeable = true)
        {
            IntPtr handle = GetOwnerHandle();

            var cvm = dataContext ?? view.DataContext as NetBase.VMs.CommandVM;

            BaseWindowDict dict = new BaseWindowDict();
            var dlg = new BaseWindow(view, handle, dict)
            {
                IsHeightResizeable = isHeightResizeable,
                IsWidthResizeable = isWidthResizeable,
            };

            view.DataContext = cvm;
            if (cvm != null)
            {
                // ウィンドウハンドルを渡すだけで、実質DialogResultの代替品
                cvm.WindowHandle = dlg.WindowHandle;
                // The value passed to CompleteAction is unboxed as int, so a view model that
                // passes anything other than an int gets an InvalidCastException.
                cvm.CompleteAction = o =>
                {
                    dlg.SetReturnCodeAndClose((int)o);
                };
                dlg.Closing += cvm.ClosingHandler;
            }

            dlg.BaseWindowSizeToContent = SizeToContent.Manual;

            // The handle is pushed before the dialog is shown, so dialogs opened from inside it
            // find it as their owner. The pop in finally keeps the stack balanced even if showing
            // throws.
            Dlg.stackPush(dlg.WindowHandle);   // WPFダイアログ用のスタック
            try
            {
                Application.ShowModalWindow(handle, dlg);
            }
            finally
            {
                Dlg.stackPop();
            }

            if (cvm != null)
            {
                // Removing the handler after the dialog closes stops the view model's handler from
                // staying attached to this window.
                dlg.Closing -= cvm.ClosingHandler;
            }

            return dlg.ReturnCode;
        }

        /// <summary>
        /// If any of the four stored values is NaN, which is the WindowProperties default, the
        /// dialog centres on its owner; e.g. Left=100 with Top=NaN still centres. A complete
        /// rectangle is reused only when BaseWindow.IsVisibleArea accepts it. The focus callback
        /// runs last in every case.
        /// </summary>
        private static void SetSizes(BaseWindow dlg, WindowProperties props)
        {
            dlg.IsHeightResizeable = props.IsHeightResizeable;
            dlg.IsWidthResizeable = props.IsWidthResizeable;
            dlg.BaseWindowSizeToContent = props.SizeToContent;

            if (double.IsNaN(props.Left) || double.IsNaN(props.Top) || double.IsNaN(props.Width) || double.IsNaN(props.Height))
            {
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                if (BaseWindow.IsVisibleArea(props.Left, props.Top, props.Width, props.Height))
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.Manual;
                    dlg.Left = props.Left;
                    dlg.Top = props.Top;
                    dlg.Width = props.Width;
                    dlg.Height = props.Height;

                    dlg.CachePositionData();
                }
                else
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            }

            props.ActivateFocus();
        }

        /// <summary>
        /// Writes the final bounds back, so the next call with the same WindowProperties reopens
        /// the dialog where it was closed.
        /// </summary>
        private static void GetSizes(WindowProperties props, BaseWindow dlg)
        {
            props.Left = dlg.Left;
            props.Top = dlg.Top;
            props.Width = dlg.Width;
            props.Height = dlg.Height;
        }

        public static int ShowModalWindow(this PLATIUM.ViewModels.Core.CommandVM dataContext, WindowProperties winProps)
        {
            IntPtr handle = GetOwnerHandle();

            // dataContext is the extension receiver. Only when it is null is the view's
            // DataContext used, cast with `as`.
            var cvm = dataContext ?? winProps.View.DataContext as PLATIUM.ViewModels.Core.CommandVM;

            BaseWindowDict dict = new BaseWindowDict();
            var dlg = new BaseWindow(winProps.View, handle, dict);

            winProps.View.DataContext = cvm;
            if (cvm != null)
            {
            // ウィンドウハンドルを渡すだけで、実質DialogResultの代替品
                cvm.WindowHandle = dlg.WindowHandle;
                cvm.CompleteAction = o =>
                {
                    dlg.SetReturnCodeAndClose((int)o);
                };
                dlg.Closing += cvm.ClosingHandler;
            }

            // Stored bounds are applied after the view-model hooks and before the handle is pushed
            // and the dialog shown.
            SetSizes(dlg, winProps);

            Dlg.stackPush(dlg.WindowHandle);   // WPFダイアログ用のスタック
            try
            {
                Application.ShowModalWindow(handle, dlg);
            }
            finally
            {
                Dlg.stackPop();
            }
            if (cvm != null)
            {
                dlg.Closing -= cvm.ClosingHandler;
            }

            GetSizes(winProps, dlg);

            return dlg.ReturnCode;
        }

        /// <summary>
        /// AutoCAD標準の手法でウィンドウ表示を行います。
        /// </summary>
        /// <param name="window">表示するWindow</param>
        public static void ShowModalWindow(this Window window)
        {
            var acadHandle = GetOwnerHandle();

            // EnsureHandle creates the Win32 window with the owner already set before it is shown.
            // This overload does not push onto the Dlg stack, so dialogs opened from it get
            // whatever was on top before as their owner.
            new System.Windows.Interop.WindowInteropHelper(window) { Owner = acadHandle }.EnsureHandle();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowInTaskbar = false;
            Application.ShowModalWindow(acadHandle, window);
        }

        /// <summary>
        /// 自分が呼ばれた時点で開いている最前面の WPFダイアログのハンドルを取得するロジックをこのユーティリティに集約しています。
        /// WPFダイアログが開いていない場合は、AutoCAD の MainWindow Handle が取得されます。
        /// </summary>
        private static IntPtr GetOwnerHandle()
        {
            // IntPtr.Zero from stackPeek means no WPF dialog is on the stack.
            var handle = Dlg.stackPeek();    // 開いているWPFダイアログはスタックに積まれている
            if (handle == IntPtr.Zero)        // ないのであればAutoCADのメインウィンドウがオーナー
            {
                //---オーナー情報にはAutoCADウィンドウのハンドルを渡す  
                return Application.MainWindow.Handle;
            }
            return handle;
        }

        /// <summary>
        /// コマンドVMの WindowHandle プロパティに、ウィンドウのハンドルが設定されているかを前提とした処理です。
        /// CommandVM の WindowHandle プロパティは ShowModalWindow メソッドで値が設定されます。
        /// コールバック Action 又は Func 引数で渡されたコードが UserInteraction 状態で実行されます。
        ///
        /// ＜例＞
        /// vm.ExecuteWithUserInteraction(() =>
        /// {
        ///     ; // your code
        ///     ; //
        ///     return;
        ///  });
        /// 
        /// </summary>
        internal static void ExecuteWithUserInteraction(this NetBase.VMs.CommandVM vm, Action action)
        {
            // The handle is zero until ShowModalWindow has set it, so calling this earlier throws.
            // The using block ends the user interaction after the action, even if the action
            // throws; a null action does nothing.
            if (vm.WindowHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException(string.Format("{0} must be assigned to call {1}", nameof(vm.WindowHandle), nameof(ExecuteWithUserInteraction)));
            }
            using (Application.DocumentManager.MdiActiveDocument.Editor.StartUserInteraction(vm.WindowHandle))
            {
                action?.Invoke();
            }
        }

        /// <summary>
        /// 任意の型を返す前提の ExecuteWithUserInteraction メソッドです。
        /// </summary>
        internal static T ExecuteWithUserInteraction<T>(this NetBase.VMs.CommandVM vm, Func<T> action)
        {
            // Same guard as the Action overload, but here action is invoked without a null check,
            // so a null Func throws a NullReferenceException.
            if (vm.WindowHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException(string.Format("{0} must be assigned to call {1}", nameof(vm.WindowHandle), nameof(ExecuteWithUserInteraction)));
            }
            using (Application.DocumentManager.MdiActiveDocument.Editor.StartUserInteraction(vm.WindowHandle))
            {
                return action();
            }
        }
    }
}
