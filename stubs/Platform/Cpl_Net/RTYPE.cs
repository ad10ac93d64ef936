// Stands in for the platform's LISP result codes.
namespace Cpl_Net
{
    public enum RTYPE
    {
        RTNORM = 5100,
        RTNONE = 5000,
        RTCAN = -5002,
        RTERROR = -5001,
    }
}
