// Stands in for the platform's access to the drawing's named dictionaries.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Cpl_Net
{
    public static partial class Main
    {
        private static readonly ConditionalWeakTable<Database, DataItem> _Dictionaries = new ConditionalWeakTable<Database, DataItem>();

        /// <summary>The named dictionaries of the working drawing, as a tree.</summary>
        internal static DataItem DrawingDictionaries()
        {
            Database db = HostApplicationServices.WorkingDatabase;
            return db == null ? new DataItem() : _Dictionaries.GetValue(db, _ => new DataItem());
        }

        /// <summary>The entry names of the drawing dictionary under the path.</summary>
        public static List<string> dictDir(object path)
        {
            var names = new List<string>();
            DataItem dict = DrawingDictionaries().Find(path);
            if (dict != null)
            {
                foreach (var child in dict.Children)
                {
                    names.Add(System.Convert.ToString(child.Key));
                }
            }
            return names;
        }
    }
}
