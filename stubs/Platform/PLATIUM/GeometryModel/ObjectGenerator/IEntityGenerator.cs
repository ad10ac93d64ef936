// Stands in for the platform's writer of surface models into a drawing.
using System.Threading;
using PLATIUM.GeometryModel.Geometry;

namespace PLATIUM.GeometryModel.ObjectGenerator
{
    public interface IEntityGenerator
    {
        int CurrentMeshCount { get; }

        int MaximumMeshCount { get; }

        void GenerateEntities(SurfaceData surfaceData, string drawingFileName, string templateFileName, bool tryCreateSolid, CancellationToken cancellationToken);
    }
}
