/*
 * Returns null for every entity name it is given.
 */
using System.Windows.Media.Media3D;

namespace RalvoNor.Helpers
{
	internal static class MeshFactory
	{
		internal static MeshGeometry3D Create(Cpl_Net.Ename ename)
		{
			return null;
		}
	}
}
