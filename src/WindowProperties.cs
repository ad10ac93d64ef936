/*
 * Holds a dialog's last position and size, its view, a focus callback and a country code. The
 * WindowProperties overload of ShowModalWindow applies it through SetSizes and writes the final
 * bounds back.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalvoNor
{
    public class WindowProperties
    {
        /// <summary>
        /// NaN means no bounds have been recorded yet; SetSizes centres the window while any of the
        /// four values is NaN.
        /// </summary>
        public double Left { get; set; } = double.NaN;
        public double Top { get; set; } = double.NaN;
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public bool IsHeightResizeable { get; } = true;
        public bool IsWidthResizeable { get; } = true;
        private readonly UserControl _View;
        private readonly System.Action _FocusAction;
        private readonly string _CountryCode;

        internal WindowProperties(UserControl view, System.Action focusAction, string countryCode)
        {
            _View = view;
            _FocusAction = focusAction;
            _CountryCode = countryCode;
        }

        internal UserControl View => _View;

        public string CountryCode { get { return _CountryCode; } }

        /// <summary>
        /// The property has no setter or initializer, so it always holds the enum default,
        /// SizeToContent.Manual.
        /// </summary>
        public SizeToContent SizeToContent { get; }

        internal void ActivateFocus()
        {
            _FocusAction?.Invoke();
        }
    }
}
