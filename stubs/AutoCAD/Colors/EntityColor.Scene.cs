// Stands in for the host's true colour of transient graphics.
namespace Autodesk.AutoCAD.Colors
{
    public partial struct EntityColor
    {
        public EntityColor(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }

        public byte Green { get; }

        public byte Blue { get; }
    }
}
