/*
 * Builds preview blocks for an assembly or a bar, and lets the user pick an assembly definition
 * from the library. It writes the edited raster definitions back into a bar's data. It also
 * converts assembly transformations between the definition's frame and units and the drawing's
 * edit coordinates. The assembly definition used throughout is read through the selected raster
 * from the base view model. GetAssemblyTransformation and ApplyAssemblyTransformation undo each
 * other's unit and frame changes, so a transform read out, edited and written back keeps its units
 * and frame.
 */
using Ath_CSharp.Models.BarBgr;
using Ath_CSharp.Models.Libs;
using Ath_CSharp.Views.Interfaces;
using Ath_Net;
using Cpl_Net;
using Ath_CSharp.VMs.BarBgr;
using RalvoNor.Helpers;
using NetBase.Controls;
using NetBase.Helpers;
using NetBase.Model.General;
using NetBase.VMs;
using NetBase.Wpf;
using System.Collections.Generic;

namespace RalvoNor.VMs
{
    internal class BarBgrACADVM : BarBgrVM
    {
        #region Initialisation
        public BarBgrACADVM(List<RasterDefinition> rasterDefinitions, BarSelection selectedBar, ILibLoadCmd libLoadCmd)
            : base(rasterDefinitions, selectedBar)
        {
            LibLoadCmd = libLoadCmd;
        }

        private ILibLoadCmd LibLoadCmd { get; }
        #endregion


        #region private Properties
        /// <summary>
        /// Fixed edit frames, both at the origin. The raster frame has axes (0,0,-1), (-1,0,0) and
        /// (0,1,0). The node frame has axes (1,0,0), (0,0,-1) and (0,1,0).
        /// </summary>
        static private readonly Matrix3d _RasterCoordinateSystem = Matrix3d.CreateCoordinateSystem(Point3d.kOrigin, new Vector3d(0, 0, -1), new Vector3d(-1, 0, 0), new Vector3d(0, 1, 0));
        static private readonly Matrix3d _NodeCoordinateSystem = Matrix3d.CreateCoordinateSystem(Point3d.kOrigin, new Vector3d(1, 0, 0), new Vector3d(0, 0, -1), new Vector3d(0, 1, 0));

        /// <summary>
        /// Null when no raster is selected.
        /// </summary>
        private Ename AssemblyDefinition => SelectedRasterVM?.Model.AssemblyDefinition.AssemblyDefinitionId;
        #endregion


        #region Block Creation
        /// <summary>
        /// Returns null if the assembly definition has no insertion unit. Otherwise the block built
        /// from the definition is scaled from that unit to the drawing's unit.
        /// </summary>
        internal string CreateAsmBlock()
        {
            using (var dtaPointer = DtaFilePointer.open(DtaType.OBJNUM, DtaFilePointer.kRead, this.AssemblyDefinition)) {
                DataItem asmDefinitionData = dtaPointer.get();
                lUnit resultingAssemblyUnit;
                if (!asmDefinitionData.TryGetValue(DataKey.concat(DataKeys.Empty, DataKeys.Insunit), out resultingAssemblyUnit)) {
                    return null;
                }

                var newBlkName = AsmDefEditorACADVM.CreateBlock(asmDefinitionData, resultingAssemblyUnit);
                return BlockHelper.CreateScaledBlock(newBlkName, resultingAssemblyUnit, Main.acadUnitGet());
            }
        }

        /// <summary>
        /// Normal bars draw their general data into a new unnamed block with the identity
        /// transform. Other bars build the block from bar data. That data comes from the bar's own
        /// Xr entry when it has no definition, and from the whole definition record otherwise.
        /// Missing data or an empty block name returns null.
        /// </summary>
        internal string CreateBarBlock()
        {
            string newBlkName;

            if (this.SelectedBar.IsNormBar) {
                (var blockId, var blkName) = BlockHelper.CreateUnnamedBlock();

                Main.obj_make(this.SelectedBar.GenData, Matrix3d.kIdentity, blockId);

                newBlkName = blkName;
            }
            else {
                DataItem barData;
                if (this.SelectedBar.BarDefinitionId == null) {
                    using (var dtaPointer = DtaFilePointer.open(DtaType.OBJNUM, DtaFilePointer.kRead, this.SelectedBar.BarId)) {
                        barData = dtaPointer.get(DataKeys.Xr);
                    }
                }
                else {

                    using (var dtaPointer = DtaFilePointer.open(DtaType.OBJNUM, DtaFilePointer.kRead, this.SelectedBar.BarDefinitionId)) {
                        barData = dtaPointer.get();
                    }
                }
                if (barData == null) {
                    return null;
                }

                var generalData = this.SelectedBar.GenData;
                generalData.set("IS_VLC", true);
                generalData.set("NO_AXIS", false);

                newBlkName = Main.barCsBlk0(barData, generalData);
            }

            if (string.IsNullOrEmpty(newBlkName)) {
                return null;
            }

            // For Edges rasters the block is scaled by -1, 1, -1, which negates its X and Z axes.
            if (this.SelectedRasterVM.Model.Allocation == PositioningType.Edges) {
                return BlockHelper.CreateScaledBlock(newBlkName, -1, 1, -1);
            }
            else {
                return newBlkName;
            }
        }
        #endregion

        #region Load Definitions
        protected override void LoadBgrDefinition()
        {
            if (this.SelectedRasterVM == null) {
                return;
            }
            // A null or empty id means no choice was made, so the raster, preview and label stay
            // as they are.
            Ename assemblyDefinitionId = LibLoadCmd.SelectDefinition(LibraryType.ASSEMBLY, LibraryObjectType.RASTER, null);
            if (!Ename.isNullOrEmpty(assemblyDefinitionId)) {
                this.SelectedRasterVM.SetAssembly(assemblyDefinitionId);
                this.SelectedRasterVM.UpdateRasterBarPreview();
                this.NotifyPropertyChanged(nameof(CurrentAssemblyLabel));
            }
        }

        /// <summary>
        /// Does nothing without an assembly definition. Otherwise it finishes the action with the
        /// given code and marks the selected raster as changed.
        /// </summary>
        protected override void GetTransformation(ReturnCode code)
        {
            if (Ename.isNullOrEmpty(this.AssemblyDefinition)) {
                return;
            }

            this.CompleteAction(code);

            this.SelectedRasterVM?.SetChangedFlag(true);
        }
        #endregion

        #region Apply Data
        /// <summary>
        /// Normal bars get the same definitions written to every related entity, and each entity is
        /// updated after writing. Other bars have their solid rebuilt by BgrSolidBar before the
        /// update.
        /// </summary>
        protected override void ApplyDefinitions()
        {
            ApplyDefinitionsTo(this.SelectedBar.BarId, this.DefinitionList);

            if (this.SelectedBar.IsNormBar) { 
                Main.objUpd(this.SelectedBar.BarId);

                foreach (var id in this.SelectedBar.RelatedEntities) {
                    ApplyDefinitionsTo(id, this.DefinitionList);
                    Main.objUpd(id);
                }
            }
            else {
                Ath.BgrSolidBar(this.SelectedBar.BarId);
                Main.objUpd(this.SelectedBar.BarId);
            }
        }


        private static void ApplyDefinitionsTo(Ename barId, ICollection<BarRasterEditVM> definitions)
        {

            // Clearing all three keys first makes the bar hold only the current list. Without it,
            // entries from an earlier save would remain.
            using (var dtaFilePointer = DtaFilePointer.open(DtaType.OBJNUM, DtaFilePointer.kReadWrite, barId)) {
                dtaFilePointer.Remove(new DataKey("BGRS"));
                dtaFilePointer.Remove(new DataKey("BGRE"));
                dtaFilePointer.Remove(new DataKey("RASTER"));

                // Numbers only the 3D rasters. For [Start, Line_3D, Edges, Surface_3D] the keys
                // are BGRS, RASTER *1, BGRE and RASTER *2. Start and Edges always write under
                // their single fixed key. Allocation values not listed here are not written.
                int rasterCount = 0;
                foreach (var definition in definitions) {
                    switch (definition.Model.Allocation) {
                        case PositioningType.Start: {
                                var partitialKey = new DataKey("BGRS", "*BGRS*");
                                RasterDefinition.WriteTo(dtaFilePointer, partitialKey, definition.Model);
                            }
                            break;
                        case PositioningType.Edges: {
                                var partitialKey = new DataKey("BGRE", "*BGRE*");
                                RasterDefinition.WriteTo(dtaFilePointer, partitialKey, definition.Model);
                            }
                            break;
                        case PositioningType.Line_3D:
                        case PositioningType.Surface_3D:
                        case PositioningType.Volume_1Edge:
                        case PositioningType.Volume_2Edges: {
                                ++rasterCount;
                                var partitialKey = new DataKey("RASTER", string.Format("*{0}", rasterCount));
                                RasterDefinition.WriteTo(dtaFilePointer, partitialKey, definition.Model);

                                // Line_3D rasters also store the bar's geometry NODES beside their
                                // definition.
                                if (definition.Model.Allocation == PositioningType.Line_3D) {
                                    using (var geometryReader = DtaFilePointer.open(DtaType.GEOMETRY, DtaFilePointer.kRead, barId)) {
                                        Ename[] nodes = null;
                                        geometryReader.get("NODES", ref nodes);
                                        dtaFilePointer.set(DataKey.concat(partitialKey, "NODES"), nodes);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #region Transformation
        /// <summary>
        /// Chooses the node frame for Line_3D and the raster frame for every other allocation.
        /// </summary>
        private static Matrix3d GetCoordianteSystem(BarRasterEditVM rasterVM)
        {
            if (rasterVM.Model.Allocation != PositioningType.Line_3D) {
                return _RasterCoordinateSystem;
            }
            else {
                return _NodeCoordinateSystem;
            }
        }

        /// <summary>
        /// Converts the translation of the model's transform from the definition unit to the
        /// drawing unit, then premultiplies the transform by the edit frame.
        /// </summary>
        internal Matrix3d GetAssemblyTransformation()
        {
            Matrix3d transform = this.SelectedRasterVM.Model.GetTransformation();

            ScaleTranslation(transform, this.SelectedRasterVM.Model.DefinitionUnit, Main.acadUnitGet());

            return GetCoordianteSystem(this.SelectedRasterVM).multiply(transform);
        }

        /// <summary>
        /// Reverses GetAssemblyTransformation. It converts the translation back to the definition
        /// unit, removes the edit frame by premultiplying its inverse, and stores the result on the
        /// selected raster.
        /// </summary>
        internal void ApplyAssemblyTransformation(Matrix3d tansformToEditCoordinates)
        {
            ScaleTranslation(tansformToEditCoordinates, Main.acadUnitGet(), this.SelectedRasterVM.Model.DefinitionUnit);

            Matrix3d transformFromEditCoordinates = GetCoordianteSystem(this.SelectedRasterVM).inverse().multiply(tansformToEditCoordinates);

            this.SelectedRasterVM.SetTransformation(transformFromEditCoordinates);
        }

        /// <summary>
        /// Only the translation is converted; rotation and scale are left as they are. The factor
        /// is 1 converted from fromUnit to toUnit, so a factor of 1000 turns translation (0.5, 0,
        /// 0) into (500, 0, 0).
        /// </summary>
        private static void ScaleTranslation(Matrix3d mtx, lUnit fromUnit, lUnit toUnit)
        {
            double scaleTranslation = 1;
            Main.acad_unit_cv(ref scaleTranslation, fromUnit, toUnit);

            var translation = mtx.translation();
            translation.scale(scaleTranslation);

            mtx.setTranslation(translation);
        }
        #endregion
    }
}
