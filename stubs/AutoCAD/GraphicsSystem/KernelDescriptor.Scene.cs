// Stands in for the host's description of the graphics a device needs.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public partial class KernelDescriptor
    {
        public IList<UniqueString> Requirements { get; } = new List<UniqueString>();

        public void addRequirement(UniqueString requirement)
        {
            Requirements.Add(requirement);
        }
    }
}
