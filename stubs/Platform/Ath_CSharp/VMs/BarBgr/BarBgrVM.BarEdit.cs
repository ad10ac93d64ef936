// Stands in for the platform's bar raster editor view model: the bar's raster definitions and the editor's commands; the host's editor fills in the drawing work.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Ath_CSharp.Models.BarBgr;
using Cpl_Net;

namespace Ath_CSharp.VMs.BarBgr
{
    public abstract partial class BarBgrVM : NetBase.VMs.CommandVM
    {
        /// <summary>How the editor closed: left, or to place the raster interactively starting with a move or a turn.</summary>
        public enum ReturnCode
        {
            cancel = 0,
            leave = 1,
            translateFirst = 2,
            rotateFirst = 3,
        }

        private BarRasterEditVM _SelectedRasterVM;

        protected BarBgrVM(List<RasterDefinition> rasterDefinitions, BarSelection selectedBar)
        {
            SelectedBar = selectedBar;
            DefinitionList = new ObservableCollection<BarRasterEditVM>(rasterDefinitions.Select(d => new BarRasterEditVM(d)));
            _SelectedRasterVM = DefinitionList.FirstOrDefault();
            CmdLoad = new RelayCommand(_ => LoadBgrDefinition(), new Predicate<object>[] { _ => SelectedRasterVM != null });
            CmdTranslate = new RelayCommand(_ => Transform(ReturnCode.translateFirst), new Predicate<object>[] { _ => SelectedRasterVM != null });
            CmdRotate = new RelayCommand(_ => Transform(ReturnCode.rotateFirst), new Predicate<object>[] { _ => SelectedRasterVM != null });
            CmdAdd = new RelayCommand(o => AddDefinition(o is PositioningType t ? t : PositioningType.Start));
            CmdRemove = new RelayCommand(_ => RemoveDefinition(), new Predicate<object>[] { _ => SelectedRasterVM != null });
            CmdOk = new RelayCommand(_ =>
            {
                ApplyDefinitions();
                CurrentReturnCode = ReturnCode.leave;
                CompleteAction?.Invoke(ReturnCode.leave);
            });
            CmdCancel = new RelayCommand(_ =>
            {
                CurrentReturnCode = ReturnCode.cancel;
                CompleteAction?.Invoke(ReturnCode.cancel);
            });
        }

        public BarSelection SelectedBar { get; }

        public ICollection<BarRasterEditVM> DefinitionList { get; }

        public BarRasterEditVM SelectedRasterVM
        {
            get { return _SelectedRasterVM; }
            set
            {
                _SelectedRasterVM = value;
                NotifyPropertyChanged(nameof(SelectedRasterVM));
                NotifyPropertyChanged(nameof(CurrentAssemblyLabel));
            }
        }

        public string CurrentAssemblyLabel => SelectedRasterVM?.Model.AssemblyDefinition.Label ?? string.Empty;

        /// <summary>The code the editor last closed with (or asked to close with).</summary>
        public ReturnCode CurrentReturnCode { get; private set; } = ReturnCode.leave;

        public ICommand CmdLoad { get; }
        public ICommand CmdTranslate { get; }
        public ICommand CmdRotate { get; }
        public ICommand CmdAdd { get; }
        public ICommand CmdRemove { get; }
        public ICommand CmdOk { get; }
        public ICommand CmdCancel { get; }

        private void Transform(ReturnCode code)
        {
            CurrentReturnCode = code;
            GetTransformation(code);
        }

        private void AddDefinition(PositioningType allocation)
        {
            var vm = new BarRasterEditVM(new RasterDefinition(allocation));
            DefinitionList.Add(vm);
            SelectedRasterVM = vm;
        }

        private void RemoveDefinition()
        {
            DefinitionList.Remove(SelectedRasterVM);
            SelectedRasterVM = DefinitionList.FirstOrDefault();
        }

        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected abstract void LoadBgrDefinition();
        protected abstract void GetTransformation(ReturnCode code);
        protected abstract void ApplyDefinitions();
    }

    /// <summary>One raster definition in the editor.</summary>
    public partial class BarRasterEditVM : NetBase.VMs.ViewModelBase
    {
        public BarRasterEditVM(RasterDefinition model)
        {
            Model = model;
            UpdateRasterBarPreview();
        }

        public RasterDefinition Model { get; }

        public bool IsChanged { get; private set; }

        /// <summary>The preview: the origin and axes of the raster's placement.</summary>
        public PLATIUM.ViewModels.GdxFolder.Gdx Preview { get; } = new PLATIUM.ViewModels.GdxFolder.Gdx();

        public void SetAssembly(Ename assemblyDefinitionId)
        {
            Model.AssemblyDefinition = new AssemblyDefinition(assemblyDefinitionId);
            SetChangedFlag(true);
            OnPropertyChanged(nameof(Model));
        }

        public void SetTransformation(Matrix3d transformation)
        {
            Model.SetTransformation(transformation);
            SetChangedFlag(true);
            UpdateRasterBarPreview();
        }

        public void SetChangedFlag(bool changed)
        {
            IsChanged = changed;
            OnPropertyChanged(nameof(IsChanged));
        }

        public void UpdateRasterBarPreview()
        {
            Preview.clear();
            Matrix3d m = Model.GetTransformation();
            Point3d origin = Point3d.kOrigin.transformBy(m);
            Preview.imagePt(null, 1, origin);
            Preview.imageVl(null, 1, new VertexArray(new Vertex(origin, origin.add(m.axis(0))))
                .append(new Vertex(origin, origin.add(m.axis(1)))));
            OnPropertyChanged(nameof(Preview));
        }
    }
}
