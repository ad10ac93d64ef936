// Stands in for the platform's mapping of a building project for the IFC export.
using System;
using System.Collections.Generic;
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.AthProject.Model;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>
        /// Maps the project's items for the IFC export: the project's name under *IFC_PROJECT* and
        /// each item (number, name, type, parent, attributes, its drawing object with the object's colour)
        /// under *IFC_OBJECTS*.
        /// </summary>
        public static void ifc_export_map(Ename projectId)
        {
            var project = new Project(projectId, true);
            cfgSet(new object[] { "*IFC_PROJECT*", "NAME" }, project.Name);
            foreach (Item item in project.GetTreeItems<Item>(true))
            {
                object[] key = { "*IFC_OBJECTS*", item.Number };
                cfgSet(new object[] { key, "NAME" }, item.Name);
                cfgSet(new object[] { key, "TYPE" }, item.Type);
                cfgSet(new object[] { key, "PARENT" }, item.Parent?.Number);
                cfgSet(new object[] { key, "ATTR" }, item.Attributes);
                Entity entity = DrawingObject(item.Entity);
                if (entity != null)
                {
                    cfgSet(new object[] { key, "SOLIDS", 0, "ENAME" }, item.Entity);
                    cfgSet(new object[] { key, "SOLIDS", 0, "COLOR", "R" }, (int)entity.Color.Red);
                    cfgSet(new object[] { key, "SOLIDS", 0, "COLOR", "G" }, (int)entity.Color.Green);
                    cfgSet(new object[] { key, "SOLIDS", 0, "COLOR", "B" }, (int)entity.Color.Blue);
                }
            }
        }

        /// <summary>The drawing object of the name, or null when there is none.</summary>
        private static Entity DrawingObject(Ename name)
        {
            if (Ename.isNullOrEmpty(name))
            {
                return null;
            }
            var id = new ObjectId(new IntPtr(name.e0));
            if (!id.IsValid || id.IsErased)
            {
                return null;
            }
            using (Transaction transaction = id.Database.TransactionManager.StartOpenCloseTransaction())
            {
                return transaction.GetObject(id, OpenMode.ForRead) as Entity;
            }
        }
    }
}
