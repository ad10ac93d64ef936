// Stands in for the platform's dialog environment: the object type a dialog works on.
namespace Ath_Net
{
    public partial class AthDlgEnv
    {
        public string typ;
    }
}
