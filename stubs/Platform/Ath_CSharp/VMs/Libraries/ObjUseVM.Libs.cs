// Stands in for the platform's view model of the use dialogs: choose a definition (or pick it from the drawing), bring it into the drawing.
using System.Windows.Input;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries.LibTreeVMs;
using NetBase.VMs;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.VMs.Libraries
{
    public partial class ObjUseVM : CommandVM
    {
        private readonly ILibObjectTest _Test;

        public ObjUseVM(Ath_CSharp.Models.Libs.Libraries libraries, LibObjectDefinition preSelection, ILibObjectPreviewFactory previewFactory, ILibObjectTest libObjectTest, LibraryObjectType typeFilter)
        {
            Libraries = libraries;
            _Test = libObjectTest;
            TypeFilter = typeFilter;
            CurrentLibrary = libraries.CurrentLibrary;
            LibTreeRoot = new LibTreeRootVM(libraries, libraries.CurrentLibrary, previewFactory, typeFilter);
            if (preSelection != null)
            {
                Library owner = LibTreeRoot.FindLibraryOf(preSelection);
                if (owner != null)
                {
                    LibTreeRoot.Select(owner, preSelection);
                }
            }
        }

        public Ath_CSharp.Models.Libs.Libraries Libraries { get; }

        public LibraryObjectType TypeFilter { get; }

        /// <summary>The current drawing's library, which the chosen definition is brought into.</summary>
        public Library CurrentLibrary { get; }

        public LibTreeRootVM LibTreeRoot { get; }

        /// <summary>The kind of use dialog; the derived dialog sets it.</summary>
        public UseType CurrentUseType { get; protected set; }

        public Library SelectedLibrary => (LibTreeRoot.CurrentTreeItem as LibraryObjectVM)?.ModelLibrary;

        public LibObjectDefinition SelectedDefinition => (LibTreeRoot.CurrentTreeItem as LibraryObjectVM)?.Model;

        /// <summary>After Apply: the chosen definition as the current drawing holds it.</summary>
        public LibObjectDefinition ImportedDefinition { get; private set; }

        public ViewDirection SelectedViewDirection
        {
            get { return LibTreeRoot.ViewDirection; }
            set { LibTreeRoot.ViewDirection = value; }
        }

        public ViewType SelectedViewMode
        {
            get { return LibTreeRoot.ViewMode; }
            set { LibTreeRoot.ViewMode = value; }
        }

        public ICommand CmdApply => new Ath_CSharp.RelayCommand(o => Apply(), o => CanApply());

        public ICommand CmdCancel => new Ath_CSharp.RelayCommand(o => Complete(ResultTypes.Cancel));

        public ICommand CmdPick => new Ath_CSharp.RelayCommand(o => Pick());

        /// <summary>Applies the chosen definition and closes the dialog as accepted.</summary>
        public void Apply()
        {
            if (!CanApply())
            {
                return;
            }
            OnApply();
            Complete(ImportedDefinition == null ? ResultTypes.Cancel : ResultTypes.Accepted);
        }

        /// <summary>Chooses the definition of the object the user picks in the drawing.</summary>
        public void Pick()
        {
            LibObjectDefinition definition = GetDefinitionFromObject();
            if (definition != null)
            {
                LibTreeRoot.Select(CurrentLibrary, definition);
            }
        }

        /// <summary>Chooses the definition of the library.</summary>
        public void Select(Library library, LibObjectDefinition definition) => LibTreeRoot.Select(library, definition);

        protected virtual bool CanApply()
        {
            return SelectedDefinition != null && (TypeFilter == LibraryObjectType.None || SelectedDefinition.ObjectType == TypeFilter);
        }

        /// <summary>Brings the chosen definition into the current drawing (unless it is there).</summary>
        protected virtual void OnApply()
        {
            ImportedDefinition = SelectedLibrary == CurrentLibrary
                ? SelectedDefinition
                : CurrentLibrary.ImportFrom(SelectedLibrary, SelectedDefinition, WindowHandle);
        }

        protected virtual LibObjectDefinition GetDefinitionFromObject()
        {
            return null;
        }
    }
}
