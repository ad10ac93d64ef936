/*
 * Turns the engine's export mapping into an IFC file with the Xbim library. ReadObjects builds
 * ExportObject trees from the configuration, letting attributes set by the user replace the mapped
 * ones. ExportBim flattens the trees for the dialog, ExportBimRevit picks selected subtrees, and
 * ExportIfc first re-runs the mapping for every building project. Write builds a fresh model with
 * owner history, units, context and the project, site, building and storey chain, turns each
 * object into an element with placement, property set, shape and parts, and saves. The geometry
 * helpers read each solid's boundary representation and turn every face into planar polygons,
 * orienting them outward.
 */
using Ath_CSharp.Models.BimExport;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xbim.Ifc;
using Xbim.Ifc.GeometryResource;
using Xbim.Ifc.MeasureResource;
using Xbim.Ifc.PresentationResource;
using Xbim.XbimExtensions;
using AcGe = Autodesk.AutoCAD.Geometry;
using Face = Autodesk.AutoCAD.BoundaryRepresentation.Face;

namespace RalvoNor.Model.Ifc
{
    /// <summary>
    /// Writes the building-model export as an IFC file. The engine's export mapping leaves the objects
    /// to export in the configuration under *IFC_OBJECTS* (one entry per item number: NAME, TYPE,
    /// PARENT, ASSEMBLY, TRANSPARENCY, ATTR, SOLIDS with ENAME and COLOR R/G/B, MATRIX) and the
    /// project under *IFC_PROJECT* (NAME, FILE); they are read into ExportObject trees and written
    /// below one project, site, building and storey.
    /// </summary>
    public class Exporter
    {
        #region Private fields

        /// <summary>
        /// The objects key holds one child per item number; the project key holds NAME and FILE.
        /// </summary>
        private const string _ObjectsKey = "*IFC_OBJECTS*";
        private const string _ProjectKey = "*IFC_PROJECT*";

        /// <summary>Segments of a full circle when curved edges are turned into polygons.</summary>
        private const int _CircleSegments = 16;

        /// <summary>Attributes set by the user (setAttributes), per item number; they replace the mapped ones.</summary>
        private readonly Dictionary<string, IDictionary<string, string>> _UserAttributes = new Dictionary<string, IDictionary<string, string>>();

        /// <summary>
        /// The model, owner history and context are replaced by every Write and read by all the
        /// helpers it calls, so those helpers only work while Write runs.
        /// </summary>
        private XbimModel _Model;
        private IfcOwnerHistory _OwnerHistory;
        private IfcGeometricRepresentationContext _Context;
        /// <summary>
        /// Style assignments are cached by colour and transparency. Write clears the cache because
        /// the assignments belong to the model they were made in.
        /// </summary>
        private readonly Dictionary<string, IfcPresentationStyleAssignment> _Styles = new Dictionary<string, IfcPresentationStyleAssignment>();

        #endregion

        #region Public methods

        /// <summary>
        /// The items of the export mapping as a BIM project, for the export dialog.
        /// </summary>
        public BimProject ExportBim()
        {
            // ReadObjects already applies the attributes from setAttributes, so the dialog shows
            // earlier edits.
            BimProject project = new BimProject();
            project.Name = ProjectName();
            // Flatten lists each parent before its sub-items, so the items come depth-first.
            foreach (ExportObject obj in Flatten(ReadObjects()))
            {
                // The attributes are copied into a new dictionary for each item.
                project.Items.Add(new BimItem
                {
                    ItemNumber = obj.Label,
                    Name = obj.Name,
                    Type = obj.ObjType.ToString(),
                    Attributes = new Dictionary<string, string>(obj.Attributes),
                });
            }
            return project;
        }

        /// <summary>
        /// Takes the attributes the user edited; they replace the mapped attributes of these items in the next export.
        /// </summary>
        public void setAttributes(List<BimItem> items)
        {
            // A later call replaces an item's whole attribute set. An empty set means
            // CreateProduct writes no property set for that item. Entries stay for the life of
            // this exporter.
            foreach (BimItem item in items)
            {
                _UserAttributes[item.ItemNumber] = new Dictionary<string, string>(item.Attributes);
            }
        }

        /// <summary>
        /// Writes the items with the given numbers (with their sub-items) to the IFC file.
        /// </summary>
        /// <param name="fileName">the IFC file</param>
        /// <param name="itemNumbers">the items to export</param>
        /// <param name="withAttributes">write each item's attributes as a property set</param>
        /// <param name="asFamily">gather the items into one assembly named after the file (a family)</param>
        public int ExportBimRevit(string fileName, List<string> itemNumbers, bool withAttributes, bool asFamily)
        {
            // Duplicate numbers collapse in the set; numbers that match no item are ignored.
            var selected = new HashSet<string>(itemNumbers);
            List<ExportObject> roots = new List<ExportObject>();
            // A selected item below a selected parent is written once, as part of its parent's
            // tree.
            CollectSelected(ReadObjects(), selected, roots);
            return Write(fileName, roots, withAttributes, asFamily, ProjectName());
        }

        /// <summary>
        /// Maps the drawing's building projects afresh (as the BIM export does before its dialog) and
        /// writes every mapped object to the file given under *IFC_PROJECT* FILE, else next to the drawing.
        /// </summary>
        public int ExportIfc()
        {
            string fileName = "";
            // FILE is read into the empty default; an empty or missing value falls back to the
            // drawing's name, so house.dwg gives house.ifc.
            Main.cfgGet(new object[] { _ProjectKey, "FILE" }, ref fileName);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.ChangeExtension(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name, ".ifc");
            }
            // The objects and the project name are cleared first, so entries from an earlier
            // mapping cannot reach this export; each project's mapping then fills them again.
            Main.cfgSet(_ObjectsKey, null);
            Main.cfgSet(new object[] { _ProjectKey, "NAME" }, null);
            // Only projects whose dictionary record yields an id are mapped; all mapped objects
            // end up in one file.
            foreach (string project in Main.dictDir("BUILD_PROJECT"))
            {
                Ename projectId = null;
                if (Main.dictXRec(ref projectId, new[] { "BUILD_PROJECT", project }, false))
                {
                    Main.ifc_export_map(projectId);
                }
            }
            // This path always writes attributes and never builds a family.
            return Write(fileName, ReadObjects(), true, false, ProjectName());
        }

        #endregion

        #region Reading the export mapping

        private static string ProjectName()
        {
            // The name starts empty and stays empty when NAME gives nothing.
            string name = "";
            Main.cfgGet(new object[] { _ProjectKey, "NAME" }, ref name);
            return name;
        }

        /// <summary>
        /// The mapped objects as trees: an object whose PARENT is another mapped object becomes its sub-item.
        /// </summary>
        internal List<ExportObject> ReadObjects()
        {
            var roots = new List<ExportObject>();
            // Without the objects key no roots come back, and Write then produces a file that
            // holds only the spatial structure.
            DataItem objects = Main.cfgGet(_ObjectsKey);
            if (objects == null)
            {
                return roots;
            }

            // Parents are resolved only after every entry is read, because an entry may name a
            // parent that comes later; byNumber finds them by item number.
            var byNumber = new Dictionary<string, ExportObject>();
            var parents = new List<KeyValuePair<ExportObject, string>>();
            foreach (KeyValuePair<object, DataItem> entry in objects.Children)
            {
                // Keys become invariant strings, so a numeric key 12 matches a PARENT of "12" and
                // the item numbers the dialog sends back.
                string number = Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
                DataItem data = entry.Value;

                string name = "";
                string type = "";
                string parent = "";
                string assembly = "";
                double transparency = 0.0;
                // The values start as empty strings and zero transparency before get fills them.
                data.get("NAME", ref name);
                data.get("TYPE", ref type);
                data.get("PARENT", ref parent);
                data.get("ASSEMBLY", ref assembly);
                data.get("TRANSPARENCY", ref transparency);

                var attributes = new Dictionary<string, string>();
                DataItem attr = data.Find("ATTR");
                if (attr != null)
                {
                    foreach (KeyValuePair<object, DataItem> a in attr.Children)
                    {
                        // Values are also written with the invariant culture, so 1.5 stays "1.5"
                        // whatever the user's culture.
                        attributes[Convert.ToString(a.Key, CultureInfo.InvariantCulture)] = Convert.ToString(a.Value.Value, CultureInfo.InvariantCulture);
                    }
                }
                IDictionary<string, string> user;
                // User attributes replace the mapped set as a whole, not key by key, so mapped
                // keys the user's set lacks are dropped.
                if (_UserAttributes.TryGetValue(number, out user))
                {
                    attributes = new Dictionary<string, string>(user);
                }

                var solids = new List<KeyValuePair<Color, Ename>>();
                DataItem solidList = data.Find("SOLIDS");
                if (solidList != null)
                {
                    foreach (KeyValuePair<object, DataItem> s in solidList.Children)
                    {
                        // Entries without an ENAME, or with a null or empty one, are skipped.
                        Ename en = s.Value.Find("ENAME")?.Value as Ename;
                        if (Ename.isNullOrEmpty(en))
                        {
                            continue;
                        }
                        Color color = null;
                        int r = 0, g = 0, b = 0;
                        // The non-short-circuit & runs all three lookups. A colour is made only
                        // when all three succeed; otherwise it stays null and Style leaves the
                        // solid unstyled.
                        if (s.Value.get(new object[] { "COLOR", "R" }, ref r) & s.Value.get(new object[] { "COLOR", "G" }, ref g) & s.Value.get(new object[] { "COLOR", "B" }, ref b))
                        {
                            color = new Color(r, g, b);
                        }
                        solids.Add(new KeyValuePair<Color, Ename>(color, en));
                    }
                }

                var matrices = new List<Matrix3d>();
                DataItem matrixList = data.Find("MATRIX");
                if (matrixList != null)
                {
                    foreach (KeyValuePair<object, DataItem> m in matrixList.Children)
                    {
                        // Only arrays of exactly 16 doubles become matrices. They are read row by
                        // row, so values[6] goes to row 1, column 2.
                        double[] values = m.Value.Value as double[];
                        if (values == null || values.Length != 16)
                        {
                            continue;
                        }
                        var matrix = new Matrix3d();
                        for (int i = 0; i < 16; i++)
                        {
                            matrix[i / 4, i % 4] = values[i];
                        }
                        matrices.Add(matrix);
                    }
                }

                var obj = new ExportObject(name, ExportObject.StringToType(type), attributes, solids, matrices);
                obj.Label = number;
                obj.AssemblyName = assembly;
                obj.Transparency = transparency;
                // A repeated item number replaces the earlier object in byNumber, but both objects
                // stay in parents and are placed in the trees.
                byNumber[number] = obj;
                parents.Add(new KeyValuePair<ExportObject, string>(obj, parent));
            }

            foreach (KeyValuePair<ExportObject, string> p in parents)
            {
                ExportObject parentObject;
                // An object becomes a root when its PARENT is empty, is its own number or names no
                // mapped item; otherwise it is hung below its parent.
                if (!string.IsNullOrEmpty(p.Value) && p.Value != p.Key.Label && byNumber.TryGetValue(p.Value, out parentObject))
                {
                    parentObject.AddSubItem(p.Key);
                }
                else
                {
                    roots.Add(p.Key);
                }
            }
            return roots;
        }

        /// <summary>
        /// Yields depth-first, each object before its sub-items, recursing to any depth.
        /// </summary>
        private static IEnumerable<ExportObject> Flatten(IEnumerable<ExportObject> objects)
        {
            foreach (ExportObject obj in objects)
            {
                yield return obj;
                foreach (ExportObject sub in Flatten(obj.SubItems))
                {
                    yield return sub;
                }
            }
        }

        /// <summary>The selected objects; a selected object's sub-items come with it and are not looked at again.</summary>
        private static void CollectSelected(IEnumerable<ExportObject> objects, HashSet<string> selected, List<ExportObject> result)
        {
            // Once an object is selected its subtree is not searched, so a selected descendant is
            // not added a second time.
            foreach (ExportObject obj in objects)
            {
                if (selected.Contains(obj.Label))
                {
                    result.Add(obj);
                }
                else
                {
                    CollectSelected(obj.SubItems, selected, result);
                }
            }
        }

        #endregion

        #region Writing the IFC file

        /// <summary>
        /// Writes the object trees below one project, site, building and storey; returns the number of elements written.
        /// </summary>
        internal int Write(string fileName, List<ExportObject> roots, bool withAttributes, bool asFamily, string projectName)
        {
            // IfcTools' temporary dictionaries and the style cache are reset before the new model
            // is made, so nothing from an earlier model is reused.
            IfcTools.ResetTempDictionaries();
            _Styles.Clear();
            _Model = new XbimModel();
            // The assembly version goes into the application entry and the file header.
            string version = typeof(Exporter).Assembly.GetName().Version.ToString();

            IfcOrganization organization = _Model.New<IfcOrganization>(o => o.Name = "ATHENA");
            IfcPerson person = _Model.New<IfcPerson>(p => p.FamilyName = Environment.UserName);
            IfcPersonAndOrganization user = _Model.New<IfcPersonAndOrganization>(u =>
            {
                u.ThePerson = person;
                u.TheOrganization = organization;
            });
            IfcApplication application = _Model.New<IfcApplication>(a =>
            {
                a.ApplicationDeveloper = organization;
                a.Version = version;
                a.ApplicationFullName = "ATHENA";
                a.ApplicationIdentifier = "ATHENA";
            });
            // Every rooted entity written below refers to this single owner history. The creation
            // date is in seconds since the Unix epoch, UTC.
            _OwnerHistory = _Model.New<IfcOwnerHistory>(h =>
            {
                h.OwningUser = user;
                h.OwningApplication = application;
                h.ChangeAction = "ADDED";
                h.CreationDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            });

            // Lengths are declared in millimetres, areas and volumes in metres, and angles in
            // radians.
            IfcUnitAssignment units = _Model.New<IfcUnitAssignment>(u =>
            {
                u.Units.Add(_Model.New<IfcSIUnit>(s => { s.UnitType = "LENGTHUNIT"; s.Prefix = "MILLI"; s.Name = "METRE"; }));
                u.Units.Add(_Model.New<IfcSIUnit>(s => { s.UnitType = "AREAUNIT"; s.Name = "SQUARE_METRE"; }));
                u.Units.Add(_Model.New<IfcSIUnit>(s => { s.UnitType = "VOLUMEUNIT"; s.Name = "CUBIC_METRE"; }));
                u.Units.Add(_Model.New<IfcSIUnit>(s => { s.UnitType = "PLANEANGLEUNIT"; s.Name = "RADIAN"; }));
            });
            // One 3D model context with precision 1e-5 at the world origin; every shape
            // representation refers to it.
            _Context = _Model.New<IfcGeometricRepresentationContext>(c =>
            {
                c.ContextType = "Model";
                c.CoordinateSpaceDimension = 3;
                c.Precision = 1E-05;
                c.WorldCoordinateSystem = NewAxis();
            });
            IfcProject project = _Model.New<IfcProject>(p =>
            {
                p.GlobalId = IfcGloballyUniqueId.NewId();
                p.OwnerHistory = _OwnerHistory;
                p.Name = projectName;
                p.RepresentationContexts.Add(_Context);
                p.UnitsInContext = units;
            });

            // The placements chain site, building and storey, each relative to the one before.
            // Each axis has only an origin location.
            IfcLocalPlacement sitePlacement = NewPlacement(null);
            IfcSite site = _Model.New<IfcSite>(s =>
            {
                InitRoot(s, projectName);
                s.ObjectPlacement = sitePlacement;
                s.CompositionType = "ELEMENT";
            });
            IfcLocalPlacement buildingPlacement = NewPlacement(sitePlacement);
            IfcBuilding building = _Model.New<IfcBuilding>(b =>
            {
                InitRoot(b, projectName);
                b.ObjectPlacement = buildingPlacement;
                b.CompositionType = "ELEMENT";
            });
            IfcLocalPlacement storeyPlacement = NewPlacement(buildingPlacement);
            IfcBuildingStorey storey = _Model.New<IfcBuildingStorey>(s =>
            {
                InitRoot(s, projectName);
                s.ObjectPlacement = storeyPlacement;
                s.CompositionType = "ELEMENT";
                s.Elevation = 0.0;
            });
            // The aggregation relations link project, site, building and storey; none of these
            // counts towards the returned number.
            Aggregate(project, new IfcRoot[] { site });
            Aggregate(site, new IfcRoot[] { building });
            Aggregate(building, new IfcRoot[] { storey });

            int count = 0;
            List<IfcProduct> products = new List<IfcProduct>();
            // As a family, one assembly named after the file without its extension holds all roots
            // and is the only element contained in the storey. It counts as an element itself, so
            // three roots without sub-items give 4.
            if (asFamily)
            {
                IfcLocalPlacement familyPlacement = NewPlacement(storeyPlacement);
                IfcElementAssembly family = _Model.New<IfcElementAssembly>(a =>
                {
                    InitRoot(a, Path.GetFileNameWithoutExtension(fileName));
                    a.ObjectPlacement = familyPlacement;
                    a.AssemblyPlace = "FACTORY";
                    a.PredefinedType = "NOTDEFINED";
                });
                count++;
                List<IfcRoot> parts = new List<IfcRoot>();
                foreach (ExportObject obj in roots)
                {
                    parts.Add(CreateProduct(obj, familyPlacement, withAttributes, ref count));
                }
                Aggregate(family, parts);
                products.Add(family);
            }
            else
            {
                foreach (ExportObject obj in roots)
                {
                    products.Add(CreateProduct(obj, storeyPlacement, withAttributes, ref count));
                }
            }

            // When there are no roots, no containment relation is written.
            if (products.Count > 0)
            {
                _Model.New<IfcRelContainedInSpatialStructure>(r =>
                {
                    r.GlobalId = IfcGloballyUniqueId.NewId();
                    r.OwnerHistory = _OwnerHistory;
                    r.RelatedElements.AddRange(products);
                    r.RelatingStructure = storey;
                });
            }

            // The return value counts the elements written, including any family assembly.
            _Model.SaveAs(fileName, Environment.UserName, "ATHENA " + version);
            return count;
        }

        private void InitRoot(IfcRoot root, string name)
        {
            // Each call makes a new GlobalId, so every rooted entity is unique in the file.
            root.GlobalId = IfcGloballyUniqueId.NewId();
            root.OwnerHistory = _OwnerHistory;
            root.Name = name;
        }

        private IfcAxis2Placement3D NewAxis()
        {
            // Every placement gets its own axis object; the origin comes from
            // IfcTools.GetCartesianPoint.
            IfcCartesianPoint origin = IfcTools.GetCartesianPoint(_Model, 0.0, 0.0, 0.0);
            return _Model.New<IfcAxis2Placement3D>(a => a.Location = origin);
        }

        private IfcLocalPlacement NewPlacement(IfcLocalPlacement relativeTo)
        {
            IfcAxis2Placement3D axis = NewAxis();
            return _Model.New<IfcLocalPlacement>(p =>
            {
                p.PlacementRelTo = relativeTo;
                p.RelativePlacement = axis;
            });
        }

        private void Aggregate(IfcRoot whole, IEnumerable<IfcRoot> parts)
        {
            // The parts are enumerated once into a list. An empty list writes no relation, so leaf
            // elements have no aggregation.
            List<IfcRoot> list = parts.ToList();
            if (list.Count == 0)
            {
                return;
            }
            _Model.New<IfcRelAggregates>(r =>
            {
                r.GlobalId = IfcGloballyUniqueId.NewId();
                r.OwnerHistory = _OwnerHistory;
                r.RelatingObject = whole;
                r.RelatedObjects.AddRange(list);
            });
        }

        /// <summary>
        /// One element for the object: bars as members, panels and sheets as plates, composed objects
        /// as assemblies, the rest as proxies; its solids as its shape, its attributes as a property
        /// set and its sub-items as its parts.
        /// </summary>
        private IfcElement CreateProduct(ExportObject obj, IfcLocalPlacement relativeTo, bool withAttributes, ref int count)
        {
            IfcElement element;
            // ObjType picks the IFC class; any type not listed becomes a building element proxy.
            switch (obj.ObjType)
            {
                case ExportObjectType.BAR:
                    element = _Model.New<IfcMember>(null);
                    break;
                case ExportObjectType.PANEL:
                case ExportObjectType.ESHEET:
                    element = _Model.New<IfcPlate>(null);
                    break;
                case ExportObjectType.BUILD:
                case ExportObjectType.ELEM:
                case ExportObjectType.FRONT:
                case ExportObjectType.LOGI_ELEM:
                case ExportObjectType.GROUP:
                    element = _Model.New<IfcElementAssembly>(a =>
                    {
                        a.AssemblyPlace = "FACTORY";
                        a.PredefinedType = "NOTDEFINED";
                    });
                    break;
                default:
                    element = _Model.New<IfcBuildingElementProxy>(p => p.CompositionType = "ELEMENT");
                    break;
            }
            // Each element is counted before its sub-items, so a root with two leaf sub-items adds
            // 3.
            count++;

            InitRoot(element, obj.Name);
            // Description holds the assembly name, or stays unset when there is none. ObjectType
            // keeps the engine's type name and Tag keeps the item number, which lets the element
            // be traced back.
            element.Description = string.IsNullOrEmpty(obj.AssemblyName) ? null : obj.AssemblyName;
            element.ObjectType = obj.ObjType.ToString();
            element.Tag = obj.Label;
            // Each element's placement is relative to its parent's with only an origin, so nested
            // elements keep the coordinates of the drawing.
            element.ObjectPlacement = NewPlacement(relativeTo);
            element.Representation = CreateShape(obj);

            // A property set is written only when attributes were asked for and the object has at
            // least one. A null value becomes an empty label.
            if (withAttributes && obj.Attributes != null && obj.Attributes.Count > 0)
            {
                IfcPropertySet propertySet = _Model.New<IfcPropertySet>(s =>
                {
                    s.GlobalId = IfcGloballyUniqueId.NewId();
                    s.OwnerHistory = _OwnerHistory;
                    s.Name = "ATHENA";
                });
                foreach (KeyValuePair<string, string> attribute in obj.Attributes)
                {
                    propertySet.HasProperties.Add(_Model.New<IfcPropertySingleValue>(p =>
                    {
                        p.Name = attribute.Key;
                        p.NominalValue = new IfcLabel(attribute.Value ?? "");
                    }));
                }
                _Model.New<IfcRelDefinesByProperties>(r =>
                {
                    r.GlobalId = IfcGloballyUniqueId.NewId();
                    r.OwnerHistory = _OwnerHistory;
                    r.RelatedObjects.Add(element);
                    r.RelatingPropertyDefinition = propertySet;
                });
            }

            List<IfcRoot> parts = new List<IfcRoot>();
            foreach (ExportObject sub in obj.SubItems)
            {
                // The recursion passes this element's placement and the shared counter, so the
                // totals add up over the whole tree.
                parts.Add(CreateProduct(sub, element.ObjectPlacement, withAttributes, ref count));
            }
            Aggregate(element, parts);
            return element;
        }

        #endregion

        #region Geometry

        /// <summary>
        /// The object's solids as faceted solids, each placed once per matrix (once when there is none) and styled with its colour.
        /// </summary>
        private IfcProductDefinitionShape CreateShape(ExportObject obj)
        {
            List<PersistIfcEntity> items = new List<PersistIfcEntity>();
            if (obj.SolidsAndColors != null)
            {
                // A list holding one null means no matrix, so each solid is written once
                // untransformed. Otherwise there is one copy per matrix: 2 solids and 3 matrices
                // give 6 breps.
                List<Matrix3d> matrices = obj.BgrMatrix != null && obj.BgrMatrix.Count > 0 ? obj.BgrMatrix : new List<Matrix3d> { null };
                foreach (KeyValuePair<Color, Ename> solidAndColor in obj.SolidsAndColors)
                {
                    List<List<List<AcGe.Point3d>>> faces = ReadSolidFaces(solidAndColor.Value);
                    // Names that are no solid, and solids without usable faces, are skipped.
                    if (faces == null || faces.Count == 0)
                    {
                        continue;
                    }
                    foreach (Matrix3d matrix in matrices)
                    {
                        IfcFacetedBrep brep = CreateBrep(faces, matrix);
                        Style(brep, solidAndColor.Key, obj.Transparency);
                        items.Add(brep);
                    }
                }
            }
            // An object without any solid gets no representation, as assemblies that only group
            // sub-items do.
            if (items.Count == 0)
            {
                return null;
            }

            IfcShapeRepresentation representation = _Model.New<IfcShapeRepresentation>(r =>
            {
                r.ContextOfItems = _Context;
                r.RepresentationIdentifier = "Body";
                r.RepresentationType = "Brep";
                r.Items.AddRange(items);
            });
            return _Model.New<IfcProductDefinitionShape>(s => s.Representations.Add(representation));
        }

        private IfcFacetedBrep CreateBrep(List<List<List<AcGe.Point3d>>> faces, Matrix3d matrix)
        {
            // Each face's polygon list becomes one IfcFace: the first polygon is the outer bound,
            // the rest inner bounds. All bounds are marked with orientation true because the
            // polygons are already oriented.
            IfcClosedShell shell = _Model.New<IfcClosedShell>(null);
            foreach (List<List<AcGe.Point3d>> face in faces)
            {
                IfcFace ifcFace = _Model.New<IfcFace>(null);
                for (int i = 0; i < face.Count; i++)
                {
                    IfcPolyLoop loop = _Model.New<IfcPolyLoop>(null);
                    foreach (AcGe.Point3d point in face[i])
                    {
                        // The point is converted to the engine's point type so the engine's matrix
                        // can transform it.
                        Point3d cplPoint = new Point3d(point.X, point.Y, point.Z);
                        if (matrix != null)
                        {
                            cplPoint = cplPoint.transformBy(matrix);
                        }
                        loop.Polygon.Add(IfcTools.GetCartesianPoint(_Model, cplPoint));
                    }
                    IfcFaceBound bound = i == 0 ? _Model.New<IfcFaceOuterBound>(null) : _Model.New<IfcFaceBound>(null);
                    bound.Bound = loop;
                    bound.Orientation = true;
                    ifcFace.Bounds.Add(bound);
                }
                shell.CfsFaces.Add(ifcFace);
            }
            return _Model.New<IfcFacetedBrep>(b => b.Outer = shell);
        }

        /// <summary>
        /// Styles the solid with its colour; one style per colour and transparency is shared by all solids.
        /// </summary>
        private void Style(IfcFacetedBrep brep, Color color, double transparency)
        {
            if (color == null)
            {
                return;
            }
            // The key uses the invariant culture: red at transparency 0.5 gives "255,0,0,0.5". The
            // same colour at another transparency gets a style of its own.
            string key = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", color.Red, color.Green, color.Blue, transparency);
            IfcPresentationStyleAssignment assignment;
            if (!_Styles.TryGetValue(key, out assignment))
            {
                IfcColourRgb ifcColor = _Model.New<IfcColourRgb>(null);
                // When the conversion fails, nothing is cached and the solid stays unstyled, so
                // the next solid with this colour tries again.
                if (!IfcTools.ToIfcColor(color, ref ifcColor))
                {
                    return;
                }
                IfcSurfaceStyleRendering rendering = _Model.New<IfcSurfaceStyleRendering>(r =>
                {
                    r.SurfaceColour = ifcColor;
                    // A transparency of zero or below is written as unset.
                    r.Transparency = transparency > 0.0 ? transparency : (double?)null;
                    r.ReflectanceMethod = "NOTDEFINED";
                });
                IfcSurfaceStyle surfaceStyle = _Model.New<IfcSurfaceStyle>(s =>
                {
                    s.Side = "BOTH";
                    s.Styles.Add(rendering);
                });
                assignment = _Model.New<IfcPresentationStyleAssignment>(a => a.Styles.Add(surfaceStyle));
                _Styles.Add(key, assignment);
            }
            _Model.New<IfcStyledItem>(s =>
            {
                s.Item = brep;
                s.Styles.Add(assignment);
            });
        }

        /// <summary>
        /// The faces of the drawing's solid as planar polygons (first the outer loop, then the holes),
        /// each running counter-clockwise about the face's outward normal; null when the name is no solid.
        /// </summary>
        private static List<List<List<AcGe.Point3d>>> ReadSolidFaces(Ename solidName)
        {
            // The solid is read from the active document's database.
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // The transaction is only read from and aborted at the end, so the drawing is not
            // changed.
            using (OpenCloseTransaction transaction = db.TransactionManager.StartOpenCloseTransaction())
            {
                // The ObjectId is built from the name's e0 value.
                ObjectId id = new ObjectId(new IntPtr(solidName.e0));
                Solid3d solid;
                try
                {
                    // An id that cannot be opened yields null; the as cast also gives null for any
                    // entity that is not a Solid3d.
                    solid = transaction.GetObject(id, OpenMode.ForRead) as Solid3d;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
                if (solid == null)
                {
                    return null;
                }

                var faces = new List<List<List<AcGe.Point3d>>>();
                using (Brep brep = new Brep(solid))
                {
                    foreach (Face face in brep.Faces)
                    {
                        // The base surface decides how the face is split in FacePolygons.
                        AcGe.Surface surface = ((AcGe.ExternalBoundedSurface)face.Surface).BaseSurface;
                        var loops = new List<List<AcGe.Point3d>>();
                        var exterior = new List<bool>();
                        // Loops that give no points are dropped together with their exterior flag,
                        // so the two lists stay parallel.
                        foreach (BoundaryLoop loop in face.Loops)
                        {
                            List<AcGe.Point3d> polygon = LoopPolygon(loop);
                            if (polygon.Count > 0)
                            {
                                loops.Add(polygon);
                                exterior.Add(loop.LoopType == LoopType.LoopExterior);
                            }
                        }
                        if (loops.Count == 0)
                        {
                            continue;
                        }
                        // the outer loop first
                        int outer = Math.Max(0, exterior.IndexOf(true));
                        // When no loop is marked exterior, IndexOf returns -1 and Math.Max keeps
                        // the first loop as the outer one.
                        if (outer > 0)
                        {
                            List<AcGe.Point3d> first = loops[outer];
                            loops.RemoveAt(outer);
                            loops.Insert(0, first);
                        }
                        // IsOrientToSurface is passed on; when it is true, the outward side is
                        // taken opposite to the surface's own direction.
                        faces.AddRange(FacePolygons(surface, face.IsOrientToSurface, loops));
                    }
                }
                // Aborting ends the read-only transaction.
                transaction.Abort();
                return faces;
            }
        }

        /// <summary>
        /// Planar pieces of one face: a plane gives one polygon with holes; the side of a cylinder or
        /// cone between two circles gives a band of quadrilaterals, up to its tip a fan of triangles;
        /// a loop of arcs and straight edges gives the quadrilaterals between its arcs, or the
        /// triangles between an arc and a tip.
        /// </summary>
        private static IEnumerable<List<List<AcGe.Point3d>>> FacePolygons(AcGe.Surface surface, bool orientToSurface, List<List<AcGe.Point3d>> loops)
        {
            var pieces = new List<List<List<AcGe.Point3d>>>();
            AcGe.Point3d axisPoint;
            AcGe.Vector3d axis;
            AcGe.Point3d? tip = null;
            // Only cylinders and cones give an axis; any other surface becomes one flat polygon
            // with holes.
            if (surface is AcGe.Cylinder cylinder)
            {
                axisPoint = cylinder.Origin;
                axis = cylinder.AxisOfSymmetry;
            }
            else if (surface is AcGe.Cone cone)
            {
                axisPoint = cone.BaseCenter;
                axis = cone.AxisOfSymmetry;
                // A half angle with a tangent near zero gives no tip. Otherwise the tip lies
                // BaseRadius / tan(HalfAngle) back along the axis: radius 10 at 45° puts it 10
                // before the base centre.
                if (Math.Abs(Math.Tan(cone.HalfAngle)) > 1e-12)
                {
                    // the cone widens along its axis from the base circle
                    tip = cone.BaseCenter - cone.AxisOfSymmetry * (cone.BaseRadius / Math.Tan(cone.HalfAngle));
                }
            }
            else
            {
                // A plane uses its own normal, flipped when IsOrientToSurface is true; any other
                // surface uses the Newell normal of its outer loop.
                AcGe.Vector3d normal = surface is AcGe.Plane plane ? (orientToSurface ? plane.Normal.Negate() : plane.Normal) : Newell(loops[0]);
                var polygons = new List<List<AcGe.Point3d>>();
                for (int i = 0; i < loops.Count; i++)
                {
                    // the outer loop runs counter-clockwise about the normal, the holes clockwise
                    bool counterClockwise = Newell(loops[i]).DotProduct(normal) > 0;
                    // A loop is kept when its turning already matches its role: outer
                    // counter-clockwise, holes clockwise. Any other loop is reversed.
                    polygons.Add(counterClockwise == (i == 0) ? loops[i] : Reversed(loops[i]));
                }
                pieces.Add(polygons);
                return pieces;
            }

            // Two loops with equal point counts are taken as the two circles of a band. After
            // alignment, a[i] faces b[i] and quad i joins a[i], a[i+1], b[i+1], b[i]. Two 16-point
            // circles give 16 quads.
            if (loops.Count == 2 && loops[0].Count == loops[1].Count)
            {
                List<AcGe.Point3d> a = loops[0];
                List<AcGe.Point3d> b = Aligned(loops[1], a);
                int n = a.Count;
                for (int i = 0; i < n; i++)
                {
                    pieces.Add(new List<List<AcGe.Point3d>> { Outward(new List<AcGe.Point3d> { a[i], a[(i + 1) % n], b[(i + 1) % n], b[i] }, axisPoint, axis, orientToSurface) });
                }
            }
            else if (loops.Count == 1 && Rails(loops[0], axisPoint, axis, tip) is List<List<AcGe.Point3d>> rails)
            {
                // pieces between the rails, one segment of the first rail each, up to the other's tip or back along it
                List<AcGe.Point3d> a = rails[0];
                // The second rail runs back against the first in the loop's order, so a[i] pairs
                // with b[m-1-i]. Rails of 5 points give 4 quads; 5 points and a tip give 4
                // triangles.
                List<AcGe.Point3d> b = rails[1];
                for (int i = 0; i + 1 < a.Count; i++)
                {
                    List<AcGe.Point3d> piece = b.Count == 1 ? new List<AcGe.Point3d> { a[i], a[i + 1], b[0] } : new List<AcGe.Point3d> { a[i], a[i + 1], b[b.Count - 2 - i], b[b.Count - 1 - i] };
                    pieces.Add(new List<List<AcGe.Point3d>> { Outward(piece, axisPoint, axis, orientToSurface) });
                }
            }
            else
            {
                // Any other shape leaves each loop as a piece of its own, only turned outward.
                foreach (List<AcGe.Point3d> loop in loops)
                {
                    pieces.Add(new List<List<AcGe.Point3d>> { Outward(loop, axisPoint, axis, orientToSurface) });
                }
            }
            return pieces;
        }

        /// <summary>
        /// The loop of a round face split at its segments along the surface (straight edges, from one
        /// point of the axis's direction or the tip): two rails in the loop's order, the second one
        /// point long (a tip) or as long as the first; a loop without such segments runs round the
        /// tip. Null when the loop has no such shape.
        /// </summary>
        private static List<List<AcGe.Point3d>> Rails(List<AcGe.Point3d> loop, AcGe.Point3d axisPoint, AcGe.Vector3d axis, AcGe.Point3d? tip)
        {
            int n = loop.Count;
            // radial gives the part of a point's offset from the axis point that is perpendicular
            // to the axis; i % n lets i + 1 wrap to the first point.
            Func<int, AcGe.Vector3d> radial = i => (loop[i % n] - axisPoint) - axis.GetNormal() * (loop[i % n] - axisPoint).DotProduct(axis.GetNormal());
            // Edge i counts as a cut when an end lies on the axis, as at a tip, or when both ends
            // point the same way from the axis, which makes the edge run along the surface.
            List<int> cuts = Enumerable.Range(0, n).Where(i => radial(i).Length < 1e-9 || radial(i + 1).Length < 1e-9 || radial(i).GetNormal().DotProduct(radial(i + 1).GetNormal()) > 1 - 1e-9).ToList();
            var rails = new List<List<AcGe.Point3d>>();
            // A cone loop without such edges is a circle round the tip. The first rail is the loop
            // closed by repeating its first point, the second is the tip alone.
            if (cuts.Count == 0 && tip.HasValue)
            {
                rails.Add(loop.Concat(new[] { loop[0] }).ToList());
                rails.Add(new List<AcGe.Point3d> { tip.Value });
            }
            var rail = new List<AcGe.Point3d>();
            // Walks the loop once, starting after the first cut, and ends a rail at each cut, so
            // edges along the surface belong to no rail. Example: 10 points with cuts at 4 and 9
            // give rails 5..9 and 0..4.
            for (int k = 1; cuts.Count > 0 && k <= n; k++)
            {
                rail.Add(loop[(cuts[0] + k) % n]);
                if (cuts.Contains((cuts[0] + k) % n))
                {
                    rails.Add(rail);
                    rail = new List<AcGe.Point3d>();
                }
            }
            // The longer rail is sorted first, so a tip rail always ends up second. Only exactly
            // two rails that are equally long, or a rail and a tip, are returned.
            rails.Sort((x, y) => y.Count.CompareTo(x.Count));
            return rails.Count == 2 && (rails[1].Count == 1 || rails[1].Count == rails[0].Count) ? rails : null;
        }

        /// <summary>The other circle's points, starting at the one in the direction of the first circle's start and turning the same way.</summary>
        private static List<AcGe.Point3d> Aligned(List<AcGe.Point3d> points, List<AcGe.Point3d> reference)
        {
            int n = points.Count;
            AcGe.Point3d referenceCenter = Centroid(reference);
            AcGe.Point3d center = Centroid(points);
            // The match is the point whose direction from its centroid lies closest to the
            // reference start's direction.
            AcGe.Vector3d start = (reference[0] - referenceCenter).GetNormal();
            int best = 0;
            for (int i = 1; i < n; i++)
            {
                if ((points[i] - center).GetNormal().DotProduct(start) > (points[best] - center).GetNormal().DotProduct(start))
                {
                    best = i;
                }
            }
            AcGe.Vector3d referenceTurn = (reference[0] - referenceCenter).CrossProduct(reference[1 % n] - referenceCenter);
            AcGe.Vector3d turn = (points[best] - center).CrossProduct(points[(best + 1) % n] - center);
            // When the two circles turn in opposite senses, the walk goes backwards: with n = 16 a
            // step of 15 moves from best to best - 1.
            int step = turn.DotProduct(referenceTurn) < 0 ? n - 1 : 1;
            var result = new List<AcGe.Point3d>();
            for (int i = 0; i < n; i++)
            {
                result.Add(points[(best + i * step) % n]);
            }
            return result;
        }

        /// <summary>The polygon turned so that its normal points away from the axis (towards it for a face against its surface).</summary>
        private static List<AcGe.Point3d> Outward(List<AcGe.Point3d> polygon, AcGe.Point3d axisPoint, AcGe.Vector3d axis, bool orientToSurface)
        {
            // The radial direction is taken at the polygon's centroid. The polygon is kept when
            // its Newell normal points along it (zero included) and reversed otherwise.
            AcGe.Point3d center = Centroid(polygon);
            AcGe.Vector3d fromAxis = center - axisPoint;
            AcGe.Vector3d radial = fromAxis - axis.GetNormal() * fromAxis.DotProduct(axis.GetNormal());
            if (orientToSurface)
            {
                radial = radial.Negate();
            }
            return Newell(polygon).DotProduct(radial) >= 0 ? polygon : Reversed(polygon);
        }

        private static AcGe.Point3d Centroid(List<AcGe.Point3d> polygon)
        {
            // The average of the vertices, not the area centroid; an empty polygon gives NaN.
            double x = 0, y = 0, z = 0;
            foreach (AcGe.Point3d p in polygon)
            {
                x += p.X;
                y += p.Y;
                z += p.Z;
            }
            return new AcGe.Point3d(x / polygon.Count, y / polygon.Count, z / polygon.Count);
        }

        /// <summary>The polygon's normal times twice its area (Newell's method).</summary>
        private static AcGe.Vector3d Newell(List<AcGe.Point3d> polygon)
        {
            // Each edge adds its projected trapezoid areas. Example: the unit square (0,0), (1,0),
            // (1,1), (0,1) in z = 0 gives (0,0,2), which points along +Z because the square turns
            // counter-clockwise.
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < polygon.Count; i++)
            {
                AcGe.Point3d a = polygon[i];
                AcGe.Point3d b = polygon[(i + 1) % polygon.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z);
                y += (a.Z - b.Z) * (a.X + b.X);
                z += (a.X - b.X) * (a.Y + b.Y);
            }
            return new AcGe.Vector3d(x, y, z);
        }

        private static List<AcGe.Point3d> Reversed(List<AcGe.Point3d> polygon)
        {
            // Returns a reversed copy; the input list is left unchanged.
            var result = new List<AcGe.Point3d>(polygon);
            result.Reverse();
            return result;
        }

        /// <summary>
        /// The loop's edges chained into one closed polygon (the closing point not repeated); curved edges become chords.
        /// </summary>
        private static List<AcGe.Point3d> LoopPolygon(BoundaryLoop loop)
        {
            // Points closer than 1e-6 count as one when edges are joined.
            var tolerance = new AcGe.Tolerance(1e-6, 1e-6);
            var polygon = new List<AcGe.Point3d>();
            // Edges of curve types EdgePoints does not handle give no points and are dropped.
            List<List<AcGe.Point3d>> edges = loop.Edges.Select(e => EdgePoints(e.Curve)).Where(p => p.Count > 0).ToList();
            for (int i = 0; i < edges.Count; i++)
            {
                List<AcGe.Point3d> points = edges[i];
                if (polygon.Count == 0)
                {
                    // the first edge runs towards the second one
                    if (edges.Count > 1 && !(points.Last().IsEqualTo(edges[1].First(), tolerance) || points.Last().IsEqualTo(edges[1].Last(), tolerance)))
                    {
                        points = Reversed(points);
                    }
                    polygon.AddRange(points);
                    continue;
                }
                // A later edge is reversed only when its end, not its start, meets the polygon's
                // end. Its first point is then skipped as the shared point, even when neither end
                // meets.
                if (!points.First().IsEqualTo(polygon.Last(), tolerance) && points.Last().IsEqualTo(polygon.Last(), tolerance))
                {
                    points = Reversed(points);
                }
                polygon.AddRange(points.Skip(1));
            }
            // The repeated closing point is removed, so a 16-segment circle gives 16 points.
            if (polygon.Count > 1 && polygon.First().IsEqualTo(polygon.Last(), tolerance))
            {
                polygon.RemoveAt(polygon.Count - 1);
            }
            return polygon;
        }

        /// <summary>The points of an edge from its start to its end.</summary>
        private static List<AcGe.Point3d> EdgePoints(AcGe.Curve3d curve)
        {
            if (curve is AcGe.ExternalCurve3d external)
            {
                // Edges that wrap another curve are unwrapped, so the cases below see the native
                // curve type.
                curve = external.NativeCurve;
            }
            var points = new List<AcGe.Point3d>();
            switch (curve)
            {
                case AcGe.LineSegment3d line:
                    points.Add(line.StartPoint);
                    points.Add(line.EndPoint);
                    break;
                case AcGe.CircularArc3d arc:
                    {
                        // y completes the arc's frame, so angles are measured from ReferenceVector
                        // about Normal.
                        AcGe.Vector3d y = arc.Normal.CrossProduct(arc.ReferenceVector);
                        AddArc(points, arc.StartAngle, arc.EndAngle, t => arc.Center + arc.ReferenceVector * (arc.Radius * Math.Cos(t)) + y * (arc.Radius * Math.Sin(t)));
                    }
                    break;
                case AcGe.EllipticalArc3d ellipse:
                    AddArc(points, ellipse.StartAngle, ellipse.EndAngle, t => ellipse.Center + ellipse.MajorAxis * (ellipse.MajorRadius * Math.Cos(t)) + ellipse.MinorAxis * (ellipse.MinorRadius * Math.Sin(t)));
                    break;
                // A spline adds its control points, not points on the curve.
                case AcGe.NurbCurve3d nurb:
                    for (int i = 0; i < nurb.NumberOfControlPoints; i++)
                    {
                        points.Add(nurb.ControlPointAt(i));
                    }
                    break;
            }
            return points;
        }

        private static void AddArc(List<AcGe.Point3d> points, double startAngle, double endAngle, Func<double, AcGe.Point3d> pointAt)
        {
            double sweep = endAngle - startAngle;
            // The segment count is ceil(16 · |sweep| / 2π), at least 1. A quarter circle gives 4
            // segments and 5 points; 100° gives 5. The 1e-9 stops an exact quarter from rounding
            // up to 5.
            int segments = Math.Max(1, (int)Math.Ceiling(_CircleSegments * Math.Abs(sweep) / (2 * Math.PI) - 1e-9));
            for (int i = 0; i <= segments; i++)
            {
                // For a full circle the last point is taken from points[0] instead of being
                // computed, so it equals the first point exactly and LoopPolygon drops it as the
                // closing point.
                points.Add(i == segments && Math.Abs(Math.Abs(sweep) - 2 * Math.PI) < 1e-12 ? points[0] : pointAt(startAngle + sweep * i / segments));
            }
        }

        #endregion
    }
}
