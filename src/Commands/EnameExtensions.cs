using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using NetCommands;

namespace RalvoNor.Extensions
{
    public static class EnameExtensions
    {
        /// <summary>
        /// The host ids of the names, in the same order; see ACADScene.ToObjectIds.
        /// </summary>
        public static ObjectId[] ToObjectIds(this Ename[] enames)
        {
            return ACADScene.ToObjectIds(enames);
        }
    }
}
