using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Cpl_Net;

namespace NetCommands.Utilities
{
    /// <summary>
    /// Puts the given entities on a locked layer for the time of a selection prompt, so that the
    /// selection filters (which reject that layer) leave them out. The layer is created if needed.
    /// Nothing is undone here: the caller aborts the transaction to give the entities their layer back.
    /// </summary>
    public class EntityLock : IDisposable
    {
        public EntityLock(Document doc, Transaction tr, ICollection<Ename> entities, string layerName)
        {
            if (entities == null || entities.Count == 0)
                return;
            LayerTable layers = (LayerTable)tr.GetObject(doc.Database.LayerTableId, OpenMode.ForWrite);
            LayerTableRecord layer;
            if (layers.Has(layerName))
            {
                layer = (LayerTableRecord)tr.GetObject(layers[layerName], OpenMode.ForWrite);
            }
            else
            {
                layer = new LayerTableRecord();
                layer.Name = layerName;
                layers.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
            }
            layer.IsLocked = true;
            foreach (Ename e in entities)
            {
                ObjectId id = ACADScene.ToObjectId(e);
                if (id.IsNull || id.IsErased)
                    continue;
                Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                if (ent != null)
                    ent.Layer = layerName;
            }
        }

        public void Dispose()
        {
        }
    }
}
