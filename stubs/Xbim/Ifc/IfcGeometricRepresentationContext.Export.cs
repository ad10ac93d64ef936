// Stands in for the IFC toolkit's IfcGeometricRepresentationContext: the 3D context of the shapes.
using System.Collections.Generic;
using Xbim.XbimExtensions;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.PresentationResource;

namespace Xbim.Ifc
{
    public partial class IfcGeometricRepresentationContext : PersistIfcEntity
    {
        public string ContextType { get; set; }
        public int CoordinateSpaceDimension { get; set; }
        public double? Precision { get; set; }
        public IfcAxis2Placement3D WorldCoordinateSystem { get; set; }

        /// <summary>
        /// ContextIdentifier and TrueNorth always stay unset, though the toolkit's context holds
        /// both.
        /// </summary>
        public override IEnumerable<object> StepAttributes()
        {
            yield return null;
            yield return ContextType;
            yield return CoordinateSpaceDimension;
            yield return Precision;
            yield return WorldCoordinateSystem;
            yield return null;
        }
    }
}
