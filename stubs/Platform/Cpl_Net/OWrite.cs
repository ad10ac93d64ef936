// Stands in for the platform's overwrite mode of library imports.
namespace Cpl_Net
{
    public enum OWrite
    {
        OFF = 0,
        ON = 1,
    }
}
