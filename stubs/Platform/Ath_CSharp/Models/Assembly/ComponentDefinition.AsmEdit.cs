// Stands in for the platform's component of an assembly: a name, its object data and its placement in the assembly.
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.Assembly
{
    public abstract partial class ComponentDefinition : IComponentDefinition
    {
        private Matrix3d _Transformation = new Matrix3d();
        private DataItem _GenData = new DataItem();

        public string Name { get; internal set; }

        /// <summary>The object data (type, label, item number, the type's own values).</summary>
        internal DataItem GenData
        {
            get { return _GenData; }
            set { _GenData = value ?? new DataItem(); }
        }

        /// <summary>The type written for this component when its data names none.</summary>
        internal abstract string DefaultGenType { get; }

        internal string GenType
        {
            get
            {
                string type = null;
                return _GenData.get("TYPE", ref type) && !string.IsNullOrEmpty(type) ? type : DefaultGenType;
            }
        }

        public string ItemNumber
        {
            get
            {
                string order = null;
                _GenData.get("ORDER", ref order);
                return order;
            }
            set { _GenData.set("ORDER", value); }
        }

        /// <summary>A copy of the placement in the assembly.</summary>
        public Matrix3d Transformation => new Matrix3d(_Transformation);

        public void SetTransformation(Matrix3d transformation)
        {
            _Transformation = new Matrix3d(transformation ?? new Matrix3d());
        }

        public string ToFormattedLabel()
        {
            string label = null;
            return _GenData.get("LABEL", ref label) && !string.IsNullOrEmpty(label) ? label : Name;
        }

        public override string ToString() => Name;
    }
}
