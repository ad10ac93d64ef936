// Stands in for the platform's interactive input on the drawing: blocks shown as background, and a block placed by the user's points.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    public partial class IsolatedInputContext
    {
        /// <summary>
        /// Places the block: with base point selection the user first picks the point to drag by; each kind of
        /// transformation (all of them when switching is allowed, else the first) then asks for a point: the new
        /// position, or the direction of the new rotation. A cancelled prompt cancels the whole placement.
        /// </summary>
        public TransformationResult RequestTransform(string blockName, Point3d basePoint, Radians rotation, TransformationType[] types, TransformationOptions options)
        {
            Point3d position = basePoint == null ? Point3d.kOrigin : new Point3d(basePoint);
            Point3d dragFrom = new Point3d(position);
            if (options.BasePointSelection)
            {
                Point3d picked = Prompt.Point(options.PromptOf(Category.Translate, "Basispunkt"), position);
                if (picked == null)
                {
                    return new TransformationResult(true, position, rotation);
                }
                dragFrom = picked;
            }
            int steps = options.SwitchAllowed ? types.Length : Math.Min(1, types.Length);
            for (int i = 0; i < steps; i++)
            {
                switch (types[i])
                {
                    case TransformationType.Translation:
                        Point3d to = Prompt.Point(options.PromptOf(Category.Translate, "Position"), dragFrom);
                        if (to == null)
                        {
                            return new TransformationResult(true, basePoint, rotation);
                        }
                        position = position.add(to.subtract(dragFrom));
                        dragFrom = to;
                        break;
                    case TransformationType.Rotation:
                        Point3d direction = Prompt.Point(options.PromptOf(Category.Rotate, "Drehung"), position);
                        if (direction == null)
                        {
                            return new TransformationResult(true, basePoint, rotation);
                        }
                        rotation = new Radians(Main.angle(position, direction));
                        break;
                }
            }
            return new TransformationResult(false, position, rotation);
        }
    }

    /// <summary>The prompts of the platform's interactive input, through the host's editor.</summary>
    internal static partial class Prompt
    {
        /// <summary>A point from the user (rubber band from the base point); null when the prompt ends otherwise.</summary>
        internal static Point3d Point(string message, Point3d basePoint)
        {
            PromptPointResult result = PointResult(message, basePoint);
            return result.Status == PromptStatus.OK ? new Point3d(result.Value.X, result.Value.Y, result.Value.Z) : null;
        }

        internal static PromptPointResult PointResult(string message, Point3d basePoint)
        {
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var options = new PromptPointOptions("\n" + message + ": ");
            if (basePoint != null)
            {
                options.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d(basePoint.x, basePoint.y, basePoint.z);
                options.UseBasePoint = true;
            }
            return editor.GetPoint(options);
        }
    }
}
