// Stands in for the platform's interactive input (drag, polyline, offset): each request is a series of host editor prompts.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;

namespace Cpl_Net
{
    public partial class EmbeddedInputContext : IDisposable
    {
        private static Editor Editor => Application.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>Points until an empty answer; a cancel gives no points.</summary>
        public Point3d[] RequestPolyline()
        {
            var points = new List<Point3d>();
            while (true)
            {
                var options = new PromptPointOptions(points.Count == 0 ? "\nStart point: " : "\nNext point: ");
                options.AllowNone = true;
                if (points.Count > 0)
                {
                    options.UseBasePoint = true;
                    options.BasePoint = ToHost(points[points.Count - 1]);
                }
                PromptPointResult res = Editor.GetPoint(options);
                if (res.Status == PromptStatus.OK)
                {
                    points.Add(FromHost(res.Value));
                }
                else if (res.Status == PromptStatus.None)
                {
                    return points.ToArray();
                }
                else
                {
                    return new Point3d[0];
                }
            }
        }

        /// <summary>A point picked from the base point gives the offset from it.</summary>
        public OffsetResult RequestOffset(Message prompt, Point3d basePoint, Message[] keywords, string helpTopic)
        {
            var options = new PromptPointOptions("\n" + (string)prompt + ": ");
            options.UseBasePoint = true;
            options.BasePoint = ToHost(basePoint);
            PromptPointResult res = Editor.GetPoint(options);
            if (res.Status != PromptStatus.OK)
            {
                // In this stub the keywords and help topic are not used: only a point is asked,
                // and any answer other than a point gives an empty result.
                return new OffsetResult(null);
            }
            return new OffsetResult(FromHost(res.Value).subtract(basePoint));
        }

        /// <summary>
        /// The new position (a point; an empty answer keeps the base point where the options allow it) and,
        /// for a rotation, the angle; a cancel at either prompt cancels.
        /// </summary>
        public TransformationResult RequestTransform(Ename[] entities, Point3d basePoint, Radians rotation, TransformationType[] types, TransformationOptions options)
        {
            Point3d position = new Point3d(basePoint);
            Radians angle = rotation;
            // In this stub the entities and every option except the empty answer are not used, so
            // nothing is dragged on screen while the position is asked.
            if (Array.IndexOf(types, TransformationType.kMove) >= 0)
            {
                var pointOptions = new PromptPointOptions("\nPosition: ");
                pointOptions.AllowNone = options?.NullResponse != null;
                PromptPointResult res = Editor.GetPoint(pointOptions);
                if (res.Status == PromptStatus.OK)
                {
                    position = FromHost(res.Value);
                }
                else if (!(res.Status == PromptStatus.None && pointOptions.AllowNone))
                {
                    return new TransformationResult(true, position, angle);
                }
            }
            if (Array.IndexOf(types, TransformationType.kRotation) >= 0)
            {
                var angleOptions = new PromptAngleOptions("\nRotation: ");
                angleOptions.UseBasePoint = true;
                angleOptions.BasePoint = ToHost(position);
                angleOptions.DefaultValue = rotation.Value;
                angleOptions.UseDefaultValue = true;
                PromptDoubleResult res = Editor.GetAngle(angleOptions);
                if (res.Status != PromptStatus.OK)
                {
                    return new TransformationResult(true, position, angle);
                }
                angle = new Radians(res.Value);
            }
            return new TransformationResult(false, position, angle);
        }

        private static Autodesk.AutoCAD.Geometry.Point3d ToHost(Point3d p) => new Autodesk.AutoCAD.Geometry.Point3d(p.x, p.y, p.z);

        private static Point3d FromHost(Autodesk.AutoCAD.Geometry.Point3d p) => new Point3d(p.X, p.Y, p.Z);
    }
}
