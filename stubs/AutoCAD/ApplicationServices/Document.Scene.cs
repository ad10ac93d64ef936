// Stands in for the host's graphics of a drawing: its viewports.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        private GraphicsSystem.Manager _GraphicsManager;

        public GraphicsSystem.Manager GraphicsManager => _GraphicsManager ?? (_GraphicsManager = new GraphicsSystem.Manager());
    }
}
