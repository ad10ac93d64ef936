// Stands in for the platform's reading of a record from the drawing's dictionaries.
namespace Cpl_Net
{
    public static partial class Main
    {
        /// <summary>The object stored at the dictionary path; false when there is none.</summary>
        public static bool dictXRec(ref Ename ename, string[] path, bool create)
        {
            DataItem entry = DrawingDictionaries().Find(path);
            if (entry == null || entry.Value == null)
            {
                return false;
            }
            ename = entry.Value is Ename e ? new Ename(e.e0) : new Ename(System.Convert.ToInt64(entry.Value));
            return true;
        }
    }
}
