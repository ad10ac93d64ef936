// Stands in for the platform's IFC reader interface: reads the shapes of an IFC file as meshes.
using System;
using System.Threading;
using PLATIUM.GeometryModel.Geometry;

namespace PLATIUM.GeometryModel.Reader
{
    public interface IIfcReader
    {
        /// <summary>The file's shapes, one mesh each; progress is reported in percent.</summary>
        SurfaceData Read(string fileName, Action<int> progress, CancellationToken cancellationToken);
    }
}
