// Stands in for the platform's kinds of file the IFC import asks for.
namespace PLATIUM.ViewModels.CommandVMs
{
    public enum FileType
    {
        Ifc = 0,
        Dwg = 1,
        Dwt = 2,
    }
}
