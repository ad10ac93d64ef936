// Stands in for the platform's stored placement of the command dialogs, by dialog key.
using System.Collections.Generic;

namespace PLATIUM.Model.Application
{
    public partial class ApplicationSettings
    {
        private readonly Dictionary<string, WindowSettings> _WindowSettings = new Dictionary<string, WindowSettings>();

        /// <summary>The stored placement of a dialog, or null.</summary>
        public WindowSettings ReadWindowSettings(string key)
        {
            WindowSettings settings;
            return key != null && _WindowSettings.TryGetValue(key, out settings) ? settings : null;
        }

        /// <summary>The stored placement of an object editor with its column widths, or null.</summary>
        public EditViewSettings ReadEditViewSettings(string key)
        {
            return ReadWindowSettings(key) as EditViewSettings;
        }

        public void WriteWindowSettings(string key, WindowSettings settings)
        {
            _WindowSettings[key] = settings;
        }

        /// <summary>A dialog's position and size.</summary>
        public partial class WindowSettings
        {
            public WindowSettings(int left, int top, int width, int height)
            {
                Left = left;
                Top = top;
                Width = width;
                Height = height;
            }

            public int Left { get; }
            public int Top { get; }
            public int Width { get; }
            public int Height { get; }
        }

        /// <summary>An object editor's position and size with the star widths of its preview and property columns.</summary>
        public partial class EditViewSettings : WindowSettings
        {
            public EditViewSettings(int left, int top, int width, int height, int gdxColumnWidth, int propsColumnWidth)
                : base(left, top, width, height)
            {
                GDXColumnWidth = gdxColumnWidth;
                PropsColumnWidth = propsColumnWidth;
            }

            public int? GDXColumnWidth { get; }
            public int? PropsColumnWidth { get; }
        }
    }
}
