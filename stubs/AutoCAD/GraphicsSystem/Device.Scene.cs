// Stands in for the host's graphics device: a size, a background and the views it shows.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class Device : IDisposable
    {
        private readonly List<View> _Views = new List<View>();

        public Size Size { get; private set; }

        public RendererType DeviceRenderType { get; set; }

        public System.Drawing.Color BackgroundColor { get; set; } = System.Drawing.Color.Black;

        public void OnSize(Size size)
        {
            Size = size;
        }

        public bool Add(View view)
        {
            view.Device = this;
            _Views.Add(view);
            return true;
        }

        public bool Erase(View view)
        {
            view.Device = null;
            return _Views.Remove(view);
        }

        /// <summary>
        /// Update draws nothing in this stub, unlike the host, which redraws the device's views.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
            _Views.Clear();
        }
    }
}
