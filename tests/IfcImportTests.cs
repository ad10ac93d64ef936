using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using PLATIUM.GeometryModel.Reader.Impl;
using RalvoNor.Helpers;
using RalvoNor.Model.Ifc;
using RalvoNor.VMs;
using Xunit;

namespace Tests
{
    /// <summary>The IFC import after its dialog: the IFC file read and written to a new drawing.</summary>
    [Collection("Host")]
    public class IfcImportTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "ifcimp_" + Guid.NewGuid().ToString("N"));
        private readonly string _Ifc;

        public IfcImportTests()
        {
            Directory.CreateDirectory(_Dir);
            HostApplicationServices.Current.Environment["TemplatePath"] = _Dir;

            // an IFC file of one red box, 10 x 20 x 30, placed twice
            var box = new Solid3d();
            box.CreateBox(10, 20, 30);
            Ename boxName = new Ename(StepExportTests.ActiveDatabase().AddDBObject(box));
            var color = new Color(255, 0, 0);
            var exportObject = new ExportObject("Box", ExportObjectType.SOLID, new Dictionary<string, string>(),
                new List<KeyValuePair<Color, Ename>> { new KeyValuePair<Color, Ename>(color, boxName) },
                new List<Matrix3d> { new Matrix3d(), new Matrix3d().setToTranslation(new Vector3d(100, 0, 0)) });
            _Ifc = Path.Combine(_Dir, "box.ifc");
            new Exporter().Write(_Ifc, new List<ExportObject> { exportObject }, false, false, "Boxes");
        }

        public void Dispose()
        {
            HostApplicationServices.Current.Environment.Remove("TemplatePath");
            HostApplicationServices.WorkingDatabase.Measurement = MeasurementValue.Metric;
            Directory.Delete(_Dir, true);
        }

        [Fact]
        public void TheIfcSolidsBecomeSolidsOfTheNewDrawing()
        {
            string dwg = Path.Combine(_Dir, "imp.dwg");
            var vm = new IfcImportAcadVM(new IfcReader(), new EntityGenerator());
            Assert.Equal(Path.Combine(_Dir, "ATH_Metric.dwt"), vm.ExportTemplateFullFileName);
            vm.ImportFullFileName = _Ifc;
            vm.ExportFullFileName = dwg;
            vm.CmdOk.Execute(null);
            Assert.Equal("", vm.ErrorMessage);

            var db = new Database(false, true);
            db.ReadDwgFile(dwg, FileOpenMode.OpenForReadAndAllShare, true, "");
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                List<Solid3d> solids = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Solid3d>().ToList();
                Assert.Equal(2, solids.Count);
                // the box's 8 corners and 6 faces, the second one where its placement put it
                Assert.All(solids, s => Assert.Equal(8, s.MeshVertices.Count));
                Assert.All(solids, s => Assert.Equal(6, s.MeshFaces.Count));
                Assert.Equal(105.0, solids[1].MeshVertices.Max(p => p.X), 6);
                Assert.Equal(-15.0, solids[1].MeshVertices.Min(p => p.Z), 6);
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb() & 0xFFFFFF, solids[0].Color.ColorValue.ToArgb() & 0xFFFFFF);
            }
        }

        [Fact]
        public void TheImportIsRefusedForAMissingFileOrAnOpenTargetAndTakesTheImperialTemplate()
        {
            HostApplicationServices.WorkingDatabase.Measurement = MeasurementValue.English;
            var vm = new IfcImportAcadVM(new IfcReader(), new EntityGenerator());
            Assert.Equal(Path.Combine(_Dir, "ATH_Imperial.dwt"), vm.ExportTemplateFullFileName);

            vm.ImportFullFileName = Path.Combine(_Dir, "none.ifc");
            vm.ExportFullFileName = Path.Combine(_Dir, "a.dwg");
            vm.CmdOk.Execute(null);
            Assert.NotEqual("", vm.ErrorMessage);
            Assert.False(File.Exists(vm.ExportFullFileName));

            // a drawing open in the editor is not overwritten: both names are cleared
            string open = Path.Combine(_Dir, "open.dwg");
            File.WriteAllText(open, "");
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Add(open);
            try
            {
                vm.ImportFullFileName = _Ifc;
                vm.ExportFullFileName = open;
                vm.CmdOk.Execute(null);
                Assert.Equal("", vm.ImportFullFileName);
                Assert.Equal("", vm.ExportFullFileName);
                Assert.NotEqual("", vm.ErrorMessage);
                Assert.Equal("", File.ReadAllText(open));
            }
            finally
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Close(doc);
            }
        }
    }
}
