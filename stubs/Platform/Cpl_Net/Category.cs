// Stands in for the platform's input categories (what an empty answer stands for).
namespace Cpl_Net
{
    public enum Category
    {
        Place = 0,
        Translate = 1,
    }
}
