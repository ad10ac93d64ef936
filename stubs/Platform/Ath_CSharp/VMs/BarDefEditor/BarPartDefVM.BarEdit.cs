// Stands in for the platform's view models of a bar definition's parts, glazing parts, variants and planar angle.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.VMs.BarDefEditor
{
    public partial class BarPartDefVM : NetBase.VMs.ViewModelBase
    {
        private readonly Action _Save;
        private readonly Action _Reload;

        public BarPartDefVM(IBarPartDef model, bool allowInteraction, Action save, Action reload)
        {
            Model = model;
            AllowInteraction = allowInteraction;
            _Save = save;
            _Reload = reload;
            Translation = new ValueVM<Vector3d>(new Vector3d(model.Translation), v =>
            {
                Model.Translation = new Vector3d(v);
                Changed(nameof(Translation));
            });
            Rotation = new ValueVM<Radians>(model.Rotation, v =>
            {
                Model.Rotation = v;
                Changed(nameof(Rotation));
            });
            ItemNumber = new ValueVM<string>(model.ItemNumber, v =>
            {
                Model.ItemNumber = v;
                Changed(nameof(ItemNumber));
            })
            { IsEnabled = !IsAxisPart };
            SelectedCutContour = new ValueVM<ContourType>(DetermineCutContourType(), v =>
            {
                if (Model is BarPartDef p)
                {
                    p.CutContourType = v;
                }
                Changed(nameof(SelectedCutContour));
            })
            { IsEnabled = IsContourPart || IsObjectPart };
            SelectedSimpleContour = new ValueVM<ContourType>(model.SimplifiedContour != null ? ContourType.Manual : ContourType.DefaultBlock)
            { IsEnabled = IsContourPart || IsObjectPart };
        }

        public IBarPartDef Model { get; }
        public string Key => Model.Key;
        public bool AllowInteraction { get; }
        public lUnit DefinitionUnit { get; set; } = lUnit.kMillimeter;

        public bool IsAxisPart => Model.GenType == BarPartDef.TypeAxis;
        public bool IsReferencePart => Model is BarReferencePartDef;
        public bool IsContourPart => Model.GenType == BarPartDef.TypeContour;
        public bool IsObjectPart => !IsAxisPart && !IsReferencePart && !IsContourPart;

        public ValueVM<Vector3d> Translation { get; }
        public ValueVM<Radians> Rotation { get; }
        public ValueVM<string> ItemNumber { get; }
        public ValueVM<ContourType> SelectedCutContour { get; }
        public ValueVM<ContourType> SelectedSimpleContour { get; }

        public string Material
        {
            get { return Model.Material; }
            set
            {
                if (Model.Material != value)
                {
                    Model.Material = value;
                    Changed(nameof(Material));
                }
            }
        }

        public void SetItemNumber(string itemNumber)
        {
            ItemNumber.Value = itemNumber;
        }

        /// <summary>Moves the part by the vector (definition units).</summary>
        public void Move(Vector3d offset)
        {
            Translation.Value = Translation.Value.sum(offset);
        }

        /// <summary>Sets the cut contour given in definition space (stored in part space).</summary>
        public void SetCutContour(Vertex2Array contour)
        {
            Model.CutContour = new Vertex2Array(contour).transformBy(Model.Matrix.inverse());
            SelectedCutContour.SetValue(DetermineCutContourType());
            if (Model is BarPartDef p)
            {
                p.CutContourType = SelectedCutContour.Value;
            }
            Changed("CutContour");
        }

        /// <summary>Sets the simplified contour given in definition space; null falls back to the default block.</summary>
        public void SetSimplifiedContour(Vertex3Array contour)
        {
            Model.SimplifiedContour = contour == null ? null : new Vertex3Array(contour).transformBy(Model.Matrix.inverse());
            SelectedSimpleContour.SetValue(contour == null ? ContourType.DefaultBlock : ContourType.Manual);
            Changed("SimplifiedContour");
        }

        /// <summary>
        /// The part's default cut contour in part space: the outer outlines of its contour, with the inner ones when asked.
        /// Null when the part has no contour.
        /// </summary>
        public Vertex2Array GetDefaultCutContour(bool withRemoval)
        {
            if (Model.Contour == null || Model.Contour.len() == 0)
            {
                return null;
            }
            var result = new Vertex2Array();
            for (int i = 0; i < Model.Contour.len(); i++)
            {
                Vertex2Array region = Model.Contour.getVertex2Array(i);
                for (int j = 0; j < region.len(); j++)
                {
                    if (j == 0 || withRemoval)
                    {
                        result.append(region.getVertexArray(j));
                    }
                }
            }
            return result;
        }

        /// <summary>The kind of the cut contour, read from the part: machining, none, the default without removal, a rectangle, or drawn.</summary>
        public ContourType DetermineCutContourType()
        {
            if (Model is BarPartDef p && p.Machining != null)
            {
                return ContourType.Lav;
            }
            if (Model.CutContour == null)
            {
                return IsContourPart ? ContourType.Contour : ContourType.DefaultBlock;
            }
            if (SameOutlines(Model.CutContour, GetDefaultCutContour(false)))
            {
                return ContourType.BlockRemoval;
            }
            if (Model.CutContour.len() == 1 && IsRectangle(Model.CutContour.getVertexArray(0)))
            {
                return ContourType.StubRemoval;
            }
            return ContourType.Manual;
        }

        /// <summary>Reads the part again from its source and shows it.</summary>
        public void Refresh()
        {
            _Reload?.Invoke();
            Translation.SetValue(new Vector3d(Model.Translation));
            Rotation.SetValue(Model.Rotation);
            ItemNumber.SetValue(Model.ItemNumber);
            SelectedCutContour.SetValue(DetermineCutContourType());
            OnPropertyChanged(string.Empty);
        }

        private void Changed(string propertyName)
        {
            _Save?.Invoke();
            OnPropertyChanged(propertyName);
        }

        private static bool SameOutlines(Vertex2Array a, Vertex2Array b)
        {
            if (a == null || b == null || a.len() != b.len())
            {
                return false;
            }
            for (int i = 0; i < a.len(); i++)
            {
                VertexArray x = a.getVertexArray(i), y = b.getVertexArray(i);
                if (x.len() != y.len())
                {
                    return false;
                }
                for (int j = 0; j < x.len(); j++)
                {
                    if (x.getVertex(j).p1.distanceTo(y.getVertex(j).p1) > 1e-6 || x.getVertex(j).p2.distanceTo(y.getVertex(j).p2) > 1e-6)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool IsRectangle(VertexArray loop)
        {
            if (loop.len() != 4)
            {
                return false;
            }
            for (int i = 0; i < 4; i++)
            {
                Vertex v = loop.getVertex(i);
                bool axisParallel = Math.Abs(v.p1.x - v.p2.x) < 1e-9 || Math.Abs(v.p1.y - v.p2.y) < 1e-9;
                if (v.bulg != 0.0 || !axisParallel)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Several parts selected together.</summary>
    public partial class MultiBarPartDefVM : NetBase.VMs.ViewModelBase
    {
        public MultiBarPartDefVM(List<BarPartDefVM> parts)
        {
            Parts = parts;
            string label = parts.Select(p => p.Model.ToFormattedLabel()).Distinct().Count() == 1 ? parts[0].Model.ToFormattedLabel() : string.Empty;
            Label = new ValueVM<string>(label);
            ItemNumber = new ValueVM<string>(null) { IsEnabled = parts.All(p => p.ItemNumber.IsEnabled) };
        }

        public List<BarPartDefVM> Parts { get; }
        public ValueVM<string> Label { get; }
        public ValueVM<string> ItemNumber { get; }

        public void SetItemNumber(string itemNumber)
        {
            Parts.ForEach(p => p.SetItemNumber(itemNumber));
            ItemNumber.SetValue(itemNumber);
        }
    }

    /// <summary>A part's placement in a glazing.</summary>
    public partial class BarGlazingPartVM : NetBase.VMs.ViewModelBase
    {
        private readonly Action _Save;

        public BarGlazingPartVM(BarGlazingPart model, lUnit unit, Action save)
        {
            Model = model;
            DefinitionUnit = unit;
            _Save = save;
            Translation = new ValueVM<Vector3d>(new Vector3d(model.Translation), v =>
            {
                Model.Translation = new Vector3d(v);
                Changed(nameof(Translation));
            });
            Rotation = new ValueVM<Radians>(model.Rotation, v =>
            {
                Model.Rotation = v;
                Changed(nameof(Rotation));
            });
        }

        public BarGlazingPart Model { get; }
        public string Key => Model.Key;
        public lUnit DefinitionUnit { get; }
        public ValueVM<Vector3d> Translation { get; }
        public ValueVM<Radians> Rotation { get; }

        public void Move(Vector3d offset)
        {
            Translation.Value = Translation.Value.sum(offset);
        }

        private void Changed(string propertyName)
        {
            _Save?.Invoke();
            OnPropertyChanged(propertyName);
        }
    }

    public partial class MultiBarGlazingPartVM : NetBase.VMs.ViewModelBase
    {
        public MultiBarGlazingPartVM(List<BarGlazingPartVM> parts)
        {
            Parts = parts;
        }

        public List<BarGlazingPartVM> Parts { get; }
    }

    /// <summary>A referenced definition of the bar, with its variants.</summary>
    public partial class BarDefReferenceVM : NetBase.VMs.ViewModelBase
    {
        public BarDefReferenceVM(BarDef model)
        {
            Model = model;
        }

        public BarDef Model { get; }
        public string Label => Model.ToFormattedLabel();
    }

    /// <summary>A variant of a referenced definition; the original entry stands for the reference itself.</summary>
    public partial class BarDefVariantVM : NetBase.VMs.ViewModelBase
    {
        private readonly Action _Save;

        public BarDefVariantVM(BarDefVariant model, bool isOriginal, lUnit unit, Action save)
        {
            Model = model;
            IsOriginal = isOriginal;
            DefinitionUnit = unit;
            _Save = save;
            Translation = new ValueVM<Vector3d>(new Vector3d(model.Translation), v =>
            {
                Model.Translation = new Vector3d(v);
                Changed(nameof(Translation));
            });
            Rotation = new ValueVM<Radians>(model.Rotation, v =>
            {
                Model.Rotation = v;
                Changed(nameof(Rotation));
            });
        }

        public BarDefVariant Model { get; }
        public bool IsOriginal { get; }
        public bool IsNullVariant => Model.Replacement == null;
        public lUnit DefinitionUnit { get; }
        public ValueVM<Vector3d> Translation { get; }
        public ValueVM<Radians> Rotation { get; }

        private void Changed(string propertyName)
        {
            _Save?.Invoke();
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>The planar angle of the bar and the selection of its parts.</summary>
    public partial class PlanarAngleVM : NetBase.VMs.ViewModelBase
    {
        private object _CurrentPlanarAnglePartVM;

        public PlanarAngleVM(PlanarAngleDef model)
        {
            Model = model;
            AngleDefinition = new ValueVM<Radians>(model.AngleDefinition, v =>
            {
                Model.AngleDefinition = v;
                OnPropertyChanged(nameof(AngleDefinition));
            });
            Parts = new ObservableCollection<PlanarAnglePartVM>(model.Parts.Values.Select(p => new PlanarAnglePartVM(p)));
            SelectedPlanarAngleParts.CollectionChanged += (s, e) =>
            {
                List<PlanarAnglePartVM> selected = SelectedPlanarAngleParts.ToList();
                CurrentPlanarAnglePartVM = selected.Count == 0 ? null : selected.Count == 1 ? (object)selected[0] : new MultiPlanarAnglePartVM(selected);
            };
        }

        public PlanarAngleDef Model { get; }
        public ValueVM<Radians> AngleDefinition { get; }
        public ObservableCollection<PlanarAnglePartVM> Parts { get; }
        public ObservableCollection<PlanarAnglePartVM> SelectedPlanarAngleParts { get; } = new ObservableCollection<PlanarAnglePartVM>();

        public object CurrentPlanarAnglePartVM
        {
            get { return _CurrentPlanarAnglePartVM; }
            private set { SetProperty(ref _CurrentPlanarAnglePartVM, value); }
        }
    }

    public partial class PlanarAnglePartVM : NetBase.VMs.ViewModelBase
    {
        public PlanarAnglePartVM(PlanarAnglePartDef model)
        {
            Model = model;
        }

        public PlanarAnglePartDef Model { get; }
        public string Key => Model.Key;
    }

    public partial class MultiPlanarAnglePartVM : NetBase.VMs.ViewModelBase
    {
        public MultiPlanarAnglePartVM(List<PlanarAnglePartVM> parts)
        {
            Parts = parts;
        }

        public List<PlanarAnglePartVM> Parts { get; }
    }
}
