// Stands in for the platform's reader of assembly definitions: maps the data of the edit object and of library records to the model and back.
using System;
using System.Collections.Generic;
using System.Linq;
using Ath_CSharp.Models.Assembly;
using Ath_CSharp.Models.Assembly.Interfaces;
using Cpl_Net;

namespace Ath_CSharp.Models.AsmDefEditor
{
    /// <summary>
    /// The data of an assembly: under the empty key the assembly's own values (TYPE "BGR", NAME, LABEL, ORDER,
    /// INSUNIT, OBJ = the library definition), under every other key one component named by the key: its
    /// object data with TYPE and its placement MTX; an occurrence has TYPE "BGR" and the definition under BGR.
    /// Older data places a part by MOV, ROT and SCAL: reading folds them into MTX.
    /// </summary>
    public partial class AsmDefReader
    {
        private static readonly HashSet<string> _SupportedTypes = new HashSet<string>
        {
            "EXTR", "BAR", "REGION", "DICHT", "KLOTZ", "HLBZ", "OUTLINE", "DIN", "DRILL", "SCORD", "SLICE", "BGR",
        };

        private readonly HashSet<AssemblyStatus> _Conversion = new HashSet<AssemblyStatus>();
        private DataItem _Data = GetDefaultData();
        private readonly HashSet<string> _IssuedNames = new HashSet<string>();

        /// <summary>Reads and writes the edit object (the source).</summary>
        public AsmDefReader(Ename source)
        {
            Source = source;
        }

        /// <summary>The edit object read and written.</summary>
        public Ename Source { get; }

        /// <summary>What the last read converted.</summary>
        public ISet<AssemblyStatus> DataConversion => _Conversion;

        /// <summary>The data of a new, empty assembly.</summary>
        public static DataItem GetDefaultData()
        {
            var data = new DataItem();
            data.set(new DataKey("", "TYPE"), "BGR");
            data.set(new DataKey("", "INSUNIT"), lUnit.kMillimeter);
            return data;
        }

        /// <summary>A copy of the data as the reader holds it.</summary>
        public DataItem GetData() => _Data.Clone();

        public AssemblyDefinition ReadFromSource()
        {
            DataItem data = ReadRecord(Source);
            _Conversion.Clear();
            AssemblyDefinition definition = Read(data, LibId(data), _Conversion, new Dictionary<Ename, AssemblyDefinition>());
            _Data = data;
            return definition;
        }

        /// <summary>Reads the definition from the data (nothing is loaded).</summary>
        public AssemblyDefinition ReadFrom(DataItem data)
        {
            DataItem copy = data?.Clone() ?? GetDefaultData();
            _Conversion.Clear();
            return Read(copy, LibId(copy), _Conversion, new Dictionary<Ename, AssemblyDefinition>());
        }

        /// <summary>Reads a library definition; as a reference, its conversions are not reported.</summary>
        public AssemblyDefinition ReadFrom(Ename id, bool asReference)
        {
            DataItem data = ReadRecord(id);
            ISet<AssemblyStatus> conversion = asReference ? new HashSet<AssemblyStatus>() : (ISet<AssemblyStatus>)_Conversion;
            conversion.Clear();
            return Read(data, id, conversion, new Dictionary<Ename, AssemblyDefinition>());
        }

        public void LoadDefaultData()
        {
            Load(GetDefaultData());
        }

        public void LoadFromData(DataItem data)
        {
            Load(data?.Clone() ?? GetDefaultData());
        }

        /// <summary>Loads the library definition into the edit object, whose name it becomes.</summary>
        public void LoadFromDefinition(Ename id)
        {
            DataItem data = ReadRecord(id);
            data.set(new DataKey("", "OBJ"), id);
            Load(data);
            Cpl_Net.Main.cfgSet(new object[] { "*HZ_BGR*", "NAME" }, data.get(new DataKey("", "NAME"))?.Value);
        }

        private void Load(DataItem data)
        {
            _Data = data;
            WriteRecord(Source, _Data);
        }

        public bool TryGetLibId(out Ename id)
        {
            SyncLibId();
            id = LibId(_Data);
            return !Ename.isNullOrEmpty(id);
        }

        /// <summary>Takes over the library definition the edit object was saved to.</summary>
        private void SyncLibId()
        {
            Ename saved = LibId(ReadRecord(Source));
            if (saved != null)
            {
                _Data.set(new DataKey("", "OBJ"), saved);
            }
        }

        public Ename GetId(IAssemblyDefinition definition)
        {
            return (definition as AssemblyDefinition)?.Id;
        }

        /// <summary>Whether the data differs from the library definition it came from (or, without one, holds components).</summary>
        public bool HasUnsavedChanges()
        {
            SyncLibId();
            Ename lib = LibId(_Data);
            if (Ename.isNullOrEmpty(lib))
            {
                return ComponentKeys(_Data).Any();
            }
            DataItem saved = ReadRecord(lib);
            saved.set(new DataKey("", "OBJ"), lib);
            return !SameData(saved, _Data);
        }

        /// <summary>Reads the edit object again into the model.</summary>
        public void UpdateFromSource(AssemblyDefinition model)
        {
            DataItem data = ReadRecord(Source);
            AssemblyDefinition read = Read(data, LibId(data), new HashSet<AssemblyStatus>(), new Dictionary<Ename, AssemblyDefinition>());
            _Data = data;
            model.CopyFrom(read);
        }

        /// <summary>Writes the model into the data and the edit object.</summary>
        public void WriteToSource(AssemblyDefinition model)
        {
            SyncLibId();
            DataItem own = _Data.get("") ?? new DataItem();
            var data = new DataItem();
            data.set("", own);
            data.set(new DataKey("", "TYPE"), "BGR");
            data.set(new DataKey("", "NAME"), model.Name);
            data.set(new DataKey("", "LABEL"), model.Label);
            data.set(new DataKey("", "ORDER"), model.ItemNumber);
            data.set(new DataKey("", "INSUNIT"), model.DefinitionUnit);
            foreach (ComponentDefinition component in model.Components)
            {
                data.set(new DataKey(component.Name), Write(component));
            }
            Load(data);
        }

        public IPartDefinition AddPart(Type type, DataItem data, IComponentDefinition copyFrom = null)
        {
            var source = copyFrom as ComponentDefinition;
            DataItem gen = data?.Clone() ?? source?.GenData.Clone() ?? new DataItem();
            var part = (ComponentDefinition)Activator.CreateInstance(type);
            string type0 = null;
            if (!gen.get("TYPE", ref type0) || string.IsNullOrEmpty(type0))
            {
                gen.set("TYPE", part.DefaultGenType);
            }
            part.GenData = gen;
            part.Name = NewName(part.GenType);
            if (source != null)
            {
                part.SetTransformation(source.Transformation);
            }
            return (IPartDefinition)part;
        }

        public object AddOccurence(Type type, Ename id, IComponentDefinition copyFrom = null)
        {
            var occurence = (AssemblyOccurence)Activator.CreateInstance(type);
            occurence.GenData.set("TYPE", "BGR");
            occurence.Name = NewName("BGR");
            occurence.Reference = id;
            occurence.AssemblyDefinition = Exists(id) ? ReadFrom(id, true) : null;
            if (copyFrom is ComponentDefinition source)
            {
                occurence.SetTransformation(source.Transformation);
            }
            return occurence;
        }

        /// <summary>A copy of the component under a new name, for the parent definition.</summary>
        public object CreateCopy(IAssemblyDefinition parent, IComponentDefinition component)
        {
            if (component is AssemblyOccurence occurence)
            {
                var copy = (AssemblyOccurence)AddOccurence(occurence.GetType(), occurence.Reference, occurence);
                copy.AssemblyDefinition = occurence.AssemblyDefinition;
                return copy;
            }
            var source = component as ComponentDefinition;
            return source == null ? null : AddPart(source.GetType(), source.GenData, source);
        }

        /// <summary>Makes the extrusion's region the contours (as a profile).</summary>
        public void SetPartRegion(ExtrusionDefinition part, Vertex2Array contours)
        {
            part.GenData.set("TYPE", "EXTR");
            part.GenData.set("REGION", new Vertex3Array(contours));
        }

        public void SetPartGenData(IPartDefinition part, DataItem data)
        {
            if (part is ComponentDefinition component && data != null)
            {
                component.GenData = data.Clone();
            }
        }

        public DataItem GetPartGenData(IPartDefinition part)
        {
            return (part as ComponentDefinition)?.GenData.Clone();
        }

        private string NewName(string prefix)
        {
            var used = new HashSet<string>(ComponentKeys(_Data));
            used.UnionWith(_IssuedNames);
            int n = 1;
            while (used.Contains(prefix + n))
            {
                n++;
            }
            string name = prefix + n;
            _IssuedNames.Add(name);
            return name;
        }

        private static IEnumerable<string> ComponentKeys(DataItem data)
        {
            object[] keys = null;
            data.getKeyList(ref keys);
            return keys.OfType<string>().Where(k => k.Length > 0);
        }

        private static Ename LibId(DataItem data)
        {
            Ename id = null;
            data.get(new DataKey("", "OBJ"), ref id);
            return Ename.isNullOrEmpty(id) ? null : id;
        }

        private static bool Exists(Ename id)
        {
            return ObjectStore.HasData(id);
        }

        private static DataItem ReadRecord(Ename id)
        {
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kRead, id))
            {
                return p.get(null);
            }
        }

        private static void WriteRecord(Ename id, DataItem data)
        {
            using (DtaFilePointer p = DtaFilePointer.open(DtaType.ObjectExpr, DtaFilePointer.kReadWrite, id))
            {
                p.set(null, data);
            }
        }

        private static bool SameData(DataItem a, DataItem b)
        {
            if (!Equals(a.Value, b.Value) && !(a.Value is Matrix3d ma && b.Value is Matrix3d mb && ma.isEqualTo(mb)))
            {
                if (!(a.Value is Array x && b.Value is Array y && x.Cast<object>().SequenceEqual(y.Cast<object>())))
                {
                    return false;
                }
            }
            if (a.Count != b.Count)
            {
                return false;
            }
            foreach (var child in a.Children)
            {
                DataItem other = b.Find(new DataKey(child.Key));
                if (other == null || !SameData(child.Value, other))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Maps the data to a definition (converting older data in place), and reads referred definitions.</summary>
        private AssemblyDefinition Read(DataItem data, Ename id, ISet<AssemblyStatus> conversion, Dictionary<Ename, AssemblyDefinition> reading)
        {
            if (data.Find(new DataKey("", "VARIANTS")) != null)
            {
                throw new AssemblyNotSupportedException(AssemblyStatus.ContainsVariants);
            }
            var definition = new AssemblyDefinition { Id = id };
            if (!Ename.isNullOrEmpty(id))
            {
                reading[id] = definition;
            }
            string text = null;
            definition.Name = data.get(new DataKey("", "NAME"), ref text) ? text : null;
            text = null;
            definition.Label = data.get(new DataKey("", "LABEL"), ref text) ? text : null;
            text = null;
            definition.ItemNumber = data.get(new DataKey("", "ORDER"), ref text) ? text : null;
            lUnit unit = lUnit.kMillimeter;
            data.get(new DataKey("", "INSUNIT"), ref unit);
            definition.DefinitionUnit = unit;
            bool projection = true;
            if (data.get(new DataKey("", "PROJ"), ref projection) && !projection)
            {
                data.set(new DataKey("", "PROJ"), true);
                conversion.Add(AssemblyStatus.ProjectionActivated);
            }
            foreach (string key in ComponentKeys(data).ToList())
            {
                DataItem part = data.get(new DataKey(key));
                string type = null;
                part.get("TYPE", ref type);
                if (type == null || !_SupportedTypes.Contains(type))
                {
                    throw new AssemblyNotSupportedException(AssemblyStatus.DeprecatedParts);
                }
                if (FoldPlacement(part))
                {
                    data.set(new DataKey(key), part);
                    conversion.Add(AssemblyStatus.TransformationChanged);
                }
                definition.Add(ReadComponent(key, type, part, reading));
            }
            return definition;
        }

        private ComponentDefinition ReadComponent(string name, string type, DataItem part, Dictionary<Ename, AssemblyDefinition> reading)
        {
            Matrix3d mtx = null;
            part.get("MTX", ref mtx);
            part.remove("MTX");
            ComponentDefinition component;
            if (type == "BGR")
            {
                Ename reference = null;
                part.get("BGR", ref reference);
                AssemblyDefinition referred = null;
                if (!Ename.isNullOrEmpty(reference) && !reading.TryGetValue(reference, out referred) && Exists(reference))
                {
                    referred = Read(ReadRecord(reference), reference, new HashSet<AssemblyStatus>(), reading);
                }
                component = new CompoundOccurence { Reference = reference, AssemblyDefinition = referred };
            }
            else
            {
                component = (ComponentDefinition)Activator.CreateInstance(PartType(type, part));
            }
            component.Name = name;
            component.GenData = part;
            component.SetTransformation(mtx ?? new Matrix3d());
            return component;
        }

        private static Type PartType(string type, DataItem part)
        {
            switch (type)
            {
                case "DIN":
                    string[] stack = null;
                    return part.get("STACK", ref stack) && stack != null && stack.Length > 0 && stack[0] == "PIECE" ? typeof(StandardPartDefinition) : typeof(ExtrusionDefinition);
                case "DRILL":
                    return typeof(DrillDefinition);
                case "SCORD":
                    return typeof(ScrewedJointDefinition);
                case "SLICE":
                    return typeof(SlicePlaneDefinition);
                default:
                    return typeof(ExtrusionDefinition);
            }
        }

        /// <summary>Folds an older placement (MOV, ROT about Z, SCAL) into MTX; false when there is none.</summary>
        private static bool FoldPlacement(DataItem part)
        {
            Vector3d move = null;
            double rotation = 0, scale = 1;
            bool hasMove = part.get("MOV", ref move);
            bool hasRotation = part.get("ROT", ref rotation);
            bool hasScale = part.get("SCAL", ref scale);
            if (!hasMove && !hasRotation && !hasScale)
            {
                return false;
            }
            Matrix3d mtx = null;
            part.get("MTX", ref mtx);
            Matrix3d local = new Matrix3d().setToSRM(scale, rotation, move ?? new Vector3d());
            part.set("MTX", local.multiply(mtx ?? new Matrix3d()));
            part.remove("MOV");
            part.remove("ROT");
            part.remove("SCAL");
            return true;
        }

        private static DataItem Write(ComponentDefinition component)
        {
            DataItem data = component.GenData.Clone();
            data.set("TYPE", component.GenType);
            data.set("MTX", component.Transformation);
            if (component is AssemblyOccurence occurence)
            {
                data.set("BGR", occurence.Reference);
            }
            return data;
        }
    }
}
