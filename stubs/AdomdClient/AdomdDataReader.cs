// Stand-in for ADOMD.NET's AdomdDataReader: the rows of a DRILLTHROUGH on the stand-in OLAP server, read from the
// table that the server builds.
using System;
using System.Data;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// Unlike ADOMD.NET's AdomdDataReader, which also implements IEnumerable, this one does not, so
    /// a foreach over the reader does not compile against this stub.
    /// </summary>
    public sealed class AdomdDataReader : IDataReader
    {
        private readonly DataTableReader _rows;

        internal AdomdDataReader(DataTable table)
        {
            _rows = table.CreateDataReader();
        }

        public int Depth { get { return _rows.Depth; } }
        public bool IsClosed { get { return _rows.IsClosed; } }
        public int RecordsAffected { get { return _rows.RecordsAffected; } }
        public int FieldCount { get { return _rows.FieldCount; } }
        public object this[int i] { get { return _rows[i]; } }
        public object this[string name] { get { return _rows[name]; } }

        public void Close() { _rows.Close(); }
        public void Dispose() { _rows.Dispose(); }
        public DataTable GetSchemaTable() { return _rows.GetSchemaTable(); }
        public bool NextResult() { return _rows.NextResult(); }
        public bool Read() { return _rows.Read(); }
        public bool GetBoolean(int i) { return _rows.GetBoolean(i); }
        public byte GetByte(int i) { return _rows.GetByte(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) { return _rows.GetBytes(i, fieldOffset, buffer, bufferOffset, length); }
        public char GetChar(int i) { return _rows.GetChar(i); }
        public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) { return _rows.GetChars(i, fieldOffset, buffer, bufferOffset, length); }
        public IDataReader GetData(int i) { return _rows.GetData(i); }
        public string GetDataTypeName(int i) { return _rows.GetDataTypeName(i); }
        public DateTime GetDateTime(int i) { return _rows.GetDateTime(i); }
        public decimal GetDecimal(int i) { return _rows.GetDecimal(i); }
        public double GetDouble(int i) { return _rows.GetDouble(i); }
        public Type GetFieldType(int i) { return _rows.GetFieldType(i); }
        public float GetFloat(int i) { return _rows.GetFloat(i); }
        public Guid GetGuid(int i) { return _rows.GetGuid(i); }
        public short GetInt16(int i) { return _rows.GetInt16(i); }
        public int GetInt32(int i) { return _rows.GetInt32(i); }
        public long GetInt64(int i) { return _rows.GetInt64(i); }
        public string GetName(int i) { return _rows.GetName(i); }
        public int GetOrdinal(string name) { return _rows.GetOrdinal(name); }
        public string GetString(int i) { return _rows.GetString(i); }
        public object GetValue(int i) { return _rows.GetValue(i); }
        public int GetValues(object[] values) { return _rows.GetValues(values); }
        public bool IsDBNull(int i) { return _rows.IsDBNull(i); }
    }
}
