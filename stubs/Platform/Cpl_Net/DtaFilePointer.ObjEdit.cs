// Stands in for the platform's data pointer opened on a drawing object with a parameter set.
namespace Cpl_Net
{
    public partial class DtaFilePointer
    {
        /// <summary>Opens the data of the entity; the parameter set is not needed here.</summary>
        public static DtaFilePointer open(DtaType type, int mode, Ename ename, object parm)
        {
            return open(type, mode, (object)ename);
        }
    }
}
