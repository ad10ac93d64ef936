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
        }

        public Library Library { get; }

        public LibraryObjectType TypeFilter { get; }

        public LibObjectDefinition SavingDefinition { get; }

        public LibraryFolder SelectedFolder { get; set; }

        /// <summary>The definition the saved one replaces, or null for a new one.</summary>
        public LibObjectDefinition DefinitionToOverwrite { get; set; }

        /// <summary>The saved definition's number, which the item-number dialog sets.</summary>
        public string ItemNumber => SavingDefinition?.ItemNumber;

        public ICommand CmdSave => new Ath_CSharp.RelayCommand(o => Save(), o => CanSave());

        /// <summary>Definitions are saved into a folder below the library's top folder only.</summary>
        private bool CanSave() => SelectedFolder?.Parent != null;

        private void Save()
        {
            if (CanSave())
            {
                Complete(ResultTypes.Accepted);
            }
        }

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
            SavingDefinition.ItemNumber = number;
            NotifyPropertyChanged(nameof(ItemNumber));
            return true;
        }
    }
}
