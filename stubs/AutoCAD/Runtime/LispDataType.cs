// Stands in for the host's type codes of LISP values.
namespace Autodesk.AutoCAD.Runtime
{
    public enum LispDataType : short
    {
        None = 5000,
        Double = 5001,
        Point2d = 5002,
        Int16 = 5003,
        Angle = 5004,
        Text = 5005,
        ObjectId = 5006,
        SelectionSet = 5007,
        Orientation = 5008,
        Point3d = 5009,
        Int32 = 5010,
        Void = 5014,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        DxfCode0 = 5020,
        T_atom = 5021,
    }
}
