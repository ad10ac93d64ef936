// Stands in for the platform's command-line helpers: the characters that cancel and that submit input.
namespace Cpl_CSharp
{
    public static partial class EditorStuff
    {
        /// <summary>Cancels pending input.</summary>
        public static string ESC()
        {
            return "\u001b";
        }

        /// <summary>Submits the input.</summary>
        public static string RTN()
        {
            return "\n";
        }
    }
}
