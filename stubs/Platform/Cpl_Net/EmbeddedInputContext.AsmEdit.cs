// Stands in for the platform's input taken while a dialog stays open: switching it on.
namespace Cpl_Net
{
    public partial class EmbeddedInputContext
    {
        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
        }
    }
}
