// Stands in for the platform's kinds of prompt of an interactive transformation (placing is the translating prompt).
namespace Cpl_Net
{
    public enum Category
    {
        Translate = 0,
        Place = 0,
        Rotate = 1,
        Reflect = 2,
    }
}
