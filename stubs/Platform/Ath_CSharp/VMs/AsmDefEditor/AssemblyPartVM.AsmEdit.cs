// Stands in for the platform's view model of one component of an assembly.
using System;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;
using NetBase.VMs;

namespace Ath_CSharp.VMs.AsmDefEditor
{
    public partial class AssemblyPartVM : ViewModelBase, IAssemblyPartVM
    {
        protected AssemblyPartVM(IComponentDefinition model, AssemblyOccurrenceVM parent)
        {
            Model = model;
            Parent = parent;
            ItemNumber = new ItemNumberVM(this);
        }

        internal static AssemblyPartVM Create(IComponentDefinition model, AssemblyOccurrenceVM parent)
        {
            switch (model)
            {
                case AssemblyOccurence occurence:
                    return new AssemblyOccurrenceVM(occurence, parent);
                case ExtrusionDefinition extrusion:
                    return new ExtrusionVM(extrusion, parent);
                default:
                    return new AssemblyPartVM(model, parent);
            }
        }

        public IComponentDefinition Model { get; }

        /// <summary>The occurrence this component is shown inside; null at the top level.</summary>
        public AssemblyOccurrenceVM Parent { get; }

        public string Name => Model.Name;

        public Type ComponentType => Model?.GetType();

        /// <summary>A copy of the placement in its assembly.</summary>
        public Matrix3d Transformation => ((ComponentDefinition)Model).Transformation;

        public void SetTransformation(Matrix3d transformation)
        {
            ((ComponentDefinition)Model).SetTransformation(transformation);
            OnPropertyChanged(nameof(Transformation));
        }

        public ItemNumberVM ItemNumber { get; }

        public bool IsScrewedJoint => Model is ScrewedJointDefinition;

        public bool IsStandardPart => Model is StandardPartDefinition;

        public virtual void Refresh()
        {
            OnPropertyChanged(string.Empty);
        }

        public override string ToString() => Name;
    }
}
