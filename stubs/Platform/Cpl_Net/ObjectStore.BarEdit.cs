// Stands in for the platform's objects that are no drawing entities (edit objects, stored definitions): new ids, and their data kept where the data pointers find it.
using System.Threading;

namespace Cpl_Net
{
    public static partial class ObjectStore
    {
        private static long _NextId = 0x40000000;

        /// <summary>The object's live data tree: the platform's data of the object (Main.ObjectData), as every data pointer on it reaches it.</summary>
        public static DataItem Data(Ename id) => Main.ObjectData(id);

        /// <summary>The platform's record of a drawing entity (its TYPE, NAME, object data): the same live tree.</summary>
        public static DataItem Entity(Ename id) => Main.ObjectData(id);

        /// <summary>Whether the object has any data.</summary>
        public static bool HasData(Ename id) => !Ename.isNullOrEmpty(id) && !Main.ObjectData(id).isEmpty();

        /// <summary>A new platform object (not an entity of the drawing) with a copy of the data.</summary>
        public static Ename Create(DataItem data)
        {
            var id = new Ename(Interlocked.Increment(ref _NextId));
            Replace(id, data);
            return id;
        }

        /// <summary>Replaces the object's data by a copy of the given tree.</summary>
        public static void Replace(Ename id, DataItem data)
        {
            DataItem target = Main.ObjectData(id);
            target.remove(new object[0]);
            if (data != null)
            {
                target.set(new object[0], data);
            }
        }
    }
}
