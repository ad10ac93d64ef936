// Stands in for the platform's raster definition of a bar: an assembly placed along the bar by a matrix.
using Cpl_Net;

namespace Ath_CSharp.Models.BarBgr
{
    /// <summary>The assembly definition a raster places.</summary>
    public partial class AssemblyDefinition
    {
        public AssemblyDefinition(Ename id)
        {
            AssemblyDefinitionId = id;
        }

        public Ename AssemblyDefinitionId { get; }

        /// <summary>The definition's name, or empty without one.</summary>
        public string Label
        {
            get
            {
                string name = string.Empty;
                if (!Ename.isNullOrEmpty(AssemblyDefinitionId))
                {
                    ObjectStore.Data(AssemblyDefinitionId).get(new object[] { "", "NAME" }, ref name);
                }
                return name;
            }
        }
    }

    public partial class RasterDefinition
    {
        private Matrix3d _Transformation = new Matrix3d();

        public RasterDefinition(PositioningType allocation)
        {
            Allocation = allocation;
        }

        public PositioningType Allocation { get; }
        public AssemblyDefinition AssemblyDefinition { get; set; } = new AssemblyDefinition(null);
        public lUnit DefinitionUnit { get; set; } = lUnit.kMillimeter;

        /// <summary>The placement of the assembly on the bar (a copy).</summary>
        public Matrix3d GetTransformation() => new Matrix3d(_Transformation);

        public void SetTransformation(Matrix3d transformation)
        {
            _Transformation = new Matrix3d(transformation);
        }

        /// <summary>Reads a raster definition from its data (ALLOC, ASM, UNIT, MTX).</summary>
        public static RasterDefinition Read(object attributes)
        {
            var data = attributes as DataItem ?? new DataItem();
            int allocation = 0, unit = (int)lUnit.kMillimeter;
            Ename asm = null;
            Matrix3d mtx = null;
            data.get("ALLOC", ref allocation);
            data.get("ASM", ref asm);
            data.get("UNIT", ref unit);
            data.get("MTX", ref mtx);
            var definition = new RasterDefinition((PositioningType)allocation)
            {
                AssemblyDefinition = new AssemblyDefinition(asm),
                DefinitionUnit = (lUnit)unit,
            };
            if (mtx != null)
            {
                definition.SetTransformation(mtx);
            }
            return definition;
        }

        /// <summary>Writes the raster definition under the key.</summary>
        public static void WriteTo(DtaFilePointer pointer, DataKey key, RasterDefinition definition)
        {
            var data = new DataItem();
            data.set("ALLOC", (int)definition.Allocation);
            data.set("ASM", definition.AssemblyDefinition.AssemblyDefinitionId);
            data.set("UNIT", (int)definition.DefinitionUnit);
            data.set("MTX", definition.GetTransformation());
            pointer.set(key, data);
        }
    }
}
