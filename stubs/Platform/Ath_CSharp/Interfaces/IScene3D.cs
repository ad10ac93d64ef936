// Stands in for the platform's scene: picking entities, points and directions, and messages.
using System;
using System.Collections.Generic;
using Cpl_Net;

namespace Ath_CSharp.Interfaces
{
    public interface IScene3D
    {
        Point3d SelectPoint(string promptText, Action helpAction, out Scene3DErrorCode e, Point3d defaultValue = null);

        Vector3d SelectDirection(Point3d basePoint, string promptText, Action helpAction, out Scene3DErrorCode e);

        Ename SelectEntity(string promptText, Action helpAction, out Scene3DErrorCode errCode);

        ICollection<Ename> SelectEntities(string promptText, Action helpAction, out Scene3DErrorCode e, SelectionFilterType selectionFilterType = SelectionFilterType.None, ICollection<Ename> excludedEntities = null, bool singlePick = false);

        void DisplayMessage(string message);
    }
}
