// Stands in for the host's prompt keyword.
namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Keyword
    {
        public Keyword(string globalName, string localName, string displayName)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
        }

        public string GlobalName { get; }

        public string LocalName { get; }

        public string DisplayName { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;
    }
}
