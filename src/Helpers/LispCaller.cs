using Autodesk.AutoCAD.DatabaseServices;

namespace RalvoNor.Helpers
{
    /// <summary>
    /// Calls a LISP function through the host: the first value of the buffer is the function name,
    /// the rest its arguments. rc is 5100 (RTNORM) when the call succeeded, -5001 (RTERROR) when not.
    /// </summary>
    internal static class LispCaller
    {
        internal static ResultBuffer InvokeLisp(ResultBuffer args, ref int rc)
        {
            try
            {
                ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(args);
                rc = (int)Cpl_Net.RTYPE.RTNORM;
                return result;
            }
            catch (System.Exception)
            {
                rc = -5001;
                return null;
            }
        }
    }
}
