// Stands in for the platform's set of regions: a transformed copy.
namespace Cpl_Net
{
    public partial class Vertex3Array
    {
        public Vertex3Array getTransformedCopy(Matrix3d m)
        {
            return new Vertex3Array(this).transformBy(m);
        }
    }
}
