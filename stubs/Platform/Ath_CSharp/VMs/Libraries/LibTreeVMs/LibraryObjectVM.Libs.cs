// Stands in for the platform's tree item of a library definition: the definition and its library.
using Ath_CSharp.Models.Libs;

namespace Ath_CSharp.VMs.Libraries.LibTreeVMs
{
    public partial class LibraryObjectVM : NetBase.VMs.ViewModelBase
    {
        public LibraryObjectVM(Library library, LibObjectDefinition definition)
        {
            ModelLibrary = library;
            Model = definition;
        }

        public Library ModelLibrary { get; }

        public LibObjectDefinition Model { get; }
    }
}
