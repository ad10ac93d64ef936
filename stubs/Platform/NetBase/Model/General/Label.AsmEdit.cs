// Stands in for the platform's label text.
using System;
using Cpl_Net;

namespace NetBase.Model.General
{
    /// <summary>A label text (a name, possibly with a prefix separated by a colon).</summary>
    public partial class Label : Interfaces.IReadonlyLabel
    {
        private readonly string _Text;

        private Label(string text)
        {
            _Text = text ?? string.Empty;
        }

        public static Label Parse(string text)
        {
            return new Label(text?.Trim());
        }

        public string ToFormattedLabel() => _Text;

        public override string ToString() => _Text;
    }
}
