// Stands in for the platform's cut classes: the basic class of slice planes read without one.
namespace NetBase.Model.General
{
    public partial class CutClass
    {
        public static CutClass Basic { get; } = new CutClass("BASIC");
    }
}
