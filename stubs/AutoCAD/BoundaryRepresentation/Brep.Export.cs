// Stands in for the host's boundary representation of a solid: its faces, and each of its edges once.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public partial class Brep : IDisposable
    {
        private readonly List<Face> _Faces = new List<Face>();
        private readonly List<Edge> _Edges = new List<Edge>();

        public Brep(Entity entity)
        {
            var solid = entity as Solid3d;
            // Only a Solid3d gets a boundary representation here. AutoCAD's Brep also takes
            // regions and surfaces.
            if (solid == null)
            {
                throw new ArgumentException("no boundary representation for " + entity?.GetType().Name);
            }
            _Faces.AddRange(solid.BoundaryFaces);
            var seen = new HashSet<Edge>();
            foreach (Face face in _Faces)
            {
                foreach (BoundaryLoop loop in face.LoopList)
                {
                    foreach (Edge edge in loop.Edges)
                    {
                        if (seen.Add(edge))
                        {
                            _Edges.Add(edge);
                        }
                    }
                }
            }
        }

        public IEnumerable<Face> Faces => _Faces;

        public IEnumerable<Edge> Edges => _Edges;

        public void Dispose()
        {
        }
    }
}
