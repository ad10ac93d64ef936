// Stands in for the host's drawing database: objects with ids in memory, transactions over them.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1,
        ForNotify = 2,
    }

    public partial struct ObjectId : IEquatable<ObjectId>
    {
        private readonly long _Id;

        public ObjectId(IntPtr oldId)
        {
            _Id = oldId.ToInt64();
        }

        public static ObjectId Null => new ObjectId(IntPtr.Zero);

        public IntPtr OldIdPtr => new IntPtr(_Id);

        public long OldId => _Id;

        public bool IsNull => _Id == 0;

        public bool IsValid => Database.Lookup(this) != null;

        public bool IsErased => Database.Lookup(this)?.IsErased ?? false;

        public Database Database => Database.Lookup(this)?.Database;

        public bool Equals(ObjectId other) => _Id == other._Id;

        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);

        public override int GetHashCode() => _Id.GetHashCode();

        public static bool operator ==(ObjectId a, ObjectId b) => a._Id == b._Id;

        public static bool operator !=(ObjectId a, ObjectId b) => a._Id != b._Id;

        public override string ToString() => "(" + _Id + ")";
    }

    public partial class DBObject : IDisposable
    {
        public ObjectId ObjectId { get; internal set; }
        public Database Database { get; internal set; }
        public bool IsErased { get; private set; }
        public ObjectId OwnerId { get; set; }

        public void Erase()
        {
            // No check here that the object is open for write, where AutoCAD throws
            // eNotOpenForWrite.
            IsErased = true;
        }

        public void Erase(bool erasing)
        {
            IsErased = erasing;
        }

        public void UpgradeOpen()
        {
            OpenedIn?.Keep(this);
        }

        public void DowngradeOpen()
        {
        }

        public void Dispose()
        {
        }
    }

    public partial class Database : IDisposable
    {
        private static long _NextId = 0x100;
        /// <summary>
        /// One static table holds the objects of every Database in this stub, so ids, and the
        /// handles made from them, never repeat across drawings, whereas AutoCAD numbers handles
        /// per drawing; objects also stay after their Database is disposed.
        /// </summary>
        private static readonly Dictionary<long, DBObject> _Objects = new Dictionary<long, DBObject>();

        public Database(Document document)
        {
            Document = document;
            TransactionManager = new TransactionManager(this);
        }

        public Document Document { get; }

        public TransactionManager TransactionManager { get; }

        /// <summary>Gives the object an id in this database.</summary>
        public ObjectId AddDBObject(DBObject obj)
        {
            if (!obj.ObjectId.IsNull)
            {
                return obj.ObjectId;
            }
            var id = new ObjectId(new IntPtr(++_NextId));
            obj.ObjectId = id;
            obj.Database = this;
            _Objects[id.OldId] = obj;
            return id;
        }

        internal static DBObject Lookup(ObjectId id)
        {
            DBObject obj;
            return _Objects.TryGetValue(id.OldId, out obj) ? obj : null;
        }

        public void Dispose()
        {
        }
    }

    public partial class TransactionManager
    {
        private readonly Database _Database;

        internal TransactionManager(Database database)
        {
            _Database = database;
        }

        public Transaction StartTransaction() => Open(new Transaction(_Database));

        public OpenCloseTransaction StartOpenCloseTransaction() => (OpenCloseTransaction)Open(new OpenCloseTransaction(_Database));

        /// <summary>
        /// Works here without a started transaction, through a throwaway one whose kept state
        /// nothing can abort, whereas AutoCAD throws when no transaction is active.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) => new Transaction(_Database).GetObject(id, mode);
    }

    public partial class Transaction : IDisposable
    {
        private readonly Database _Database;
        private readonly Dictionary<long, DBObject> _Before = new Dictionary<long, DBObject>();
        private readonly List<ObjectId> _Added = new List<ObjectId>();
        private bool _Ended;

        internal Transaction(Database database)
        {
            _Database = database;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);

        /// <summary>The object under the id; opened for write (now or by UpgradeOpen), its state is kept so that an abort can restore it.</summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            DBObject obj = Database.Lookup(id);
            if (obj == null || (obj.IsErased && !openErased))
            {
                throw new InvalidOperationException("eWasErased or invalid id " + id);
            }
            if (mode == OpenMode.ForWrite)
            {
                Keep(obj);
            }
            else
            {
                // Opening for read does not stop later changes in this stub; only UpgradeOpen lets
                // this transaction keep the state before them.
                obj.OpenedIn = this;
            }
            return obj;
        }

        /// <summary>Keeps the state of an object opened for write, once, so that an abort can restore it.</summary>
        internal void Keep(DBObject obj)
        {
            if (!_Ended && !obj.ObjectId.IsNull && !_Before.ContainsKey(obj.ObjectId.OldId) && !_Added.Contains(obj.ObjectId))
            {
                _Before[obj.ObjectId.OldId] = obj.CopyState();
            }
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
            {
                _Added.Add(_Database.AddDBObject(obj));
            }
        }

        public void Commit()
        {
            _Database.TransactionManager.Close(this);
            _Ended = true;
            _Before.Clear();
            _Added.Clear();
        }

        /// <summary>Raised by an abort, after the objects are undone: data kept beside the drawing's objects is taken back by its writer.</summary>
        public event EventHandler Aborted;

        /// <summary>Undoes what was done through this transaction: objects it added go, objects it opened get their state back.</summary>
        public void Abort()
        {
            if (_Ended)
            {
                return;
            }
            _Database.TransactionManager.Close(this);
            _Ended = true;
            foreach (ObjectId id in _Added)
            {
                Database.Forget(id);
            }
            foreach (DBObject state in _Before.Values)
            {
                Database.Restore(state);
            }
            _Before.Clear();
            _Added.Clear();
            Aborted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A transaction ended without Commit is aborted.</summary>
        public void Dispose()
        {
            Abort();
        }
    }
}
