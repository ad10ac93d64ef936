// Stands in for the platform's object editor view model: the edited definition, its preview and the toolbar's actions.
using System.Windows.Input;
using Ath_CSharp.Data;
using Cpl_Net;
using PLATIUM.Model.Data.Objects;
using PLATIUM.Model.Data.Units;
using PLATIUM.ViewModels.Core;
using PLATIUM.ViewModels.GdxFolder;

namespace PLATIUM.ViewModels.CommandVMs
{
    public abstract partial class EditObjectVM : CommandVM
    {
        private readonly IObjectPreviewFactory _PreviewFactory;
        private DefinitionObject _DataObject;
        private bool _EditMode;
        private bool _AllowInteraction = true;
        private ViewDirection _CurrentViewDirection = ViewDirection.PerspectiveSE;
        private GdxInterface _Preview;
        private Millimeter _Distance = Millimeter.Invalid;
        private ICommand _CmdOk;
        private ICommand _CmdCancel;
        private ICommand _CmdSelectMaterial;
        private ICommand _CmdSelectItemNumber;
        private ICommand _CmdGetDistance;
        private ICommand _CmdSelectObject;
        private ICommand _CmdRestore;
        private ICommand _CmdSave;
        private ICommand _CmdSaveAs;
        private ICommand _CmdRestoreFavorite;
        private ICommand _CmdSaveFavorite;
        private ICommand _CmdUseTemplate;
        private ICommand _CmdSaveTemplate;
        private ICommand _CmdDeleteTemplate;

        /// <summary>
        /// The editor works on the definition through the platform functionality, whose owner it becomes;
        /// without a definition it reads the current one through the functionality.
        /// </summary>
        protected EditObjectVM(DefinitionObject dataObject, IPlattformFunctionality platformFunctionality, IObjectPreviewFactory previewFactory = null)
        {
            PlatformFunctionality = platformFunctionality;
            _PreviewFactory = previewFactory;
            if (platformFunctionality != null)
            {
                platformFunctionality.OwnerVM = this;
            }
            _DataObject = dataObject ?? platformFunctionality?.ReadDataObject();
        }

        public IPlattformFunctionality PlatformFunctionality { get; }

        /// <summary>The edited definition; a new one (restored, picked, from a template) refreshes everything.</summary>
        public DefinitionObject DataObject
        {
            get { return _DataObject; }
            protected set
            {
                _DataObject = value;
                UpdatePreview();
                NotifyAll();
            }
        }

        /// <summary>Whether an existing object is edited (true) or a new one is defined.</summary>
        public bool EditMode
        {
            get { return _EditMode; }
            set
            {
                _EditMode = value;
                NotifyAll();
            }
        }

        /// <summary>Whether the editor may hand over to the drawing (picks, on-screen input).</summary>
        public bool AllowInteraction
        {
            get { return _AllowInteraction; }
            set
            {
                _AllowInteraction = value;
                NotifyAll();
            }
        }

        public virtual string Material
        {
            get { return _DataObject?.Material; }
            set
            {
                _DataObject.Material = value;
                UpdatePreview();
                NotifyPropertyChanged(nameof(Material));
                NotifyPropertyChanged(nameof(MaterialDisplayName));
            }
        }

        public string MaterialDisplayName => PlatformFunctionality?.GetMaterialDisplayName(Material) ?? Material;

        /// <summary>The item number stored with the definition.</summary>
        public string ItemNumber
        {
            get { return PlatformFunctionality != null && _DataObject != null ? PlatformFunctionality.ReadItemNumber(_DataObject) : _DataObject?.ItemNumber; }
            set
            {
                _DataObject.ItemNumber = value;
                NotifyPropertyChanged(nameof(ItemNumber));
            }
        }

        /// <summary>The label as the object shows it.</summary>
        public string ObjLabel => PlatformFunctionality?.GetObjLabelDisplayName();

        public string InfoText => PlatformFunctionality?.DlgInfoText();

        public string InfoTextView => PlatformFunctionality?.DlgInfoTextView();

        /// <summary>The last distance picked in the drawing (Invalid when none or cancelled).</summary>
        public Millimeter Distance
        {
            get { return _Distance; }
            private set
            {
                _Distance = value;
                NotifyPropertyChanged(nameof(Distance));
            }
        }

        public virtual ViewDirection CurrentViewDirection
        {
            get { return _CurrentViewDirection; }
            set
            {
                _CurrentViewDirection = value;
                UpdatePreview();
                NotifyPropertyChanged(nameof(CurrentViewDirection));
            }
        }

        /// <summary>The preview of the definition, made by the preview factory (null without one).</summary>
        public GdxInterface Preview
        {
            get { return _Preview; }
            private set
            {
                _Preview = value;
                NotifyPropertyChanged(nameof(Preview));
            }
        }

        /// <summary>
        /// Makes the preview again from the current definition and view direction; the type's stored attributes
        /// (*HZ_type*/GEN) stay as they were, so that only an accepted dialog or a save stores the definition.
        /// </summary>
        public void UpdatePreview()
        {
            if (_PreviewFactory == null || _DataObject == null)
            {
                return;
            }
            object[] attributes = { "*HZ_" + _DataObject.Type + "*", "GEN" };
            DataItem stored = Main.cfgGet(attributes);
            Preview = _PreviewFactory.CreatePreview(_DataObject, _CurrentViewDirection, null);
            Main.cfgSet(attributes, stored);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>Tells the view that every property may have changed.</summary>
        protected virtual void NotifyAll()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>Checks the input before the dialog is accepted; false keeps it open.</summary>
        protected virtual bool OnApply()
        {
            return _DataObject != null;
        }

        public ICommand CmdOk => _CmdOk ?? (_CmdOk = new RelayCommand(o =>
        {
            if (OnApply())
            {
                CompleteAction?.Invoke((int)ResultTypes.Accepted);
            }
        }));

        public ICommand CmdCancel => _CmdCancel ?? (_CmdCancel = new RelayCommand(o => CompleteAction?.Invoke((int)ResultTypes.Cancelled)));

        public ICommand CmdSelectMaterial => _CmdSelectMaterial ?? (_CmdSelectMaterial = new RelayCommand(o =>
        {
            string material = PlatformFunctionality.SelectMaterial(Material);
            if (material != null)
            {
                Material = material;
            }
        }));

        public ICommand CmdSelectItemNumber => _CmdSelectItemNumber ?? (_CmdSelectItemNumber = new RelayCommand(o =>
        {
            string itemNumber = PlatformFunctionality.SelectItemNumber(ItemNumber);
            if (itemNumber != null)
            {
                ItemNumber = itemNumber;
            }
        }));

        /// <summary>Picks a distance in the drawing; the parameter is the prompt.</summary>
        public ICommand CmdGetDistance => _CmdGetDistance ?? (_CmdGetDistance = new RelayCommand(
            o => Distance = PlatformFunctionality.GetDistance(o as string ?? string.Empty),
            o => AllowInteraction));

        /// <summary>Takes the definition of an object picked in the drawing.</summary>
        public ICommand CmdSelectObject => _CmdSelectObject ?? (_CmdSelectObject = new RelayCommand(
            o => ReplaceDataObject(PlatformFunctionality.SelectObject()),
            o => AllowInteraction));

        public ICommand CmdRestore => _CmdRestore ?? (_CmdRestore = new RelayCommand(o => ReplaceDataObject(PlatformFunctionality.Restore())));

        public ICommand CmdSave => _CmdSave ?? (_CmdSave = new RelayCommand(o =>
        {
            Factory.WriteDefinition(_DataObject);
            PlatformFunctionality.Save();
        }));

        public ICommand CmdSaveAs => _CmdSaveAs ?? (_CmdSaveAs = new RelayCommand(o =>
        {
            Factory.WriteDefinition(_DataObject);
            PlatformFunctionality.SaveAs();
        }));

        public ICommand CmdRestoreFavorite => _CmdRestoreFavorite ?? (_CmdRestoreFavorite = new RelayCommand(o => ReplaceDataObject(PlatformFunctionality.RestoreFavorite())));

        public ICommand CmdSaveFavorite => _CmdSaveFavorite ?? (_CmdSaveFavorite = new RelayCommand(o =>
        {
            Factory.WriteDefinition(_DataObject);
            PlatformFunctionality.SaveFavorite();
        }));

        public ICommand CmdUseTemplate => _CmdUseTemplate ?? (_CmdUseTemplate = new RelayCommand(o => ReplaceDataObject(PlatformFunctionality.UseTemplate())));

        public ICommand CmdSaveTemplate => _CmdSaveTemplate ?? (_CmdSaveTemplate = new RelayCommand(o =>
        {
            Factory.WriteDefinition(_DataObject);
            PlatformFunctionality.SaveTemplate();
        }));

        public ICommand CmdDeleteTemplate => _CmdDeleteTemplate ?? (_CmdDeleteTemplate = new RelayCommand(o => PlatformFunctionality.DeleteTemplate()));

        /// <summary>A definition handed back by an action replaces the edited one; null (cancelled) keeps it.</summary>
        private void ReplaceDataObject(DefinitionObject definition)
        {
            if (definition != null)
            {
                DataObject = definition;
            }
        }
    }
}
