// Stands in for the IFC toolkit's model interface: creates entities in the model.
using System;

namespace Xbim.XbimExtensions
{
    public interface IModel
    {
        T New<T>(Action<T> init) where T : PersistIfcEntity, new();
    }
}
