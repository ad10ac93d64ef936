// Stands in for the platform's link of a glazing part to its bar part.
namespace Ath_CSharp.Models.Bar
{
    public enum AttachmentState
    {
        Detached = 0,
        Attached = 1,
    }
}
