// Stands in for the platform's view model of the library save dialog: the folder to save into, the definition to overwrite, the item number.
using System.Windows.Input;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.Views.Interfaces;
using NetBase.VMs;

namespace Ath_CSharp.VMs.Libraries
{
    public partial class LibSaveVM : CommandVM
    {
        private readonly IItemNumberDlg _ItemNumberDlg;

        public LibSaveVM(Library library, ILibObjectPreviewFactory previewFactory, ILibObjectTest libObjectTest, LibraryObjectType typeFilter,
            LibObjectDefinition savingDefinition, LibObjectDefinition preSelection, LibraryFolder lastFolder, IItemNumberDlg itemNumberDlg)
        {
            Library = library;
            TypeFilter = typeFilter;
            SavingDefinition = savingDefinition;
            _ItemNumberDlg = itemNumberDlg;
            library.Load();
            DefinitionToOverwrite = preSelection;
            SelectedFolder = lastFolder ?? preSelection?.Parent ?? library.Root;
            ItemNumber = savingDefinition?.ItemNumber;
        }

        public Library Library { get; }

        public LibraryObjectType TypeFilter { get; }

        public LibObjectDefinition SavingDefinition { get; }

        public LibraryFolder SelectedFolder { get; set; }

        /// <summary>The definition the saved one replaces, or null for a new one.</summary>
        public LibObjectDefinition DefinitionToOverwrite { get; set; }

        public string ItemNumber { get; private set; }

        public ICommand CmdSave => new Ath_CSharp.RelayCommand(o => Complete(ResultTypes.Accepted), o => SelectedFolder != null);

        public ICommand CmdCancel => new Ath_CSharp.RelayCommand(o => Complete(ResultTypes.Cancel));

        public ICommand CmdItemNumber => new Ath_CSharp.RelayCommand(o => AskItemNumber());

        /// <summary>Asks the item-number dialog for the saved definition's number.</summary>
        public bool AskItemNumber()
        {
            string number;
            if (_ItemNumberDlg == null || !_ItemNumberDlg.CallItemNumberDlg(SavingDefinition, out number))
            {
                return false;
            }
            ItemNumber = number;
            NotifyPropertyChanged(nameof(ItemNumber));
            return true;
        }
    }
}
