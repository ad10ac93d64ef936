/*
 * Writes the meshes of a SurfaceData into a separate DWG file rather than an open document: a side
 * database is built from the template when it exists, each mesh is added to model space, and the
 * database is saved under drawingFileName. A mesh becomes either a 3D solid, falling back to a
 * SubDMesh when conversion fails, or an anonymous block of faces referenced at the origin.
 * CurrentMeshCount and MaximumMeshCount are reset per run and track progress mesh by mesh;
 * cancellation aborts and writes no file.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PLATIUM.GeometryModel.Geometry;
using PLATIUM.GeometryModel.ObjectGenerator;
using PLATIUM.NetMath;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace RalvoNor.Helpers
{
	internal class EntityGenerator : IEntityGenerator
	{
		public int CurrentMeshCount { get; private set; }
		public int MaximumMeshCount { get; private set; }

		public void GenerateEntities(SurfaceData surfaceData, string drawingFileName, string templateFileName,
									 bool tryCreateSolid, CancellationToken cancellationToken)
		{
			if (surfaceData == null)
			{
				throw new ArgumentNullException(nameof(surfaceData));
			}
			// An empty SurfaceData returns before the file name is checked, so no file is written.
			if (surfaceData.Empty)
			{
				return;
			}
			if (string.IsNullOrWhiteSpace(drawingFileName))
			{
				throw new ArgumentException($"{nameof(drawingFileName)} cannot be null or empty.");
			}
			// Matches only when the name equals an open document's Name ignoring case, so a
			// differently spelled path to the same file is not caught.
			if (IsDocumentOpen(drawingFileName))
			{
				throw new ArgumentException($"{drawingFileName} is currently open. An opened document cannot be overwritten.");
			}

			Database database = null;
			if (File.Exists(templateFileName))
			{
				// The database starts without default content, since the template supplies it;
				// CloseInput(true) loads the whole file so the template is no longer needed while
				// saving elsewhere.
				database = new Database(false, true);
				database.ReadDwgFile(templateFileName, FileOpenMode.OpenForReadAndAllShare, true, string.Empty);
				database.CloseInput(true);
			}
			else
			{
				database = new Database(true, true);
			}

			using (Transaction transaction = database.TransactionManager.StartTransaction())
			using (BlockTable blockTable = transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable)
			using (BlockTableRecord modelSpace = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace],
																	   OpenMode.ForWrite) as BlockTableRecord)
			{
				CurrentMeshCount = 0;
				MaximumMeshCount = surfaceData.Meshes.Count;

				foreach (Mesh mesh in surfaceData.Meshes)
				{
					// Checked before each mesh; meshes already added are discarded with the
					// aborted transaction and nothing is saved.
					if (cancellationToken.IsCancellationRequested)
					{
						transaction.Abort();
						database.Dispose();
						return;
					}
					if (tryCreateSolid)
					{
						TryCreateSolid(transaction, modelSpace, mesh);
					}
					else
					{
						TryCreateFacesInBlock(transaction, blockTable, modelSpace, mesh);
					}

					++CurrentMeshCount;
				}

				transaction.Commit();
			}
			database.SaveAs(drawingFileName, DwgVersion.Current);
			database.Dispose();
		}

		private bool IsDocumentOpen(string drawingFileName)
		{
			foreach (Document openDocument in Application.DocumentManager)
			{
				if (string.Equals(openDocument.Name, drawingFileName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		private void TryCreateSolid(Transaction transaction, BlockTableRecord modelSpace, Mesh mesh)
		{
			using (Point3dCollection vertexArray = new Point3dCollection())
			{
				// SubDMesh face list format: each face is its vertex count followed by indices
				// into vertexArray; two triangles sharing an edge over four distinct points give
				// 3,0,1,2,3,2,1,3.
				Int32Collection faceArray = new Int32Collection();

				foreach (PLATIUM.GeometryModel.Geometry.Face face in mesh.Faces)
				{
					faceArray.Add(face.Indices.Count);

					foreach (int index in face.Indices)
					{
						Point3D pt = mesh.Vertices[index];
						Point3d newPt = new Point3d(pt.X, pt.Y, pt.Z);
						int indexInVertexArray = CheckPointForDuplicate(vertexArray, newPt);
						faceArray.Add(indexInVertexArray);
					}
				}

				using (SubDMesh subDMesh = new SubDMesh())
				{
					subDMesh.SetSubDMesh(vertexArray, faceArray, 0);
					// The whole mesh takes the first face's color and its alpha as transparency,
					// white when there are no faces.
					System.Drawing.Color color = mesh.Faces.Any() ? mesh.Faces.First().Color : System.Drawing.Color.White;
					subDMesh.Color = Color.FromColor(color);
					subDMesh.Transparency = new Transparency(color.A);

					try
					{
						using (Solid3d solid = subDMesh.ConvertToSolid(false, true))
						{
							solid.Transparency = new Transparency(color.A);
							modelSpace.AppendEntity(solid);
							transaction.AddNewlyCreatedDBObject(solid, true);
						}
					}
					catch
					{
						modelSpace.AppendEntity(subDMesh);
						transaction.AddNewlyCreatedDBObject(subDMesh, true);
					}
				}
			}
		}

		/// <summary>
		/// Returns the index of a point within 1e-6 of the given one, or appends the point and
		/// returns its new index; with vertices (0,0,0) and (1,0,0), the point (1,0,0.0000001)
		/// returns 1. The scan is linear, so a mesh costs quadratic time in its vertex count.
		/// </summary>
		private int CheckPointForDuplicate(Point3dCollection vertexArray, Point3d point)
		{
			const double tolerance = 1e-6;
			int vertexCount = vertexArray.Count;
			for (int i = 0; i < vertexCount; ++i)
			{
				if (vertexArray[i].DistanceTo(point) < tolerance)
				{
					return i;
				}
			}
			vertexArray.Add(point);
			return vertexCount;
		}

		private void TryCreateFacesInBlock(Transaction transaction, BlockTable blockTable,
										   BlockTableRecord modelSpace, Mesh mesh)
		{
			// One anonymous block per mesh holds its faces; model space gets only a reference to
			// it.
			BlockTableRecord blockTableRecord = new BlockTableRecord() { Name = "*U" };
			blockTable.UpgradeOpen();
			ObjectId blockId = blockTable.Add(blockTableRecord);
			// Downgraded again, so that the next mesh can upgrade the table once more.
			blockTable.DowngradeOpen();
			transaction.AddNewlyCreatedDBObject(blockTableRecord, true);

			foreach (PLATIUM.GeometryModel.Geometry.Face face in mesh.Faces)
			{
				var points = new List<Point3d>();
				for (int i = 0; i < face.Indices.Count; ++i)
				{
					Point3D pt = mesh.Vertices[face.Indices[i]];
					Point3d newPt = new Point3d(pt.X, pt.Y, pt.Z);
					points.Add(newPt);
				}

				Entity entity;
				// Faces of three or four points become 3DFACE entities; any other count, including
				// fewer than three, goes to a single-face SubDMesh.
				if (points.Count == 3 || points.Count == 4)
				{
					entity = CreateFace(points);
				}
				else
				{
					entity = CreateSubMesh(points);
				}
				entity.Color = Color.FromColor(face.Color);
				// ByBlock makes every face take the transparency set on the block reference below.
				entity.Transparency = new Transparency(TransparencyMethod.ByBlock);
				blockTableRecord.AppendEntity(entity);
				transaction.AddNewlyCreatedDBObject(entity, true);
				entity.Dispose();
			}

			BlockReference blockReference = new BlockReference(Point3d.Origin, blockId);
			if (mesh.Faces.Any())
			{
				blockReference.Transparency = new Transparency(mesh.Faces.First().Color.A);
			}
			modelSpace.AppendEntity(blockReference);
			transaction.AddNewlyCreatedDBObject(blockReference, true);
		}

		/// <summary>
		/// Creates face entity (up to 4 vertices).
		/// </summary>
		/// <param name="points">Collection of points to create solid.</param>
		private Autodesk.AutoCAD.DatabaseServices.Face CreateFace(IList<Point3d> points)
		{
			// The true flags mark each edge visible.
			if (points.Count == 3)
			{
				return new Autodesk.AutoCAD.DatabaseServices.Face(points[0], points[1], points[2], true, true, true, true);
			}
			if (points.Count == 4)
			{
				return new Autodesk.AutoCAD.DatabaseServices.Face(points[0], points[1], points[2], points[3], true, true, true, true);
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Creates subdmesh from vertices collection of any size.
		/// </summary>
		/// <param name="points">Collection of points to create solid.</param>
		private SubDMesh CreateSubMesh(ICollection<Point3d> points)
		{
			using (Point3dCollection vertexArray = new Point3dCollection(points.ToArray()))
			{
				int numPts = vertexArray.Count;

				// The face list is the count followed by 0..n-1, so five points give 5,0,1,2,3,4.
				Int32Collection faceArray = new Int32Collection(numPts + 1) { numPts };
				for (int i = 0; i < numPts; ++i)
				{
					faceArray.Add(i);
				}

				SubDMesh subDMesh = new SubDMesh();
				subDMesh.SetSubDMesh(vertexArray, faceArray, 0);

				return subDMesh;
			}
		}
	}
}
