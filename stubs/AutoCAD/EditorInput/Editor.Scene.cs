// Stands in for the host's editor prompts: each takes the next queued answer (a value, a keyword, a status) and reads it as the prompt needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        private ObjectId[] _Implied = new ObjectId[0];

        /// <summary>Raised while a selection prompt adds objects; handlers may take some out.</summary>
        public event SelectionAddedEventHandler SelectionAdded;

        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        /// <summary>The objects selected before the command (the pickfirst set).</summary>
        public ObjectId[] ImpliedSelection => (ObjectId[])_Implied.Clone();

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>A point answer (Point3d or "x,y[,z]"), a keyword, or a status.</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            while (true)
            {
                object answer = NextAnswer(options.Message);
                PromptStatus status;
                string keyword;
                if (IsStatusOrKeyword(answer, options.Keywords, options.AllowNone, out status, out keyword))
                {
                    return new PromptPointResult(status, Point3d.Origin, keyword);
                }
                Point3d point;
                if (TryPoint(answer, out point))
                {
                    return new PromptPointResult(PromptStatus.OK, point, null);
                }
                Messages.Add("Invalid point.");
            }
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            return GetNumber(options.Message, options.Keywords, options.AllowNone, options.UseDefaultValue, options.DefaultValue, v => (options.AllowNegative || v >= 0) && (options.AllowZero || v != 0));
        }

        /// <summary>An angle answer in radians.</summary>
        public PromptDoubleResult GetAngle(PromptAngleOptions options)
        {
            // The queued number is returned as given, with no conversion from the drawing's angle
            // units, unlike AutoCAD, which turns typed angles into radians.
            return GetNumber(options.Message, options.Keywords, options.AllowNone, options.UseDefaultValue, options.DefaultValue, v => options.AllowZero || v != 0);
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            return GetNumber(options.Message, options.Keywords, options.AllowNone, options.UseDefaultValue, options.DefaultValue, v => (options.AllowNegative || v >= 0) && (options.AllowZero || v != 0));
        }

        public PromptIntegerResult GetInteger(string message) => GetInteger(new PromptIntegerOptions(message));

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            PromptDoubleResult res = GetNumber(options.Message, options.Keywords, options.AllowNone, options.UseDefaultValue, options.DefaultValue,
                v => v == Math.Floor(v) && v >= options.LowerLimit && v <= options.UpperLimit && (options.AllowNegative || v >= 0) && (options.AllowZero || v != 0));
            return new PromptIntegerResult(res.Status, (int)res.Value, res.StringResult);
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        /// <summary>Any text answers; a None status with a default gives the default.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            object answer = NextAnswer(options.Message);
            if (answer is PromptStatus status)
            {
                if (status == PromptStatus.None && options.UseDefaultValue)
                {
                    return new PromptResult(PromptStatus.OK, options.DefaultValue);
                }
                return new PromptResult(status == PromptStatus.None ? PromptStatus.OK : status, status == PromptStatus.None ? string.Empty : null);
            }
            string text = Convert.ToString(answer, CultureInfo.InvariantCulture);
            if (!options.AllowSpaces && text.IndexOf(' ') >= 0)
            {
                text = text.Substring(0, text.IndexOf(' '));
            }
            return new PromptResult(PromptStatus.OK, text);
        }

        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var options = new PromptKeywordOptions(message);
            foreach (string keyword in globalKeywords)
            {
                options.Keywords.Add(keyword);
            }
            return GetKeywords(options);
        }

        /// <summary>One of the keywords answers (its global name is the result); None takes the default keyword.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                object answer = NextAnswer(options.Message);
                if (answer is PromptStatus status)
                {
                    if (status == PromptStatus.None && options.Keywords.Default != null)
                    {
                        return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    }
                    return new PromptResult(status, null);
                }
                Keyword keyword = options.Keywords.Find(Convert.ToString(answer, CultureInfo.InvariantCulture));
                if (keyword != null)
                {
                    return new PromptResult(PromptStatus.OK, keyword.GlobalName);
                }
                Messages.Add("Invalid option keyword.");
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        /// <summary>An object id (or a handle as hex text) of a live entity of an allowed class, a keyword, or a status.</summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                object answer = NextAnswer(options.Message);
                PromptStatus status;
                string keyword;
                if (IsStatusOrKeyword(answer, options.Keywords, options.AllowNone, out status, out keyword))
                {
                    return new PromptEntityResult(status, ObjectId.Null, Point3d.Origin, keyword);
                }
                List<ObjectId> ids;
                if (TryIds(answer, out ids) && ids.Count == 1)
                {
                    var entity = Database.Lookup(ids[0]) as Entity;
                    if (entity != null && !entity.IsErased)
                    {
                        if (options.Allows(entity.GetType()))
                        {
                            return new PromptEntityResult(PromptStatus.OK, ids[0], PickPoint(entity), null);
                        }
                        Messages.Add(options.RejectMessage ?? "Invalid object.");
                        continue;
                    }
                }
                Messages.Add("Nothing selected.");
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);

        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        /// <summary>
        /// Object ids (an id, ids, a selection set, or hex handles / "all" as text) pass the filter and the
        /// SelectionAdded handlers; a keyword is reported and the prompt goes on. An empty selection is an error.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            while (true)
            {
                object answer = NextAnswer(options.MessageForAdding);
                if (answer is PromptStatus status)
                {
                    return new PromptSelectionResult(status, null);
                }
                if (answer is string text && options.Keywords.Find(text) != null)
                {
                    options.RaiseKeywordInput(options.Keywords.Find(text).GlobalName);
                    continue;
                }
                List<ObjectId> ids;
                if (!TryIds(answer, out ids))
                {
                    Messages.Add("Invalid selection.");
                    continue;
                }
                ObjectId[] kept = Filter(ids, filter);
                if (kept.Length > 0 && SelectionAdded != null)
                {
                    var args = new SelectionAddedEventArgs(SelectionSet.FromObjectIds(kept));
                    SelectionAdded(this, args);
                    kept = args.Kept();
                }
                if (options.SingleOnly && kept.Length > 1)
                {
                    kept = new[] { kept[0] };
                }
                if (kept.Length == 0)
                {
                    return new PromptSelectionResult(PromptStatus.Error, null);
                }
                return new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(kept));
            }
        }

        /// <summary>All entities of the drawing's model space that pass the filter.</summary>
        public PromptSelectionResult SelectAll() => SelectAll(null);

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            ObjectId[] ids = Filter(ModelSpaceIds(), filter);
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
        }

        /// <summary>The pickfirst set: OK with the live objects, an error when it is empty.</summary>
        public PromptSelectionResult SelectImplied()
        {
            ObjectId[] ids = _Implied.Where(id => !id.IsNull && !id.IsErased && Database.Lookup(id) != null).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
        }

        public void SetImpliedSelection(ObjectId[] ids)
        {
            _Implied = ids == null ? new ObjectId[0] : (ObjectId[])ids.Clone();
        }

        public void SetImpliedSelection(SelectionSet selection)
        {
            SetImpliedSelection(selection?.GetObjectIds());
        }

        /// <summary>
        /// Does nothing in this stub, unlike AutoCAD, which redraws the screen to show pending
        /// changes.
        /// </summary>
        public void UpdateScreen()
        {
        }

        private ObjectId[] Filter(IEnumerable<ObjectId> ids, SelectionFilter filter)
        {
            var kept = new List<ObjectId>();
            foreach (ObjectId id in ids)
            {
                var entity = Database.Lookup(id) as Entity;
                if (entity == null || entity.IsErased || kept.Contains(id))
                {
                    continue;
                }
                if (filter == null || filter.Matches(entity))
                {
                    kept.Add(id);
                }
            }
            return kept.ToArray();
        }

        private List<ObjectId> ModelSpaceIds()
        {
            var ids = new List<ObjectId>();
            Database db = Document?.Database;
            if (db != null && Database.Lookup(db.CurrentSpaceId) is BlockTableRecord space)
            {
                ids.AddRange(space);
            }
            return ids;
        }

        /// <summary>
        /// AutoCAD reports the point where the user actually picked; this stub has no pick, so it
        /// gives the middle of the entity's extents, or the origin when the extents throw.
        /// </summary>
        private static Point3d PickPoint(Entity entity)
        {
            try
            {
                Extents3d ext = entity.GeometricExtents;
                return ext.MinPoint + 0.5 * (ext.MaxPoint - ext.MinPoint);
            }
            catch (InvalidOperationException)
            {
                return Point3d.Origin;
            }
        }

        private PromptDoubleResult GetNumber(string message, KeywordCollection keywords, bool allowNone, bool useDefault, double defaultValue, Func<double, bool> valid)
        {
            while (true)
            {
                object answer = NextAnswer(message);
                if (answer is PromptStatus none && none == PromptStatus.None && useDefault)
                {
                    return new PromptDoubleResult(PromptStatus.OK, defaultValue, null);
                }
                PromptStatus status;
                string keyword;
                if (IsStatusOrKeyword(answer, keywords, allowNone, out status, out keyword))
                {
                    return new PromptDoubleResult(status, 0.0, keyword);
                }
                double value;
                if (TryNumber(answer, out value) && valid(value))
                {
                    return new PromptDoubleResult(PromptStatus.OK, value, null);
                }
                Messages.Add("Invalid value.");
            }
        }

        /// <summary>A status answers as itself (None only where allowed, else it asks again), a keyword of the prompt as Keyword.</summary>
        private static bool IsStatusOrKeyword(object answer, KeywordCollection keywords, bool allowNone, out PromptStatus status, out string keyword)
        {
            keyword = null;
            status = PromptStatus.OK;
            if (answer is PromptStatus s)
            {
                if (s == PromptStatus.None && keywords.Default != null)
                {
                    status = PromptStatus.Keyword;
                    keyword = keywords.Default;
                    return true;
                }
                status = s;
                return true;
            }
            if (answer is string text)
            {
                Keyword k = keywords.Find(text);
                if (k != null)
                {
                    status = PromptStatus.Keyword;
                    keyword = k.GlobalName;
                    return true;
                }
            }
            return false;
        }

        private static bool TryNumber(object answer, out double value)
        {
            value = 0;
            switch (answer)
            {
                case double d:
                    value = d;
                    return true;
                case int i:
                    value = i;
                    return true;
                case float f:
                    value = f;
                    return true;
                case string s:
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default:
                    return false;
            }
        }

        private static bool TryPoint(object answer, out Point3d point)
        {
            point = Point3d.Origin;
            if (answer is Point3d p)
            {
                point = p;
                return true;
            }
            if (answer is string s)
            {
                string[] parts = s.Split(',');
                var xyz = new double[3];
                if (parts.Length < 2 || parts.Length > 3)
                {
                    return false;
                }
                for (int i = 0; i < parts.Length; i++)
                {
                    if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i]))
                    {
                        return false;
                    }
                }
                point = new Point3d(xyz[0], xyz[1], xyz[2]);
                return true;
            }
            return false;
        }

        private bool TryIds(object answer, out List<ObjectId> ids)
        {
            ids = new List<ObjectId>();
            switch (answer)
            {
                case ObjectId id:
                    ids.Add(id);
                    return true;
                case SelectionSet set:
                    ids.AddRange(set.GetObjectIds());
                    return true;
                case IEnumerable<ObjectId> many:
                    ids.AddRange(many);
                    return true;
                case string text:
                    if (text.Trim().Equals("all", StringComparison.OrdinalIgnoreCase))
                    {
                        ids.AddRange(ModelSpaceIds());
                        return true;
                    }
                    foreach (string part in text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        long handle;
                        if (!long.TryParse(part, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out handle))
                        {
                            return false;
                        }
                        ObjectId found = Document?.Database?.GetObjectId(false, new Handle(handle), 0) ?? ObjectId.Null;
                        if (!found.IsNull)
                        {
                            ids.Add(found);
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }
    }
}
