// Stands in for the platform's mapping of a building project for the IFC export.
using System;
using System.Collections.Generic;
using Ath_CSharp.Models.AthProject;
using Ath_CSharp.Models.AthProject.Model;

namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>
        /// Maps the project's items for the IFC export: the project's name under *IFC_PROJECT* and
        /// each item (number, name, type, parent, attributes, its drawing object with its colour)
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
                if (!Ename.isNullOrEmpty(item.Entity))
                {
                    cfgSet(new object[] { key, "SOLIDS", 0, "ENAME" }, item.Entity);
                    cfgSet(new object[] { key, "SOLIDS", 0, "COLOR" }, item.Color);
                }
            }
        }
    }
}
