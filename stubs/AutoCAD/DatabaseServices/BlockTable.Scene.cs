// Stands in for the host's block table; an entry named "*U" gets the next free anonymous name.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockTable : SymbolTable
    {
        protected override string UniqueName(string name)
        {
            if (!string.Equals(name, "*U", System.StringComparison.OrdinalIgnoreCase))
            {
                return name;
            }
            int n = 1;
            while (Has("*U" + n))
            {
                n++;
            }
            return "*U" + n;
        }
    }
}
