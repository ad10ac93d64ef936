// Stands in for the platform's view-model base of the assembly definition editor: the model tree, selection, messages, commands and closing.
using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    public abstract partial class AsmDefEditorVM : NetBase.VMs.CommandVM
    {
        /// <summary>How the dialog (or one of its questions) ended.</summary>
        public enum ReturnCode
        {
            None = 0,
            Continue = 1,
            Abort = 2,
            Cancel = 3,
            Yes = 4,
            No = 5,
            LocationMove = 6,
            LocationRotate = 7,
            LocationReflection = 8,
            InsertUnrestricted = 9,
            InsertInContext = 10,
            EditAssemblyCreateNew = 11,
        }

        private static readonly Message _MessageDiscardChanges = new Message("ATH_BGR_EDIT_STD_DISCARD", "Änderungen verwerfen?");

        /// <summary>The user's answers to the editor's questions, in order; none left answers Cancel.</summary>
        public static readonly Queue<ReturnCode> MessageBoxAnswers = new Queue<ReturnCode>();

        /// <summary>The last question asked.</summary>
        public static string LastMessage { get; private set; }

        private readonly List<AssemblyPartVM> _Selection = new List<AssemblyPartVM>();
        private bool _ModelWasChanged;
        private string _ErrorMessage;
        private string _InfoMessage;

        protected AsmDefEditorVM(AssemblyDefinition model)
        {
            LoadModel(model);
        }

        public static ReturnCode ShowMessageBox(Message message)
        {
            LastMessage = message;
            return MessageBoxAnswers.Count > 0 ? MessageBoxAnswers.Dequeue() : ReturnCode.Cancel;
        }

        #region State
        /// <summary>The preview control's content.</summary>
        public Gdx Preview { get; } = new Gdx();

        public AssemblyVM CurrentAssemblyVM { get; private set; }

        /// <summary>The selection: one component, several, or null.</summary>
        public IAssemblyPartVM CurrentPartVM { get; private set; }

        public bool ModelWasChanged
        {
            get { return _ModelWasChanged; }
            set { SetProperty(ref _ModelWasChanged, value); }
        }

        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { SetProperty(ref _ErrorMessage, value); }
        }

        public string InfoMessage
        {
            get { return _InfoMessage; }
            set { SetProperty(ref _InfoMessage, value); }
        }

        /// <summary>While set, changes are neither written nor previewed.</summary>
        public bool DisableUpdate { get; set; }

        public ViewDirection CurrentViewDirection { get; set; } = ViewDirection.Front;

        public ViewType CurrentViewType { get; set; } = ViewType.Model;

        public string HelpTopic { get; set; }

        public Action HelpAction => () => new NetBase.VMs.General.HelpAction(HelpTopic).Execute();

        /// <summary>The last closing code that asks for interactive work (a location code).</summary>
        public ReturnCode LastReturnCode { get; protected set; } = ReturnCode.None;
        #endregion

        #region Model and selection
        public void LoadModel(AssemblyDefinition model)
        {
            CurrentAssemblyVM = model == null ? null : new AssemblyVM(model);
            _Selection.Clear();
            CurrentPartVM = null;
            OnPropertyChanged(nameof(CurrentAssemblyVM));
            InvalidatePreview();
        }

        public void SetSelection(AssemblyPartVM part)
        {
            SetSelection(part == null ? new List<AssemblyPartVM>() : new List<AssemblyPartVM> { part });
        }

        public void SetSelection(List<AssemblyPartVM> parts)
        {
            _Selection.Clear();
            _Selection.AddRange(parts.Where(p => p != null).Distinct());
            CurrentPartVM = _Selection.Count == 0 ? null : _Selection.Count == 1 ? (IAssemblyPartVM)_Selection[0] : new MultiAssemblyPartVM(_Selection);
            OnPropertyChanged(nameof(CurrentPartVM));
            InvalidatePreview();
        }

        public IReadOnlyList<AssemblyPartVM> Selection => _Selection;

        public void InvalidatePreview()
        {
            UpdateCurrentPreview(Preview);
        }

        /// <summary>Asks before changes are dropped; true when there are none or the user agrees.</summary>
        protected bool ConfirmClosing()
        {
            return !ModelWasChanged || ShowMessageBox(_MessageDiscardChanges) == ReturnCode.Yes;
        }

        protected void SaveDefinition(bool saveAs)
        {
            if (SaveToLibrary(saveAs))
            {
                ModelWasChanged = false;
            }
        }
        #endregion

        #region Commands of the dialog
        public void Apply()
        {
            if (CanApply())
            {
                OnApply();
            }
        }

        public void ClickToolBarButton(ToolBarButtonType type)
        {
            if (CanClickToolBarButton(type))
            {
                ToolBarButtonClick(type);
            }
        }

        /// <summary>Reads the edited data again.</summary>
        public void Refresh()
        {
            UpdateModel();
            LoadModel(CurrentAssemblyVM?.Model);
        }

        public void AddPart<T>() where T : class, IPartDefinition
        {
            IPartDefinition part = CreatePart<T>();
            if (part == null)
            {
                return;
            }
            SetSelection(CurrentAssemblyVM.AddPart(part));
            SaveModel(true);
            InvalidatePreview();
        }

        public void AddOccurence<T>() where T : AssemblyOccurence
        {
            T occurence = CreateOccurence<T>();
            if (occurence == null)
            {
                return;
            }
            SetSelection(CurrentAssemblyVM.AddOccurence(occurence));
            SaveModel(true);
            InvalidatePreview();
        }

        /// <summary>Adds components made from objects of the drawing.</summary>
        public void AddObjects()
        {
            ICollection<AssemblyPartVM> parts = AddParts();
            if (parts != null && parts.Count > 0)
            {
                SetSelection(parts.ToList());
            }
        }

        public void EditSelection()
        {
            if (CurrentPartVM != null)
            {
                EditComponent(CurrentPartVM);
            }
        }

        public void ChangeRegionType(ExtrusionVM part, ExtrusionDefinition.RegionType regionType)
        {
            part.Region = regionType;
            SetRegionType(part, regionType);
            InvalidatePreview();
        }

        public void EditAssemblyItemNumber()
        {
            if (CurrentAssemblyVM != null)
            {
                EditItemNumber(CurrentAssemblyVM);
            }
        }

        public void EditPartItemNumber(AssemblyPartVM part)
        {
            EditItemNumber(part);
            SaveModel(part.Model);
        }

        /// <summary>Copies the selected components to the top level.</summary>
        public void CopySelection()
        {
            List<AssemblyPartVM> copies = _Selection.ToList().Select(CreateCopy).Where(c => c != null).ToList();
            if (copies.Count == 0)
            {
                return;
            }
            SetSelection(copies);
            SaveModel(true);
            InvalidatePreview();
        }

        /// <summary>Removes the selected top-level components.</summary>
        public void RemoveSelection()
        {
            bool removed = false;
            foreach (AssemblyPartVM part in _Selection.ToList())
            {
                removed |= part.Parent == null && CurrentAssemblyVM.RemovePart(part);
            }
            if (!removed)
            {
                return;
            }
            SetSelection(new List<AssemblyPartVM>());
            SaveModel(true);
            InvalidatePreview();
        }

        /// <summary>Moves the selected top-level components by the offset (in the definition's unit).</summary>
        public void MoveSelection(Vector3d offset)
        {
            foreach (AssemblyPartVM part in _Selection.Where(p => p.Parent == null))
            {
                part.SetTransformation(new Matrix3d().setToTranslation(offset).multiply(part.Transformation));
                SaveModel(part.Model);
            }
            InvalidatePreview();
        }

        /// <summary>Opens the definition an occurrence refers to.</summary>
        public void OpenReference(AssemblyOccurrenceVM occurrence)
        {
            if (occurrence.Model.AssemblyDefinition != null && ConfirmClosing())
            {
                LoadFromDefinition(occurrence.Model.AssemblyDefinition);
            }
        }

        public void Insert()
        {
            InsertAssembly();
        }

        /// <summary>Closes the dialog to move, rotate or mirror in the drawing: the location code is kept.</summary>
        public void Locate(ReturnCode location)
        {
            LastReturnCode = location;
            CompleteAction?.Invoke(ReturnCode.Continue);
        }

        public void Close(ReturnCode code)
        {
            if (code == ReturnCode.Continue || ConfirmClosing())
            {
                CompleteAction?.Invoke(code);
            }
        }
        #endregion

        #region Work of the derived editor
        protected abstract bool CanApply();
        protected abstract void OnApply();
        protected abstract void UpdateCurrentPreview(Gdx preview);

        protected virtual bool CanClickToolBarButton(ToolBarButtonType type)
        {
            return CurrentAssemblyVM != null || type == ToolBarButtonType.New || type == ToolBarButtonType.Open || type == ToolBarButtonType.Picking;
        }

        protected abstract void ToolBarButtonClick(ToolBarButtonType type);
        protected abstract void UpdateModel();
        protected abstract void SaveModel(IComponentDefinition component);
        protected abstract void SaveModel(bool setChangedFlag);
        protected abstract bool SaveToLibrary(bool saveAs);
        protected abstract void LoadFromDefinition(IAssemblyDefinition definition);
        protected abstract IPartDefinition CreatePart<T>(IComponentDefinition copyFrom = null) where T : class, IPartDefinition;
        protected abstract T CreateOccurence<T>(IComponentDefinition copyFrom = null) where T : AssemblyOccurence;
        protected abstract void SetRegionType(ExtrusionVM extrusionVM, ExtrusionDefinition.RegionType regionType);
        protected abstract void EditComponent(IAssemblyPartVM partVM);
        protected abstract void EditItemNumber(AssemblyVM assemblyVM);
        protected abstract void EditItemNumber(AssemblyPartVM partVM);
        protected abstract ICollection<AssemblyPartVM> AddParts();
        protected abstract void InsertAssembly();
        protected abstract AssemblyPartVM CreateCopy(AssemblyPartVM partVM);
        #endregion
    }
}
