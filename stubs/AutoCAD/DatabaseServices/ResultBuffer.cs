// Stands in for the host's LISP values: typed values and result buffers.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode) : this(typeCode, null)
        {
        }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString() => "(" + TypeCode + "," + Value + ")";
    }

    public partial class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> _Values = new List<TypedValue>();

        public ResultBuffer()
        {
        }

        public ResultBuffer(params TypedValue[] values)
        {
            _Values.AddRange(values);
        }

        public void Add(TypedValue value)
        {
            _Values.Add(value);
        }

        public TypedValue[] AsArray() => _Values.ToArray();

        public IEnumerator GetEnumerator() => _Values.GetEnumerator();

        /// <summary>
        /// The stub's Dispose does nothing, unlike AutoCAD's, which frees the unmanaged buffer that
        /// holds the values.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>Turns what a LISP function returned into LISP values, as the host does.</summary>
        public static ResultBuffer FromLisp(object result)
        {
            switch (result)
            {
                case null:
                    return null;
                case ResultBuffer rb:
                    return rb;
                case TypedValue tv:
                    return new ResultBuffer(tv);
                case bool b:
                    return new ResultBuffer(new TypedValue(b ? (int)LispDataType.T_atom : (int)LispDataType.Nil));
                case string s:
                    return new ResultBuffer(new TypedValue((int)LispDataType.Text, s));
                case short i16:
                    return new ResultBuffer(new TypedValue((int)LispDataType.Int16, i16));
                case int i:
                    return new ResultBuffer(new TypedValue((int)LispDataType.Int32, i));
                case double d:
                    return new ResultBuffer(new TypedValue((int)LispDataType.Double, d));
                case ObjectId id:
                    return new ResultBuffer(new TypedValue((int)LispDataType.ObjectId, id));
                default:
                    throw new ArgumentException("no LISP value for " + result.GetType().Name);
            }
        }
    }
}
