// Stands in for the platform's saved dialog placements, kept in the configuration under the application.
using Cpl_Net;

namespace PLATIUM.Model.Application
{
    public partial class ApplicationSettings
    {
        /// <summary>The saved placement of the dialog of the object type; null when none was saved.</summary>
        public WindowSettings ReadWindowSettings(string objType)
        {
            int left = 0, top = 0, width = 0, height = 0;
            DataKey key = WindowKey(objType);
            if (!Main.cfgGet(new object[] { key, "LEFT" }, ref left))
            {
                return null;
            }
            Main.cfgGet(new object[] { key, "TOP" }, ref top);
            Main.cfgGet(new object[] { key, "WIDTH" }, ref width);
            Main.cfgGet(new object[] { key, "HEIGHT" }, ref height);
            return new WindowSettings(left, top, width, height);
        }

        public void WriteWindowSettings(string objType, WindowSettings settings)
        {
            DataKey key = WindowKey(objType);
            Main.cfgSet(new object[] { key, "LEFT" }, settings.Left);
            Main.cfgSet(new object[] { key, "TOP" }, settings.Top);
            Main.cfgSet(new object[] { key, "WIDTH" }, settings.Width);
            Main.cfgSet(new object[] { key, "HEIGHT" }, settings.Height);
        }

        private DataKey WindowKey(string objType) => new DataKey(AppAlias ?? string.Empty, "WINDOWS", objType);

        /// <summary>A dialog's placement in screen units.</summary>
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
    }
}
