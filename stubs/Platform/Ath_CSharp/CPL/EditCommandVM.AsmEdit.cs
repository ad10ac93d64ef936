// Stands in for the platform's edit command view model: the direction each view looks along.
using Cpl_Net;
using PLATIUM.ViewModels.GdxFolder;

namespace Ath_CSharp.CPL.VMs
{
    public partial class EditCommandVM
    {
        /// <summary>The unit vector from the model towards the viewer of the view.</summary>
        public static Vector3d ViewDirection2Vector(ViewDirection view)
        {
            switch (view)
            {
                case ViewDirection.Top:
                    return new Vector3d(0, 0, 1);
                case ViewDirection.Bottom:
                    return new Vector3d(0, 0, -1);
                case ViewDirection.Front:
                    return new Vector3d(0, -1, 0);
                case ViewDirection.Rear:
                    return new Vector3d(0, 1, 0);
                case ViewDirection.Left:
                    return new Vector3d(-1, 0, 0);
                case ViewDirection.Right:
                    return new Vector3d(1, 0, 0);
                case ViewDirection.NWT:
                    return new Vector3d(-1, 1, 1).normalize();
                case ViewDirection.NET:
                    return new Vector3d(1, 1, 1).normalize();
                case ViewDirection.SWT:
                    return new Vector3d(-1, -1, 1).normalize();
                default:
                    return new Vector3d(1, -1, 1).normalize();
            }
        }
    }
}
