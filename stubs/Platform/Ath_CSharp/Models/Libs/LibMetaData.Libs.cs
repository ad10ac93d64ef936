// Stands in for the platform's library metadata: what a library reads for a definition or folder.
using System;

namespace Ath_CSharp.Models.Libs
{
    public partial class LibMetaData
    {
        public LibraryObjectType Type { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string ItemNumber { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime ChangedTime { get; set; }
    }
}
