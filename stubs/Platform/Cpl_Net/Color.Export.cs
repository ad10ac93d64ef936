// Stands in for the platform's RGB colour (channels 0..255).
namespace Cpl_Net
{
    public partial class Color
    {
        public Color(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
    }
}
