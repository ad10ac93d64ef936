// Stands in for the platform's library tree of a dialog: the library shown, the chosen item, its preview.
using System.Linq;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.VMs.GdxFolder;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.VMs.Libraries.LibTreeVMs
{
    public partial class LibTreeRootVM : NetBase.VMs.ViewModelBase
    {
        private readonly ILibObjectPreviewFactory _PreviewFactory;
        private object _CurrentTreeItem;

        public LibTreeRootVM(Ath_CSharp.Models.Libs.Libraries libraries, Library currentLibrary, ILibObjectPreviewFactory previewFactory, LibraryObjectType typeFilter)
        {
            Libraries = libraries;
            CurrentLibrary = currentLibrary;
            _PreviewFactory = previewFactory;
            TypeFilter = typeFilter;
        }

        public Ath_CSharp.Models.Libs.Libraries Libraries { get; }

        public Library CurrentLibrary { get; set; }

        public LibraryObjectType TypeFilter { get; set; }

        public UseType CurrentUseType { get; set; }

        public ViewDirection ViewDirection { get; set; }

        public ViewType ViewMode { get; set; }

        public Gdx Preview { get; private set; }

        /// <summary>The chosen folder or definition (a <see cref="LibraryObjectVM"/>).</summary>
        public object CurrentTreeItem
        {
            get { return _CurrentTreeItem; }
            set
            {
                _CurrentTreeItem = value;
                if (value is LibraryObjectVM item)
                {
                    CurrentLibrary = item.ModelLibrary;
                    ViewDirection = _PreviewFactory?.GetDefaultViewDirection(item.Model.ObjectType) ?? ViewDirection;
                    ViewMode = _PreviewFactory?.GetDefaultViewMode(item.Model.ObjectType) ?? ViewMode;
                }
                OnPropertyChanged();
                UpdatePreview();
            }
        }

        /// <summary>Chooses the definition of the library (loaded first).</summary>
        public void Select(Library library, LibObjectDefinition definition)
        {
            library.Load();
            CurrentTreeItem = definition == null ? null : new LibraryObjectVM(library, definition);
        }

        /// <summary>The library of the libraries shown that holds the definition, or null.</summary>
        public Library FindLibraryOf(LibObjectDefinition definition)
        {
            var candidates = new[] { Libraries?.CurrentLibrary, Libraries?.Catalogue }.Concat(Libraries?.LibraryFiles ?? new Library[0]);
            return candidates.FirstOrDefault(l => l != null && l.IsLoaded && l.CollectDefinitions().Contains(definition));
        }

        /// <summary>Draws the chosen definition's preview again.</summary>
        public void UpdatePreview()
        {
            var item = _CurrentTreeItem as LibraryObjectVM;
            Preview = item == null || _PreviewFactory == null ? null : _PreviewFactory.CreatePreview(item.ModelLibrary, item.Model, ViewDirection, ViewMode);
            OnPropertyChanged(nameof(Preview));
        }
    }
}
