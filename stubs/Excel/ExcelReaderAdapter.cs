// Stand-in for the Excel reader 2.x API (namespace Excel): wraps an ExcelDataReader 3.6.0 reader and keeps the 2.x conversion rules.
using System;
using System.Data;
using System.Globalization;

namespace Excel
{
    internal class ExcelReaderAdapter : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader m_reader;

        public ExcelReaderAdapter(ExcelDataReader.IExcelDataReader reader)
        {
            m_reader = reader;
        }

        public string Name { get { return m_reader.Name; } }

        // The column count of the whole sheet, as 2.x gave it.
        public int FieldCount { get { return m_reader.FieldCount; } }

        public bool Read() { return m_reader.Read(); }

        public bool NextResult() { return m_reader.NextResult(); }

        public bool IsDBNull(int i)
        {
            return i >= m_reader.FieldCount || m_reader.IsDBNull(i);
        }

        // 2.x: a blank cell reads as null, anything else as its text.
        public string GetString(int i)
        {
            if (IsDBNull(i))
            {
                return null;
            }
            return Convert.ToString(m_reader.GetValue(i), CultureInfo.InvariantCulture);
        }

        public int GetInt32(int i) { string s = GetString(i); return s == null ? int.MinValue : int.Parse(s, CultureInfo.InvariantCulture); }

        public long GetInt64(int i) { string s = GetString(i); return s == null ? long.MinValue : long.Parse(s, CultureInfo.InvariantCulture); }

        public double GetDouble(int i) { string s = GetString(i); return s == null ? double.MinValue : double.Parse(s, CultureInfo.InvariantCulture); }

        public float GetFloat(int i) { string s = GetString(i); return s == null ? float.MinValue : float.Parse(s, CultureInfo.InvariantCulture); }

        public bool GetBoolean(int i) { string s = GetString(i); return s != null && bool.Parse(s); }

        public object GetValue(int i) { return m_reader.GetValue(i); }

        public void Dispose() { m_reader.Dispose(); }

        public void Close() { m_reader.Close(); }

        public int Depth { get { return m_reader.Depth; } }
        public bool IsClosed { get { return m_reader.IsClosed; } }
        public int RecordsAffected { get { return m_reader.RecordsAffected; } }
        public object this[int i] { get { return GetValue(i); } }
        public object this[string name] { get { return m_reader[name]; } }
        public DataTable GetSchemaTable() { return m_reader.GetSchemaTable(); }
        public byte GetByte(int i) { return m_reader.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return m_reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
        public char GetChar(int i) { return m_reader.GetChar(i); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return m_reader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
        public IDataReader GetData(int i) { return m_reader.GetData(i); }
        public string GetDataTypeName(int i) { return m_reader.GetDataTypeName(i); }
        public DateTime GetDateTime(int i) { return m_reader.GetDateTime(i); }
        public decimal GetDecimal(int i) { return m_reader.GetDecimal(i); }
        public Type GetFieldType(int i) { return m_reader.GetFieldType(i); }
        public Guid GetGuid(int i) { return m_reader.GetGuid(i); }
        public short GetInt16(int i) { return m_reader.GetInt16(i); }
        public string GetName(int i) { return m_reader.GetName(i); }
        public int GetOrdinal(string name) { return m_reader.GetOrdinal(name); }
        public int GetValues(object[] values) { return m_reader.GetValues(values); }
    }
}
