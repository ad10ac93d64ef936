/*
 * Builds anonymous blocks in the current drawing: an empty one, or one holding a single reference
 * to a source block at the origin with scale factors, so inserting it shows the source scaled.
 * Overloads without a Transaction open one on the current document's database and commit it; those
 * taking a Transaction and Database leave committing to the caller. Scale comes as three factors,
 * as one uniform factor, or from converting between two units.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace RalvoNor.Helpers
{
    internal static class BlockHelper
    {

        internal static string CreateScaledBlock(string sourceBlockName, Cpl_Net.lUnit fromUnit, Cpl_Net.lUnit toUnit)
        {
            Database db = Application.DocumentManager.CurrentDocument.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {

                double scale = 1.0;
                // Starts from 1.0 and lets the conversion rewrite it by reference, so the result
                // is the factor from fromUnit to toUnit, used for all three axes.
                Cpl_Net.Main.acad_unit_cv(ref scale, fromUnit, toUnit);
                var blockName = CreateScaledBlock(GetBlockByName(sourceBlockName, transaction, db).Id, scale, transaction, db);
                transaction.Commit();
                return blockName;

            }
        }

        internal static string CreateScaledBlock(ObjectId sourceBlockId, Cpl_Net.lUnit fromUnit, Cpl_Net.lUnit toUnit)
        {
            Database db = Application.DocumentManager.CurrentDocument.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {

                double scale = 1.0;
                Cpl_Net.Main.acad_unit_cv(ref scale, fromUnit, toUnit);
                var blockName = CreateScaledBlock(sourceBlockId, scale, transaction, db);
                transaction.Commit();
                return blockName;

            }
        }

        internal static string CreateScaledBlock(string blockName, double scaleX, double scaleY, double scaleZ)
        {
            Database db = Application.DocumentManager.CurrentDocument.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {

                var scaledBlockName = CreateScaledBlock(GetBlockByName(blockName, transaction, db).Id, scaleX, scaleY, scaleZ, transaction, db);
                transaction.Commit();
                return scaledBlockName;

            }
        }

        internal static string CreateScaledBlock(ObjectId sourceBlockId, double scaleX, double scaleY, double scaleZ, Transaction transaction, Database db)
        {

            // The block is already added here, so its Name is the name the database generated from
            // "*U", and that is what is returned.
            var newBlock = CreateUnnamedBlock(transaction, db);
            var blockName = newBlock.Name;

            var blockRef = new BlockReference(Autodesk.AutoCAD.Geometry.Point3d.Origin, sourceBlockId);
            blockRef.ScaleFactors = new Scale3d(scaleX, scaleY, scaleZ);

            // CreateUnnamedBlock hands back the record open for read, so it must be upgraded
            // before an entity can be appended.
            newBlock.UpgradeOpen();
            newBlock.AppendEntity(blockRef);
            transaction.AddNewlyCreatedDBObject(blockRef, true);

            blockRef.DowngradeOpen();
            newBlock.DowngradeOpen();

            return blockName;
        }

        internal static string CreateScaledBlock(ObjectId sourceBlockId, double scale, Transaction transaction, Database db)
        {
            return CreateScaledBlock(sourceBlockId, scale, scale, scale, transaction, db);
        }


        internal static (Cpl_Net.Ename, string) CreateUnnamedBlock()
        {
            Database db = Application.DocumentManager.CurrentDocument.Database;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                var block = CreateUnnamedBlock(transaction, db);
                // The record is closed by the commit, so its id and name are read before.
                var result = (NetCommands.ACADScene.ToEname(block.Id), block.Name);
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Adds an empty anonymous block record and registers it with the transaction, so it is
        /// kept on commit and dropped on abort; the record is returned open for read, and callers
        /// must upgrade it before appending.
        /// </summary>
        internal static BlockTableRecord CreateUnnamedBlock(Transaction transaction, Database db)
        {

            BlockTableRecord newBlock = new BlockTableRecord();
            newBlock.Name = "*U";


            BlockTable blockTable = transaction.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as BlockTable;
            blockTable.Add(newBlock);

            blockTable.DowngradeOpen();
            transaction.AddNewlyCreatedDBObject(newBlock, true);

            newBlock.DowngradeOpen();

            return newBlock;
        }

        /// <summary>
        /// Has no check of its own for a name that isn't in the block table; the result is opened
        /// for read only.
        /// </summary>
        internal static BlockTableRecord GetBlockByName(string name, Transaction transaction, Database db)
        {
            BlockTable blockTable = transaction.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as BlockTable;
            var id = blockTable[name];
            return transaction.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as BlockTableRecord;


        }
    }
}
