// Stands in for the platform's parameters of the material tree dialog.
namespace Cpl_Net
{
    public partial class DlgEnvMatTree
    {
        public string[] filter;
        public bool bFull;
        public bool bAll;
        public string helpFile;
        public string helpTopic;
        public long hWndParent;
    }
}
