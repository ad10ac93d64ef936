// Stands in for the platform's input taken while a dialog stays open.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    /// <summary>Input taken while a dialog stays open.</summary>
    public partial class EmbeddedInputContext : IDisposable
    {
        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
        }

        public override void Dispose()
        {
            IsEnabled = false;
        }
    }
}
