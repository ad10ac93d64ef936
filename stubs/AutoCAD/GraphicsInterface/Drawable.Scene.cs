// Stands in for the host's drawable: anything that sets its attributes and draws itself.
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public partial class Drawable : Runtime.RXObject
    {
        public int SetAttributes(DrawableTraits traits) => SubSetAttributes(traits);

        public bool WorldDraw(WorldDraw worldDraw) => SubWorldDraw(worldDraw);

        public void ViewportDraw(ViewportDraw viewportDraw)
        {
            SubViewportDraw(viewportDraw);
        }

        protected virtual int SubSetAttributes(DrawableTraits traits) => 0;

        protected virtual bool SubWorldDraw(WorldDraw worldDraw) => true;

        protected virtual void SubViewportDraw(ViewportDraw viewportDraw)
        {
        }
    }
}
