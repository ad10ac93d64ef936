// Stands in for the host's graphics model that holds the drawables of a view.
using System;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class Model : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
