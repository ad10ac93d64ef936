// Stands in for the host's entity colour: by layer, by block, an index colour or a true colour.
namespace Autodesk.AutoCAD.Colors
{
    public sealed partial class Color
    {
        private Color(ColorMethod method, short index, System.Drawing.Color value)
        {
            ColorMethod = method;
            ColorIndex = index;
            ColorValue = value;
        }

        public static Color ByLayer => new Color(ColorMethod.ByLayer, 256, System.Drawing.Color.White);

        public ColorMethod ColorMethod { get; }

        /// <summary>The index colour; 256 by layer, 0 by block, the nearest grey-scale guess for a true colour.</summary>
        public short ColorIndex { get; }

        public System.Drawing.Color ColorValue { get; }

        public byte Red => ColorValue.R;

        public byte Green => ColorValue.G;

        public byte Blue => ColorValue.B;

        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;

        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            if (method == ColorMethod.ByLayer || index == 256)
            {
                return ByLayer;
            }
            if (method == ColorMethod.ByBlock || index == 0)
            {
                return new Color(ColorMethod.ByBlock, 0, System.Drawing.Color.White);
            }
            return new Color(ColorMethod.ByAci, index, IndexValue(index));
        }

        public static Color FromRgb(byte red, byte green, byte blue) => FromColor(System.Drawing.Color.FromArgb(red, green, blue));

        public static Color FromColor(System.Drawing.Color color)
        {
            System.Drawing.Color rgb = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
            for (short i = 1; i <= 7; i++)
            {
                if (IndexValue(i).ToArgb() == rgb.ToArgb())
                {
                    return new Color(ColorMethod.ByColor, i, rgb);
                }
            }
            // A true colour that matches none of the first seven index colours gets index 7 here.
            // AutoCAD gives the nearest colour of its full index palette.
            return new Color(ColorMethod.ByColor, 7, rgb);
        }

        /// <summary>The first seven index colours; the others are taken as white.</summary>
        private static System.Drawing.Color IndexValue(short index)
        {
            switch (index)
            {
                case 1:
                    return System.Drawing.Color.FromArgb(255, 0, 0);
                case 2:
                    return System.Drawing.Color.FromArgb(255, 255, 0);
                case 3:
                    return System.Drawing.Color.FromArgb(0, 255, 0);
                case 4:
                    return System.Drawing.Color.FromArgb(0, 255, 255);
                case 5:
                    return System.Drawing.Color.FromArgb(0, 0, 255);
                case 6:
                    return System.Drawing.Color.FromArgb(255, 0, 255);
                // Indexes 7 to 255 all give white here. In AutoCAD's palette most of these indexes
                // are other colours.
                default:
                    return System.Drawing.Color.FromArgb(255, 255, 255);
            }
        }

        public override bool Equals(object obj) => obj is Color c && c.ColorMethod == ColorMethod && c.ColorIndex == ColorIndex && c.ColorValue.ToArgb() == ColorValue.ToArgb();

        public override int GetHashCode() => ColorValue.ToArgb() ^ ColorIndex;

        public override string ToString() => ColorMethod == ColorMethod.ByColor ? ColorValue.R + "," + ColorValue.G + "," + ColorValue.B : ColorIndex.ToString();
    }
}
