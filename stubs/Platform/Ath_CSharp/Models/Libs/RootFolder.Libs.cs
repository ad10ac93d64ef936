// Stands in for the platform's configured folder of library files.
namespace Ath_CSharp.Models.Libs
{
    public partial class RootFolder
    {
        public RootFolder(FolderType type, string path)
        {
            Type = type;
            Path = path;
        }

        public FolderType Type { get; }
        public string Path { get; }
    }
}
