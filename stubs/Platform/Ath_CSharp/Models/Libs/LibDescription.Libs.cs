// Stands in for the platform's description (label) of a library definition or folder.
namespace Ath_CSharp.Models.Libs
{
    public partial class LibDescription
    {
        public LibDescription(string label)
        {
            Label = label ?? string.Empty;
        }

        public string Label { get; }

        /// <summary>The label as shown; a label of "-1" (none) shows as empty.</summary>
        public string ToFormattedLabel() => Label == "-1" ? string.Empty : Label;
    }
}
