// Stands in for the platform's reader and writer of bar definitions: the BAR edit object's data tree and the stored definitions.
using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Bar;
using Ath_CSharp.Models.Bar.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.BarDefEditor
{
    /// <summary>A definition this editor cannot handle (a newer format).</summary>
    public partial class BarDefinitionNotSupportedException : Exception
    {
        public BarDefinitionNotSupportedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Reads and writes a bar definition in a data tree: BT/key the parts, GLAZING/STD and GLAZING/GD/gd/key the glazings,
    /// VAR the variants, PLANANG the planar angle, ""/OBJ the stored definition the edit object came from.
    /// </summary>
    public partial class BarDefReader
    {
        /// <summary>The newest data format this reader handles.</summary>
        public const int SupportedVersion = 1;

        private static readonly Dictionary<long, BarDef> _Cache = new Dictionary<long, BarDef>();

        public BarDefReader(Ename source)
        {
            Source = source;
        }

        /// <summary>The edit object read and written.</summary>
        public Ename Source { get; }

        private DataItem Data => ObjectStore.Data(Source);

        /// <summary>Whether the edit object was changed since it was loaded or saved.</summary>
        public bool SourceEdited
        {
            get
            {
                bool edited = false;
                Data.get(new object[] { "", "EDITED" }, ref edited);
                return edited;
            }
        }

        /// <summary>The highest numeric part key in the edit object.</summary>
        public int CurrentIndex => PartKeys(Data).Select(k => int.TryParse(k, out int i) ? i : 0).DefaultIfEmpty(0).Max();

        public BarDef ReadFromSource() => Read(Data);

        /// <summary>Empties the edit object (a new definition).</summary>
        public void Reset()
        {
            ObjectStore.Replace(Source, new DataItem());
        }

        public bool TryGetLibId(out Ename libId)
        {
            libId = null;
            return Data.get(new object[] { "", "OBJ" }, ref libId) && !Ename.isNullOrEmpty(libId);
        }

        /// <summary>Reads a stored definition (and remembers its id).</summary>
        public BarDef ReadFromXR(Ename definitionId)
        {
            if (Ename.isNullOrEmpty(definitionId) || !ObjectStore.HasData(definitionId))
            {
                throw new ArgumentException("no bar definition " + definitionId);
            }
            BarDef def = Read(ObjectStore.Data(definitionId));
            lock (_Cache)
            {
                _Cache[definitionId.e0] = def;
            }
            return def;
        }

        /// <summary>The id of a definition read before, or null.</summary>
        public Ename GetIdFromCache(BarDef definition)
        {
            lock (_Cache)
            {
                foreach (var pair in _Cache)
                {
                    if (ReferenceEquals(pair.Value, definition))
                    {
                        return new Ename(pair.Key);
                    }
                }
            }
            return null;
        }

        /// <summary>Loads a definition read before into the edit object; false when its id is unknown.</summary>
        public bool LoadBarDefinition(BarDef definition)
        {
            Ename id = GetIdFromCache(definition);
            if (Ename.isNullOrEmpty(id))
            {
                return false;
            }
            DataItem data = ObjectStore.Data(id).Clone();
            data.set(new object[] { "", "OBJ" }, id);
            data.set(new object[] { "", "EDITED" }, false);
            ObjectStore.Replace(Source, data);
            return true;
        }

        public DataItem CopyData() => Data.Clone();

        public void Restore(DataItem data)
        {
            ObjectStore.Replace(Source, data);
        }

        /// <summary>Reads the part's data again into the part.</summary>
        public void UpdateFromSource(IBarPartDef part, string key)
        {
            DataItem node = Data.Find(new object[] { "BT", key });
            if (node != null && part is BarPartDef p)
            {
                ReadPart(node, p);
            }
        }

        /// <summary>Reads the whole edit object again into the definition.</summary>
        public void UpdateFromSource(BarDef definition)
        {
            BarDef read = Read(Data);
            definition.Parts.Clear();
            foreach (var pair in read.Parts)
            {
                definition.Parts.Add(pair);
            }
            definition.Glazings.Clear();
            foreach (var pair in read.Glazings)
            {
                definition.Glazings.Add(pair);
            }
            definition.DefaultGlazingKey = read.DefaultGlazingKey;
            definition.Variants.Clear();
            definition.Variants.AddRange(read.Variants);
            definition.PlanarAngle = read.PlanarAngle;
            definition.ItemNumber = read.ItemNumber;
            definition.Label = read.Label;
            definition.DefinitionUnit = read.DefinitionUnit;
        }

        /// <summary>Writes the definition's values and parts; parts no longer in it are removed, with their glazing entries.</summary>
        public void WriteToSource(BarDef definition)
        {
            DataItem data = Data;
            data.set("ORDER", definition.ItemNumber);
            data.set("LABEL", definition.Label);
            data.set("UNIT", (int)definition.DefinitionUnit);
            foreach (string key in PartKeys(data).ToList())
            {
                if (!definition.Parts.ContainsKey(key))
                {
                    data.remove(new object[] { "BT", key });
                }
            }
            DataItem glazings = data.Find(new object[] { "GLAZING", "GD" });
            if (glazings != null)
            {
                foreach (var g in glazings.Children)
                {
                    foreach (string key in g.Value.Children.Select(c => Convert.ToString(c.Key)).Where(k => !definition.Parts.ContainsKey(k)).ToList())
                    {
                        g.Value.remove(key);
                    }
                }
            }
            foreach (var pair in definition.Parts)
            {
                WritePart(data, pair.Value, pair.Key);
            }
            foreach (BarGlazing glazing in definition.Glazings.Values)
            {
                foreach (BarGlazingPart part in glazing.Parts.Values)
                {
                    WriteGlazingPart(data, part, glazing);
                }
            }
            WriteVariants(data, definition.Variants);
            WritePlanarAngle(data, definition.PlanarAngle);
            SetEdited(data);
        }

        public void WriteToSource(IBarPartDef part, string key)
        {
            WritePart(Data, part, key);
            SetEdited(Data);
        }

        public void WriteToSource(BarDef definition, List<BarDefVariant> variants)
        {
            WriteVariants(Data, variants);
            SetEdited(Data);
        }

        public void WriteToSource(BarGlazingPart part, BarGlazing glazing)
        {
            WriteGlazingPart(Data, part, glazing);
            SetEdited(Data);
        }

        /// <summary>The part's engine data (its object data, or its type, number and label).</summary>
        public DataItem GetPartGenData(string key)
        {
            DataItem node = Data.Find(new object[] { "BT", key });
            if (node == null)
            {
                return null;
            }
            DataItem gen = node.get("GEN");
            if (gen == null)
            {
                gen = new DataItem();
                string type = null;
                node.get("TYPE", ref type);
                gen.set("TYPE", type);
            }
            string order = null, label = null;
            if (node.get("ORDER", ref order))
            {
                gen.set("ORDER", order);
            }
            if (node.get("LABEL", ref label))
            {
                gen.set("LABEL", label);
            }
            return gen;
        }

        /// <summary>Stores the part's engine data; its number and label follow it.</summary>
        public void SetPartGenData(IBarPartDef part, DataItem genData)
        {
            DataItem node = Data.Find(new object[] { "BT", part.Key });
            if (node == null)
            {
                return;
            }
            node.set("GEN", genData);
            string order = null, label = null;
            if (genData.get("ORDER", ref order))
            {
                node.set("ORDER", order);
                part.ItemNumber = order;
            }
            if (genData.get("LABEL", ref label))
            {
                node.set("LABEL", label);
                part.ParseFormattedLabel(label);
            }
            SetEdited(Data);
        }

        /// <summary>The bending data of a sheet part, or null.</summary>
        public DataItem GetSheetBended(string key) => Data.get(new object[] { "BT", key, "BENDED" });

        /// <summary>Adds a part made from a drawing object, placed relative to the base point.</summary>
        public void AddPart(Point3d basePoint, string type, Ename entity, bool inverted)
        {
            string key = (CurrentIndex + 1).ToString();
            var node = new DataItem();
            node.set("TYPE", type);
            node.set("ENT", entity);
            node.set("INV", inverted);
            node.set("GEN", ObjectStore.Entity(entity).Clone());
            Matrix3d placement = Cpl_Net.Main.gEMtx(entity);
            Vector3d move = ToDefinitionUnit(placement.translation().asPoint().subtract(basePoint));
            SetPlacement(node, move, Cpl_Net.Main.angle(Point3d.kOrigin, placement.axis(0).asPoint()));
            Data.set(new object[] { "BT", key }, node);
            SetEdited(Data);
        }

        /// <summary>Adds a contour part: the regions relative to the reference point (the base point when none), placed there.</summary>
        public void AddContour(Vertex3Array regions, Point3d basePoint, Point3d refPoint)
        {
            Point3d origin = refPoint ?? basePoint;
            var contour = new Vertex3Array(regions).move(Point3d.kOrigin.subtract(origin));
            double f = 1.0;
            Cpl_Net.Main.acad_unit_cv(ref f, Cpl_Net.Main.acad_insunit(), UnitOf(Data));
            contour.transformBy(new Matrix3d().setToScaling(f));
            string key = (CurrentIndex + 1).ToString();
            var node = new DataItem();
            node.set("TYPE", BarPartDef.TypeContour);
            node.set("CONTOUR", contour);
            SetPlacement(node, ToDefinitionUnit(origin.subtract(basePoint)), 0.0);
            Data.set(new object[] { "BT", key }, node);
            SetEdited(Data);
        }

        /// <summary>Adds a part referencing the definition, placed like the given part; gives its key.</summary>
        public string AddReferencePart(BarDef definition, IBarPartDef placedLike)
        {
            string key = (CurrentIndex + 1).ToString();
            var node = new DataItem();
            node.set("TYPE", BarPartDef.TypeReference);
            node.set("REF", GetIdFromCache(definition));
            if (placedLike != null)
            {
                SetPlacement(node, placedLike.Translation, placedLike.Rotation.Value);
            }
            else
            {
                SetPlacement(node, new Vector3d(), 0.0);
            }
            Data.set(new object[] { "BT", key }, node);
            SetEdited(Data);
            return key;
        }

        /// <summary>Puts a definition of the one part (from the data) into the BAR edit object; false when the part is missing.</summary>
        public static bool CopyToEditObj(DataItem original, IBarPartDef part)
        {
            DataItem node = original?.get(new object[] { "BT", part.Key });
            if (node == null)
            {
                return false;
            }
            Ename bar = new Ename();
            if (!Cpl_Net.Main.editObj(ref bar, "BAR"))
            {
                Cpl_Net.Main.editObj(ref bar, "BAR", true);
            }
            var data = new DataItem();
            data.set("UNIT", UnitOf(original));
            data.set("LABEL", part.ToFormattedLabel());
            data.set("ORDER", part.ItemNumber);
            SetPlacement(node, new Vector3d(), 0.0);
            data.set(new object[] { "BT", "1" }, node);
            ObjectStore.Replace(bar, data);
            return true;
        }

        private Vector3d ToDefinitionUnit(Vector3d drawingVector)
        {
            double f = 1.0;
            Cpl_Net.Main.acad_unit_cv(ref f, Cpl_Net.Main.acad_insunit(), UnitOf(Data));
            return new Vector3d(drawingVector).scale(f);
        }

        private static lUnit UnitOf(DataItem data)
        {
            int unit = (int)lUnit.kMillimeter;
            data.get("UNIT", ref unit);
            return (lUnit)unit;
        }

        private static void SetEdited(DataItem data)
        {
            data.set(new object[] { "", "EDITED" }, true);
        }

        private static IEnumerable<string> PartKeys(DataItem data)
        {
            DataItem parts = data.Find("BT");
            return parts == null ? Enumerable.Empty<string>() : parts.Children.Select(c => Convert.ToString(c.Key));
        }

        private static void SetPlacement(DataItem node, Vector3d move, double rotation)
        {
            Point3d scale = new Point3d(1, 1, 1);
            node.get("SCAL", ref scale);
            node.set("MOV", new Vector3d(move));
            node.set("ROT", rotation);
            node.set("SCAL", new Point3d(scale));
            node.set("MTX", new Matrix3d().setToSRM(scale, rotation, move));
        }

        private static void ReadPlacement(DataItem node, out Vector3d move, out Radians rotation, out Point3d scale)
        {
            Vector3d m = new Vector3d();
            double rot = 0.0;
            Point3d s = new Point3d(1, 1, 1);
            node.get("MOV", ref m);
            node.get("ROT", ref rot);
            node.get("SCAL", ref s);
            move = new Vector3d(m);
            rotation = new Radians(rot);
            scale = new Point3d(s);
        }

        /// <summary>Reads a definition from a data tree.</summary>
        private BarDef Read(DataItem data)
        {
            int version = SupportedVersion;
            data.get("VERSION", ref version);
            if (version > SupportedVersion)
            {
                throw new BarDefinitionNotSupportedException("bar definition format " + version);
            }
            var def = new BarDef { DefinitionUnit = UnitOf(data) };
            string order = null, label = null;
            data.get("ORDER", ref order);
            data.get("LABEL", ref label);
            def.ItemNumber = order;
            def.Label = label;
            DataItem parts = data.Find("BT");
            if (parts != null)
            {
                foreach (var child in parts.Children)
                {
                    string key = Convert.ToString(child.Key);
                    string type = BarPartDef.TypeContour;
                    child.Value.get("TYPE", ref type);
                    BarPartDef part;
                    if (type == BarPartDef.TypeReference)
                    {
                        Ename refId = null;
                        child.Value.get("REF", ref refId);
                        BarDef referenced = Ename.isNullOrEmpty(refId) || !ObjectStore.HasData(refId) ? new BarDef() : ReadFromXR(refId);
                        part = new BarReferencePartDef(key, referenced, def.DefinitionUnit);
                    }
                    else
                    {
                        part = new BarPartDef(key, type);
                    }
                    ReadPart(child.Value, part);
                    def.Parts[key] = part;
                }
            }
            double std = 0.0;
            if (data.get(new object[] { "GLAZING", "STD" }, ref std))
            {
                def.DefaultGlazingKey = Cpl_Net.Main.strGdKey(std);
            }
            DataItem glazings = data.Find(new object[] { "GLAZING", "GD" });
            if (glazings != null)
            {
                foreach (var g in glazings.Children)
                {
                    string gd = Convert.ToString(g.Key);
                    double clamping = double.Parse(gd, System.Globalization.CultureInfo.InvariantCulture);
                    var glazing = new BarGlazing(gd, clamping, def.DefinitionUnit);
                    foreach (var p in g.Value.Children)
                    {
                        var gp = new BarGlazingPart(Convert.ToString(p.Key));
                        ReadPlacement(p.Value, out Vector3d move, out Radians rot, out Point3d scale);
                        gp.Translation = move;
                        gp.Rotation = rot;
                        gp.Scale = scale;
                        int attach = 0;
                        p.Value.get("ATTACH", ref attach);
                        gp.Attach = (AttachmentState)attach;
                        glazing.Parts[gp.Key] = gp;
                    }
                    def.Glazings[gd] = glazing;
                }
            }
            if (def.DefaultGlazingKey != null && !def.Glazings.ContainsKey(def.DefaultGlazingKey))
            {
                def.Glazings[def.DefaultGlazingKey] = new BarGlazing(def.DefaultGlazingKey, std, def.DefinitionUnit);
            }
            DataItem variants = data.Find("VAR");
            if (variants != null)
            {
                foreach (var v in variants.Children)
                {
                    Ename orig = null, repl = null;
                    v.Value.get("ORIG", ref orig);
                    v.Value.get("REPL", ref repl);
                    var variant = new BarDefVariant(ReadFromXR(orig), Ename.isNullOrEmpty(repl) ? null : ReadFromXR(repl));
                    ReadPlacement(v.Value, out Vector3d move, out Radians rot, out Point3d scale);
                    variant.Translation = move;
                    variant.Rotation = rot;
                    variant.Scale = scale;
                    def.Variants.Add(variant);
                }
            }
            DataItem planar = data.Find("PLANANG");
            if (planar != null)
            {
                var pa = new PlanarAngleDef();
                double angle = pa.AngleDefinition.Value;
                int mode = 0;
                planar.get("ANG", ref angle);
                planar.get("MODE", ref mode);
                pa.AngleDefinition = new Radians(angle);
                pa.Mode = (PlanarAngleSide)mode;
                DataItem pparts = planar.Find("PARTS");
                if (pparts != null)
                {
                    foreach (var p in pparts.Children)
                    {
                        var pp = new PlanarAnglePartDef(Convert.ToString(p.Key));
                        int dir = 0;
                        Point3d rp = new Point3d();
                        Vector3d rpo = new Vector3d();
                        p.Value.get("DIR", ref dir);
                        p.Value.get("RP", ref rp);
                        p.Value.get("RPO", ref rpo);
                        pp.Direction = (RotationDirection)dir;
                        pp.RotationPoint = new Point3d(rp);
                        pp.ReferencePointOffset = new Vector3d(rpo);
                        pa.Parts[pp.Key] = pp;
                    }
                }
                def.PlanarAngle = pa;
            }
            return def;
        }

        private static void ReadPart(DataItem node, BarPartDef part)
        {
            ReadPlacement(node, out Vector3d move, out Radians rot, out Point3d scale);
            part.Translation = move;
            part.Rotation = rot;
            part.Scale = scale;
            string s = null;
            bool b = false;
            int i = 0;
            part.ItemNumber = node.get("ORDER", ref s) ? s : null;
            s = null;
            part.Label = node.get("LABEL", ref s) ? s : null;
            part.LabelSource = node.get("LSRC", ref i) ? (LabelSource)i : LabelSource.Part;
            s = string.Empty;
            node.get("MAT", ref s);
            part.Material = s;
            s = string.Empty;
            node.get("SURF", ref s);
            part.Surface = s;
            part.Cut = node.get("CUTFLAG", ref b) && b;
            b = true;
            node.get("DISP", ref b);
            part.DisplayInCrossSection = b;
            b = true;
            node.get("EVAL", ref b);
            part.EvaluateInList = b;
            s = null;
            part.ExtendedPartId = node.get("EXT", ref s) ? s : null;
            s = null;
            part.Machining = node.get("LAV", ref s) ? s : null;
            i = (int)ContourType.Contour;
            node.get("CUTTYPE", ref i);
            part.CutContourType = (ContourType)i;
            Vertex3Array contour = null;
            node.get("CONTOUR", ref contour);
            part.Contour = contour == null ? null : new Vertex3Array(contour);
            Vertex2Array cut = null;
            node.get("CUT", ref cut);
            part.CutContour = cut == null ? null : new Vertex2Array(cut);
            Vertex3Array simple = null;
            node.get("SIMPLE", ref simple);
            part.SimplifiedContour = simple == null ? null : new Vertex3Array(simple);
        }

        private static void WritePart(DataItem data, IBarPartDef part, string key)
        {
            DataItem node = data.Find(new object[] { "BT", key });
            if (node == null)
            {
                data.set(new object[] { "BT", key }, new DataItem());
                node = data.Find(new object[] { "BT", key });
            }
            node.set("TYPE", part.GenType);
            node.set("SCAL", new Point3d(part.Scale));
            SetPlacement(node, part.Translation, part.Rotation.Value);
            node.set("ORDER", part.ItemNumber);
            node.set("LABEL", part.ToFormattedLabel());
            node.set("LSRC", (int)part.LabelSource);
            node.set("MAT", part.Material);
            node.set("SURF", part.Surface);
            node.set("CUTFLAG", part.Cut);
            node.set("DISP", part.DisplayInCrossSection);
            node.set("EVAL", part.EvaluateInList);
            node.set("EXT", part.IsExtension ? part.ExtendedPartId : null);
            node.set("CUT", part.CutContour == null ? null : new Vertex2Array(part.CutContour));
            node.set("SIMPLE", part.SimplifiedContour == null ? null : new Vertex3Array(part.SimplifiedContour));
            if (part.Contour != null)
            {
                node.set("CONTOUR", new Vertex3Array(part.Contour));
            }
            if (part is BarPartDef p)
            {
                node.set("LAV", p.Machining);
                node.set("CUTTYPE", (int)p.CutContourType);
            }
        }

        private static void WriteGlazingPart(DataItem data, BarGlazingPart part, BarGlazing glazing)
        {
            var path = new object[] { "GLAZING", "GD", glazing.Key, part.Key };
            DataItem node = data.get(path) ?? new DataItem();
            node.set("SCAL", new Point3d(part.Scale));
            SetPlacement(node, part.Translation, part.Rotation.Value);
            node.set("ATTACH", (int)part.Attach);
            data.set(path, node);
        }

        private static void WritePlanarAngle(DataItem data, PlanarAngleDef planarAngle)
        {
            if (planarAngle == null)
            {
                data.set("PLANANG", null);
                return;
            }
            var node = new DataItem();
            node.set("ANG", planarAngle.AngleDefinition.Value);
            node.set("MODE", (int)planarAngle.Mode);
            foreach (PlanarAnglePartDef part in planarAngle.Parts.Values)
            {
                node.set(new object[] { "PARTS", part.Key, "DIR" }, (int)part.Direction);
                node.set(new object[] { "PARTS", part.Key, "RP" }, new Point3d(part.RotationPoint));
                node.set(new object[] { "PARTS", part.Key, "RPO" }, new Vector3d(part.ReferencePointOffset));
            }
            data.set("PLANANG", node);
        }

        private void WriteVariants(DataItem data, List<BarDefVariant> variants)
        {
            var node = new DataItem();
            for (int i = 0; i < variants.Count; i++)
            {
                BarDefVariant v = variants[i];
                var vn = new DataItem();
                vn.set("ORIG", GetIdFromCache(v.Original));
                vn.set("REPL", v.Replacement == null ? null : GetIdFromCache(v.Replacement));
                vn.set("SCAL", new Point3d(v.Scale));
                SetPlacement(vn, v.Translation, v.Rotation.Value);
                node.set((i + 1).ToString(), vn);
            }
            data.set("VAR", node.isEmpty() ? null : node);
        }
    }
}
