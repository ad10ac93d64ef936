// Stands in for the host's graphics manager of a drawing: the cameras of its viewports, off-screen devices and models.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class Manager
    {
        private readonly Dictionary<int, View> _Viewports = new Dictionary<int, View>();

        public static GraphicsKernel AcquireGraphicsKernel(KernelDescriptor descriptor) => new GraphicsKernel(descriptor);

        /// <summary>Gives the view the camera of the viewport.</summary>
        public void SetViewFromViewport(View view, int viewportNumber)
        {
            view.CopyFrom(Viewport(viewportNumber));
        }

        /// <summary>Gives the viewport the camera of the view.</summary>
        public bool SetViewportFromView(int viewportNumber, View view, bool setViewport, bool setGrid, bool setUcs)
        {
            Viewport(viewportNumber).CopyFrom(view);
            return true;
        }

        public Device CreateAutoCADOffScreenDevice(GraphicsKernel kernel) => new Device();

        public Model CreateAutoCADModel(GraphicsKernel kernel) => new Model();

        private View Viewport(int number)
        {
            View view;
            if (!_Viewports.TryGetValue(number, out view))
            {
                view = new View();
                _Viewports[number] = view;
            }
            return view;
        }
    }
}
