// Stands in for the platform's kinds of prompt of an interactive transformation.
namespace Cpl_Net
{
    public enum Category
    {
        Translate = 0,
        Rotate = 1,
        Reflect = 2,
    }
}
