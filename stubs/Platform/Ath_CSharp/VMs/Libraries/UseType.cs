// Stands in for the platform's kinds of use dialogs (SCC edition), each remembering its last use mode.
namespace Ath_CSharp.VMs.Libraries
{
    public enum UseType
    {
        Undefined = 0,
        TBAR = 1,
        TBARCableChannel = 2,
        TBGR = 3,
        TELEM = 4,
        TPLAT = 5,
        TWAND = 6,
    }
}
