// Stands in for the platform's bar editing a bar cross-section dialog calls back.
using System;

namespace Ath_CSharp.VMs.Interfaces
{
    public partial interface IBarEditCmd
    {
        bool Edit(IntPtr parentWindow);
        void BarEditObjects(string helpTopic);
    }
}
