// Stands in for the platform's view model of the library load dialog: the chosen definition is brought into the target library.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using Ath_CSharp.VMs.Libraries.LibTreeVMs;
using NetBase.VMs;

namespace Ath_CSharp.VMs.Libraries
{
    public partial class LibLoadVM : CommandVM
    {
        private readonly ILibObjectTest _Test;

        public LibLoadVM(Ath_CSharp.Models.Libs.Libraries libraries, Library targetLibrary, ILibObjectPreviewFactory previewFactory, ILibObjectTest libObjectTest)
            : this(libraries, targetLibrary, previewFactory, libObjectTest, null, LibraryObjectType.None)
        {
        }

        public LibLoadVM(Ath_CSharp.Models.Libs.Libraries libraries, Library targetLibrary, ILibObjectPreviewFactory previewFactory, ILibObjectTest libObjectTest, LibObjectDefinition preSelection, LibraryObjectType typeFilter)
        {
            Libraries = libraries;
            TargetLibrary = targetLibrary;
            _Test = libObjectTest;
            TypeFilter = typeFilter;
            LibTreeRoot = new LibTreeRootVM(libraries, libraries?.CurrentLibrary ?? targetLibrary, previewFactory, typeFilter);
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

        /// <summary>The library the chosen definitions are brought into (the current drawing's, or the edited library).</summary>
        public Library TargetLibrary { get; }

        public LibTreeRootVM LibTreeRoot { get; }

        public bool IsInEditMode { get; set; }

        public LibraryObjectType TypeFilter { get; set; }

        public PropsOptions SelectedPropOption { get; set; }

        /// <summary>After the dialog: the chosen definition as the target library holds it.</summary>
        public LibObjectDefinition SelectedDefinition { get; private set; }

        public ICommand CmdOk => new Ath_CSharp.RelayCommand(o => Accept(), o => CanAccept());

        public ICommand CmdCancel => new Ath_CSharp.RelayCommand(o => Complete(ResultTypes.Cancel));

        public ICommand CmdTest => new Ath_CSharp.RelayCommand(o => Test(), o => CanTest());

        /// <summary>Whether a definition of the type filter (any type without one) is chosen.</summary>
        public bool CanAccept()
        {
            var item = LibTreeRoot.CurrentTreeItem as LibraryObjectVM;
            return item != null && (TypeFilter == LibraryObjectType.None || item.Model.ObjectType == TypeFilter);
        }

        /// <summary>Brings the chosen definition into the target library (unless it is there) and closes with 1.</summary>
        public void Accept()
        {
            if (!CanAccept())
            {
                return;
            }
            var item = (LibraryObjectVM)LibTreeRoot.CurrentTreeItem;
            SelectedDefinition = item.ModelLibrary == TargetLibrary
                ? item.Model
                : TargetLibrary.ImportFrom(item.ModelLibrary, item.Model, WindowHandle);
            Complete(SelectedDefinition == null ? ResultTypes.Cancel : ResultTypes.Accepted);
        }

        public bool CanTest()
        {
            var item = LibTreeRoot.CurrentTreeItem as LibraryObjectVM;
            return item != null && _Test != null && _Test.CanTestDefinition(item.ModelLibrary, item.Model);
        }

        public void Test()
        {
            var item = LibTreeRoot.CurrentTreeItem as LibraryObjectVM;
            if (item != null)
            {
                _Test?.TestDefinition(item.ModelLibrary, item.Model, WindowHandle);
            }
        }
    }
}
