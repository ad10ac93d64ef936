// Stands in for the platform's input on the drawing from inside an open dialog: prompts go to the drawing while it is enabled.
using System;

namespace Cpl_Net
{
    public partial class EmbeddedInputContext : IDisposable
    {
        /// <summary>Whether some embedded input is enabled now.</summary>
        public static bool IsActive { get; private set; }

        private bool _Enabled;

        public void Enable()
        {
            _Enabled = true;
            IsActive = true;
        }

        public void Dispose()
        {
            if (_Enabled)
            {
                IsActive = false;
                _Enabled = false;
            }
        }
    }
}
