using System;
using System.Collections.Generic;
using System.Data;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Reads a list of atomic items as a one-column table named "Value".
    /// </summary>
    public class GenericListDataReader<T> : IDataReader
    {
        /// <summary>
        /// Backed by one enumerator, so the reader is forward-only and makes a single pass.
        /// </summary>
        private readonly IEnumerator<T> enumerator;
        private bool isClosed;

        public GenericListDataReader(IEnumerable<T> list)
        {
            enumerator = list.GetEnumerator();
        }

        public bool Read()
        {
            // After Close, Read returns false without advancing.
            return !isClosed && enumerator.MoveNext();
        }

        public int FieldCount { get { return 1; } }

        /// <summary>
        /// Null items surface as DBNull.Value, as IDataReader consumers expect.
        /// </summary>
        public object GetValue(int i) { return (object)enumerator.Current ?? DBNull.Value; }

        public string GetName(int i) { return "Value"; }

        /// <summary>
        /// Nullable types report their underlying type, e.g. int? reports Int32.
        /// </summary>
        public Type GetFieldType(int i) { return Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T); }

        public string GetDataTypeName(int i) { return GetFieldType(i).Name; }

        public int GetOrdinal(string name) { return 0; }

        /// <summary>
        /// Only the first slot is filled, so values needs a length of at least 1.
        /// </summary>
        public int GetValues(object[] values)
        {
            values[0] = GetValue(0);
            return 1;
        }

        public bool IsDBNull(int i) { return enumerator.Current == null; }

        public object this[int i] { get { return GetValue(i); } }

        /// <summary>
        /// With one column, every name resolves to that column.
        /// </summary>
        public object this[string name] { get { return GetValue(0); } }

        /// <summary>
        /// Typed getters convert the current value, so check IsDBNull first for null items.
        /// </summary>
        public bool GetBoolean(int i) { return Convert.ToBoolean(GetValue(i)); }

        public byte GetByte(int i) { return Convert.ToByte(GetValue(i)); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }

        public char GetChar(int i) { return Convert.ToChar(GetValue(i)); }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }

        public IDataReader GetData(int i) { throw new NotSupportedException(); }

        public DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i)); }

        public decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i)); }

        public double GetDouble(int i) { return Convert.ToDouble(GetValue(i)); }

        public float GetFloat(int i) { return Convert.ToSingle(GetValue(i)); }

        /// <summary>
        /// Unboxed without conversion, so the item must already be a Guid.
        /// </summary>
        public Guid GetGuid(int i) { return (Guid)GetValue(i); }

        public short GetInt16(int i) { return Convert.ToInt16(GetValue(i)); }

        public int GetInt32(int i) { return Convert.ToInt32(GetValue(i)); }

        public long GetInt64(int i) { return Convert.ToInt64(GetValue(i)); }

        public string GetString(int i) { return Convert.ToString(GetValue(i)); }

        public int Depth { get { return 0; } }

        public bool IsClosed { get { return isClosed; } }

        /// <summary>
        /// -1 marks a read that changed no rows.
        /// </summary>
        public int RecordsAffected { get { return -1; } }

        public DataTable GetSchemaTable() { return null; }

        public bool NextResult() { return false; }

        public void Close() { isClosed = true; }

        public void Dispose() { Close(); }
    }

    public static class GenericListDataReaderExtensions
    {
        public static GenericListDataReader<T> GetDataReader<T>(this IEnumerable<T> list)
        {
            return new GenericListDataReader<T>(list);
        }
    }
}
