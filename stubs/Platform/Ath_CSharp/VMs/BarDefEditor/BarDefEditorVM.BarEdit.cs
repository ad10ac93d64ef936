// Stands in for the platform's bar definition editor view model: the parts, glazings, variants and planar angle of a definition and the editor's commands; the host's editor fills in the drawing work.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;
using PLATIUM.Views.Controls.GeneralMessageBox;

namespace Ath_CSharp.VMs.BarDefEditor
{
    public abstract partial class BarDefEditorVM : NetBase.VMs.CommandVM
    {
        /// <summary>How the editor closed (both spellings the callers use name one code).</summary>
        public enum ReturnCode
        {
            cancel = 0,
            CANCELLED = 0,
            leave = 1,
            translateFirst = 2,
            EXTENDED = 2,
            emptyBar = 3,
            ERROR = 4,
        }

        private static readonly Message _MessageSaveChanges = new Message("ATH_BAR_EDIT_STD_030", "Änderungen speichern?");

        private BarDef _Model;
        private bool _IsChanged;
        private int _NotificationsDisabled;
        private object _CurrentPartVM;
        private object _CurrentGlazingPartVM;
        private string _StatusText = string.Empty;
        private TabItem _SelectedTabItem = TabItem.None;
        private BarGlazing _CurrentGlazingDefinition;
        private BarDefReferenceVM _SelectedBarDefReference;
        private BarDefVariantVM _SelectedVariant;
        private PlanarAngleVM _PlanarAngleVM;

        protected BarDefEditorVM(BarDef model, bool allowInteraction)
        {
            AllowInteraction = allowInteraction;
            SelectedParts.CollectionChanged += (s, e) => UpdateCurrentPart();
            SelectedGlazingParts.CollectionChanged += (s, e) => UpdateCurrentGlazingPart();
            Model = model;
            CmdOk = new RelayCommand(_ =>
            {
                if (CanApply())
                {
                    OnApply();
                    CompleteAction?.Invoke(ReturnCode.leave);
                }
            });
            CmdCancel = new RelayCommand(_ =>
            {
                if (ConfirmClosing())
                {
                    CompleteAction?.Invoke(ReturnCode.CANCELLED);
                }
            });
            CmdSave = new RelayCommand(_ => Save(false), new Predicate<object>[] { _ => Parts.Count > 0 });
            CmdSaveAs = new RelayCommand(_ => Save(true), new Predicate<object>[] { _ => Parts.Count > 0 });
            CmdRemoveParts = new RelayCommand(_ => RemoveSelectedParts(), new Predicate<object>[] { _ => SelectedParts.Count > 0 });
            CmdConvertToReference = new RelayCommand(_ =>
            {
                if (ConvertToReference(SelectedParts.Select(p => p.Model).ToList()))
                {
                    SaveModel();
                    Rebuild();
                }
            }, new Predicate<object>[] { _ => AllowInteraction && SelectedParts.Count > 0 && SelectedParts.All(p => !p.IsReferencePart && !p.IsAxisPart) });
            CmdEditObject = new RelayCommand(o => EditObjectPart(o as BarPartDefVM ?? CurrentPartVM as BarPartDefVM),
                new Predicate<object>[] { o => (o as BarPartDefVM ?? CurrentPartVM as BarPartDefVM)?.IsObjectPart == true });
            CmdAddReference = new RelayCommand(_ => AddReferencePart(), new Predicate<object>[] { _ => AllowInteraction });
            CmdOpenReference = new RelayCommand(_ => LoadBarDefinition(SelectedBarDefReference.Model), new Predicate<object>[] { _ => SelectedBarDefReference != null });
            CmdAddContourPart = new RelayCommand(_ => AddContourPart(), new Predicate<object>[] { _ => AllowInteraction });
            CmdPickPoint = new RelayCommand(_ => PickPartPoint(), new Predicate<object>[] { _ => AllowInteraction && CurrentPartVM is BarPartDefVM });
            CmdAddVariant = new RelayCommand(_ => AddVariant(), new Predicate<object>[] { _ => SelectedBarDefReference != null });
        }

        #region Model and state

        public BarDef Model
        {
            get { return _Model; }
            set
            {
                _Model = value ?? new BarDef();
                Rebuild();
                NotifyPropertyChanged(nameof(Model));
            }
        }

        public bool AllowInteraction { get; }

        public bool IsChanged => _IsChanged;

        public string StatusText
        {
            get { return _StatusText; }
            set
            {
                _StatusText = value ?? string.Empty;
                NotifyPropertyChanged(nameof(StatusText));
            }
        }

        public void SetChangedFlag(bool changed)
        {
            _IsChanged = changed;
            NotifyPropertyChanged(nameof(IsChanged));
        }

        /// <summary>True when the definition may be left: unchanged, saved (Yes) or dropped (No); Cancel stays.</summary>
        public bool ConfirmClosing()
        {
            if (!_IsChanged)
            {
                return true;
            }
            switch (PLATIUM.ViewModels.Core.CommandVM.ShowMessageBox(_MessageSaveChanges))
            {
                case MessageBoxResult.Yes:
                    if (SaveToDataBase(false))
                    {
                        SetChangedFlag(false);
                        return true;
                    }
                    return false;
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }

        public void DisableNotifications()
        {
            _NotificationsDisabled++;
        }

        public void EnableNotifications()
        {
            if (_NotificationsDisabled > 0)
            {
                _NotificationsDisabled--;
            }
        }

        /// <summary>Shows the model again as it now is.</summary>
        public void NotifyAll()
        {
            Rebuild();
            NotifyPropertyChanged(string.Empty);
        }

        public TabItem SelectedTabItem
        {
            get { return _SelectedTabItem; }
            set
            {
                if (_SelectedTabItem != value)
                {
                    _SelectedTabItem = value;
                    NotifyPropertyChanged(nameof(SelectedTabItem));
                    UpdateDependencies(nameof(SelectedTabItem));
                }
            }
        }

        /// <summary>The glazing tab is being edited.</summary>
        public bool IsGlazingEnabled => SelectedTabItem == TabItem.GLAZING;

        /// <summary>The planar angle tab is being edited (and the bar has a planar angle).</summary>
        public bool IsPlanarAngleEnabled => SelectedTabItem == TabItem.PLANAR_ANGLE && PlanarAngleVM != null;

        public ValueVM<MachiningState> SelectedMachiningState { get; } = new ValueVM<MachiningState>(MachiningState.Cutline);

        #endregion

        #region Parts

        public ObservableCollection<BarPartDefVM> Parts { get; } = new ObservableCollection<BarPartDefVM>();

        public ObservableCollection<BarPartDefVM> SelectedParts { get; } = new ObservableCollection<BarPartDefVM>();

        /// <summary>The selected part, several parts together, or null.</summary>
        public object CurrentPartVM
        {
            get { return _CurrentPartVM; }
            private set
            {
                _CurrentPartVM = value;
                NotifyPropertyChanged(nameof(CurrentPartVM));
            }
        }

        private void UpdateCurrentPart()
        {
            List<BarPartDefVM> selected = SelectedParts.ToList();
            CurrentPartVM = selected.Count == 0 ? null : selected.Count == 1 ? (object)selected[0] : new MultiBarPartDefVM(selected);
        }

        private void RemoveSelectedParts()
        {
            foreach (string key in SelectedParts.Select(p => p.Key).ToList())
            {
                Model.RemovePart(key);
            }
            SaveModel();
            Rebuild();
        }

        /// <summary>Adds a contour part from the contour the host picks, placed at its offset.</summary>
        private void AddContourPart()
        {
            Tuple<Vertex3Array, Vector3d> contour = SelectPartContour(out string errorMessage);
            if (contour == null)
            {
                StatusText = errorMessage;
                return;
            }
            string key = (Model.Parts.Keys.Select(k => int.TryParse(k, out int i) ? i : 0).DefaultIfEmpty(0).Max() + 1).ToString();
            var part = new BarPartDef(key, BarPartDef.TypeContour)
            {
                Contour = contour.Item1,
                Translation = contour.Item2 ?? new Vector3d(),
            };
            Model.AddPart(part, key);
            SaveModel();
            Rebuild();
            SelectedParts.Add(Parts.First(p => p.Key == key));
        }

        /// <summary>Places the current part at a point the host picks (drawing units to definition units).</summary>
        private void PickPartPoint()
        {
            var partVM = CurrentPartVM as BarPartDefVM;
            double f = 1.0;
            Cpl_Net.Main.acad_unit_cv(ref f, Model.DefinitionUnit, Cpl_Net.Main.acad_insunit());
            Point3d point = PickPoint(new Vector3d(partVM.Translation.Value).scale(f).asPoint());
            if (point == null)
            {
                return;
            }
            f = 1.0;
            Cpl_Net.Main.acad_unit_cv(ref f, Cpl_Net.Main.acad_insunit(), Model.DefinitionUnit);
            partVM.Translation.Value = point.asVector().scale(f);
        }

        #endregion

        #region Glazing

        public ObservableCollection<BarGlazingPartVM> GlazingParts { get; } = new ObservableCollection<BarGlazingPartVM>();

        /// <summary>The parts selected on the glazing tab.</summary>
        public ObservableCollection<BarPartDefVM> SelectedGlazingParts { get; } = new ObservableCollection<BarPartDefVM>();

        public IList<string> GlazingDefinitions => Model.Glazings.Keys.ToList();

        public BarGlazing CurrentGlazingDefinition
        {
            get { return _CurrentGlazingDefinition; }
            private set
            {
                _CurrentGlazingDefinition = value;
                RebuildGlazingParts();
            }
        }

        /// <summary>The key of the glazing shown.</summary>
        public string SelectedGlazingDefinition
        {
            get { return _CurrentGlazingDefinition?.Key; }
            set
            {
                CurrentGlazingDefinition = value != null && Model.Glazings.TryGetValue(value, out BarGlazing g) ? g : null;
                NotifyPropertyChanged(nameof(SelectedGlazingDefinition));
            }
        }

        public object CurrentGlazingPartVM
        {
            get { return _CurrentGlazingPartVM; }
            private set
            {
                _CurrentGlazingPartVM = value;
                NotifyPropertyChanged(nameof(CurrentGlazingPartVM));
            }
        }

        private void UpdateCurrentGlazingPart()
        {
            var keys = SelectedGlazingParts.Select(p => p.Key).ToList();
            List<BarGlazingPartVM> selected = GlazingParts.Where(g => keys.Contains(g.Key)).ToList();
            CurrentGlazingPartVM = selected.Count == 0 ? null : selected.Count == 1 ? (object)selected[0] : new MultiBarGlazingPartVM(selected);
        }

        private void RebuildGlazingParts()
        {
            foreach (BarGlazingPartVM vm in GlazingParts)
            {
                vm.PropertyChanged -= OnGlazingPartPropertyChanged;
            }
            GlazingParts.Clear();
            BarGlazing glazing = _CurrentGlazingDefinition;
            if (glazing != null)
            {
                foreach (BarGlazingPart part in glazing.Parts.Values)
                {
                    var vm = new BarGlazingPartVM(part, glazing.DefinitionUnit, () => SaveGlazingPart(part, glazing));
                    vm.PropertyChanged += OnGlazingPartPropertyChanged;
                    GlazingParts.Add(vm);
                }
            }
            UpdateCurrentGlazingPart();
        }

        #endregion

        #region References and variants

        public ObservableCollection<BarDefReferenceVM> BarDefReferences { get; } = new ObservableCollection<BarDefReferenceVM>();

        public BarDefReferenceVM SelectedBarDefReference
        {
            get { return _SelectedBarDefReference; }
            set
            {
                _SelectedBarDefReference = value;
                RebuildVariants();
                NotifyPropertyChanged(nameof(SelectedBarDefReference));
            }
        }

        public ObservableCollection<BarDefVariantVM> Variants { get; } = new ObservableCollection<BarDefVariantVM>();

        public BarDefVariantVM SelectedVariant
        {
            get { return _SelectedVariant; }
            set
            {
                _SelectedVariant = value;
                NotifyPropertyChanged(nameof(SelectedVariant));
            }
        }

        private void RebuildVariants()
        {
            foreach (BarDefVariantVM vm in Variants)
            {
                vm.PropertyChanged -= OnVariantPropertyChanged;
            }
            Variants.Clear();
            _SelectedVariant = null;
            BarDef reference = _SelectedBarDefReference?.Model;
            if (reference == null)
            {
                return;
            }
            Variants.Add(new BarDefVariantVM(new BarDefVariant(reference, reference), true, Model.DefinitionUnit, null));
            foreach (BarDefVariant variant in Model.Variants.Where(v => ReferenceEquals(v.Original, reference)))
            {
                var vm = new BarDefVariantVM(variant, false, Model.DefinitionUnit, SaveVariants);
                vm.PropertyChanged += OnVariantPropertyChanged;
                Variants.Add(vm);
            }
        }

        /// <summary>Adds a variant replacing the selected reference by a definition the host selects.</summary>
        private void AddVariant()
        {
            BarDef replacement = SelectBarDefReference(SelectedBarDefReference.Model);
            if (replacement == null)
            {
                return;
            }
            Model.Variants.Add(new BarDefVariant(SelectedBarDefReference.Model, replacement));
            SaveVariants();
            RebuildVariants();
            SelectedVariant = Variants.Last();
        }

        #endregion

        #region Planar angle

        public PlanarAngleVM PlanarAngleVM
        {
            get { return _PlanarAngleVM; }
            private set
            {
                if (_PlanarAngleVM != null)
                {
                    _PlanarAngleVM.PropertyChanged -= OnPlanarAnglePropertyChanged;
                }
                _PlanarAngleVM = value;
                if (_PlanarAngleVM != null)
                {
                    _PlanarAngleVM.PropertyChanged += OnPlanarAnglePropertyChanged;
                }
                NotifyPropertyChanged(nameof(PlanarAngleVM));
            }
        }

        #endregion

        #region Commands

        public ICommand CmdOk { get; }
        public ICommand CmdCancel { get; }
        public ICommand CmdSave { get; }
        public ICommand CmdSaveAs { get; }
        public ICommand CmdRemoveParts { get; }
        public ICommand CmdConvertToReference { get; }
        public ICommand CmdEditObject { get; }
        public ICommand CmdAddReference { get; }
        public ICommand CmdOpenReference { get; }
        public ICommand CmdAddContourPart { get; }
        public ICommand CmdPickPoint { get; }
        public ICommand CmdAddVariant { get; }
        public abstract ICommand CmdSetItemNumber { get; }

        private void Save(bool saveAs)
        {
            if (SaveToDataBase(saveAs))
            {
                SetChangedFlag(false);
            }
        }

        #endregion

        #region Building the view models

        /// <summary>Builds the part, glazing, reference and planar-angle view models from the model.</summary>
        private void Rebuild()
        {
            List<string> selectedKeys = SelectedParts.Select(p => p.Key).ToList();
            foreach (BarPartDefVM vm in Parts)
            {
                vm.PropertyChanged -= OnPartPropertyChanged;
            }
            Parts.Clear();
            foreach (var pair in _Model.Parts.OrderBy(p => int.TryParse(p.Key, out int i) ? i : int.MaxValue).ThenBy(p => p.Key))
            {
                BarPartDefVM vm = CreatePartVM(pair.Value);
                vm.DefinitionUnit = _Model.DefinitionUnit;
                vm.PropertyChanged += OnPartPropertyChanged;
                Parts.Add(vm);
            }
            SelectedParts.Clear();
            foreach (BarPartDefVM vm in Parts.Where(p => selectedKeys.Contains(p.Key)))
            {
                SelectedParts.Add(vm);
            }
            SelectedGlazingParts.Clear();
            CurrentGlazingDefinition = _Model.DefaultGlazing ?? _Model.Glazings.Values.FirstOrDefault();
            BarDefReferences.Clear();
            foreach (BarDef reference in _Model.Parts.Values.OfType<BarReferencePartDef>().Select(p => p.ReferencedDefinition).Distinct())
            {
                BarDefReferences.Add(new BarDefReferenceVM(reference));
            }
            SelectedBarDefReference = BarDefReferences.FirstOrDefault();
            PlanarAngleVM = _Model.PlanarAngle == null ? null : new PlanarAngleVM(_Model.PlanarAngle);
            NotifyPropertyChanged(nameof(Parts));
            UpdateDependencies(nameof(Parts));
        }

        #endregion

        #region What the host's editor does

        protected abstract BarPartDefVM CreatePartVM(IBarPartDef model);
        protected abstract Tuple<Vertex3Array, Vector3d> SelectPartContour(out string errorMessage);
        protected abstract void OnApply();
        protected abstract bool CanApply();
        protected abstract void UpdateModel();
        protected abstract void SaveModel(bool setChangedFlag = true);
        protected abstract void SavePart(IBarPartDef part);
        protected abstract void SaveVariants();
        protected abstract void SaveGlazingPart(BarGlazingPart model, BarGlazing parent);
        protected abstract void LoadBarDefinition(BarDef barDef);
        protected abstract bool SaveToDataBase(bool saveAs);
        protected abstract bool ConvertToReference(List<IBarPartDef> parts);
        protected abstract void EditObjectPart(BarPartDefVM partVM);
        protected abstract BarDef SelectBarDefReference(BarDef previous);
        protected abstract void AddReferencePart();
        protected abstract Point3d PickPoint(Point3d basePoint);

        /// <summary>A part changed: the definition counts as changed.</summary>
        protected virtual void OnPartPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _IsChanged = true;
        }

        protected virtual void OnGlazingPartPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _IsChanged = true;
        }

        /// <summary>The planar angle changed: the definition is written and counts as changed.</summary>
        protected virtual void OnPlanarAnglePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PlanarAngleVM.AngleDefinition))
            {
                SaveModel();
            }
        }

        protected virtual void OnVariantPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _IsChanged = true;
        }

        /// <summary>Raises the change of the property unless notifications are off.</summary>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (_NotificationsDisabled == 0)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>Properties that follow another one: the tab decides which editing is enabled.</summary>
        protected virtual void UpdateDependencies(string propertyName)
        {
            if (propertyName == nameof(SelectedTabItem))
            {
                NotifyPropertyChanged(nameof(IsGlazingEnabled));
                NotifyPropertyChanged(nameof(IsPlanarAngleEnabled));
            }
        }

        #endregion
    }
}
