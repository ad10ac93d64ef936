// Stands in for the platform's named data keys of object data (the assembly editor's).
using Cpl_Net;

namespace NetBase.Model.General
{
    public static partial class DataKeys
    {
        public static readonly DataKey EmptyObj = new DataKey("", "OBJ");
        public static readonly DataKey EmptyType = new DataKey("", "TYPE");
        public static readonly DataKey GenBgr = new DataKey("GEN", "BGR");
        public static readonly DataKey XrEmptyType = new DataKey("XR", "", "TYPE");
        public static readonly DataKey Bgr = new DataKey("BGR");
        public static readonly DataKey Bt = new DataKey("BT");
        public static readonly DataKey Help = new DataKey("HELP");
        public static readonly DataKey Hvc = new DataKey("HVC");
        public static readonly DataKey Len = new DataKey("LEN");
        public static readonly DataKey Mat = new DataKey("MAT");
        public static readonly DataKey Mov = new DataKey("MOV");
        public static readonly DataKey Mtx = new DataKey("MTX");
        public static readonly DataKey Name = new DataKey("NAME");
        public static readonly DataKey Orig = new DataKey("ORIG");
        public static readonly DataKey Parts = new DataKey("PARTS");
        public static readonly DataKey Region = new DataKey("REGION");
        public static readonly DataKey Rot = new DataKey("ROT");
        public static readonly DataKey Scal = new DataKey("SCAL");
        public static readonly DataKey Section = new DataKey("SECTION");
        public static readonly DataKey Stack = new DataKey("STACK");
        public static readonly DataKey Subtract = new DataKey("SUBTRACT");
        public static readonly DataKey Union = new DataKey("UNION");
        public static readonly DataKey V3D = new DataKey("V3D");
        public static readonly DataKey View = new DataKey("VIEW");
        public static readonly DataKey Xmir = new DataKey("XMIR");
    }
}
