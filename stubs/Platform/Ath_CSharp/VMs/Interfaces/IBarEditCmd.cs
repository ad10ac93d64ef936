// Stands in for the platform's interface of a bar edit command, called back by the bar dialogs.
using System;

namespace Ath_CSharp.VMs.Interfaces
{
    public interface IBarEditCmd
    {
        bool Edit(IntPtr parentWindow);
        void BarEditObjects(string helpTopic);
    }
}
