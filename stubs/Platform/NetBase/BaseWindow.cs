// Stands in for the platform's dialog window around a view (WPF): placement, sizing and the return code.
using System;
using System.Windows;
using System.Windows.Controls;

namespace NetBase.Views.Dicts
{
    /// <summary>The window's resources (styles); nothing is needed here.</summary>
    public partial class BaseWindowDict : ResourceDictionary
    {
    }
}

namespace NetBase.Views
{
    public partial class BaseWindow : Window
    {
        private Rect _CachedPosition;

        public BaseWindow(UserControl view, IntPtr owner, NetBase.Views.Dicts.BaseWindowDict dict)
        {
            Content = view;
            Resources.MergedDictionaries.Add(dict);
            Title = view?.GetType().Name;
            WindowHandle = new System.Windows.Interop.WindowInteropHelper(this) { Owner = owner }.EnsureHandle();
        }

        public IntPtr WindowHandle { get; }

        public int ReturnCode { get; private set; }

        public bool IsHeightResizeable { get; set; } = true;

        public bool IsWidthResizeable { get; set; } = true;

        public SizeToContent BaseWindowSizeToContent
        {
            get { return SizeToContent; }
            set { SizeToContent = value; }
        }

        public void SetReturnCodeAndClose(int code)
        {
            ReturnCode = code;
            Close();
        }

        public void CachePositionData()
        {
            _CachedPosition = new Rect(Left, Top, Width, Height);
        }

        /// <summary>Whether the rectangle lies at least partly on the virtual screen.</summary>
        public static bool IsVisibleArea(double left, double top, double width, double height)
        {
            var screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            return screen.IntersectsWith(new Rect(left, top, width, height));
        }
    }
}
