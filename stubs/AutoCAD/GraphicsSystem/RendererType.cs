// Stands in for the host's renderer kinds.
namespace Autodesk.AutoCAD.GraphicsSystem
{
    public enum RendererType
    {
        Default = 0,
        Software = 1,
        FullRender = 3,
    }
}
