// Stands in for the host's highlight overrule: by default it highlights as the entity would.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class HighlightOverrule : Overrule
    {
        public virtual void Highlight(Entity entity, FullSubentityPath subId, bool highlightAll)
        {
            entity.SetHighlighted(true);
        }

        public virtual void Unhighlight(Entity entity, FullSubentityPath subId, bool highlightAll)
        {
            entity.SetHighlighted(false);
        }
    }
}
