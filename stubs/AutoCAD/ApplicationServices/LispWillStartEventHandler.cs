// Stands in for the host's handler of a starting LISP expression.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void LispWillStartEventHandler(object sender, LispWillStartEventArgs e);
}
