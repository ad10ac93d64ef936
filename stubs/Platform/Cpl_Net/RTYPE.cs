// Stands in for the platform's LISP result codes.
namespace Cpl_Net
{
    public enum RTYPE
    {
        RTNORM = 5100,
    }
}
