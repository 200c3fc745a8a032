// Part of the small working replacement of the Windows Search index: the System.Data.OleDb types
// that ClipShow and ClipShow2 use to query it. The command's SQL is run by SearchIndex over the
// indexed folders. (Mono's own System.Data.OleDb must never be constructed: its finalizer ends
// the process, so these projects reference this assembly instead of System.Data.)
using System.Collections.Generic;
using Microsoft.Search.Interop;

namespace System.Data.OleDb
{
    /// <summary>A connection to the index; the connection string names its provider, this one.</summary>
    public class OleDbConnection
    {
        public OleDbConnection(string connectionString)
        {
        }

        public void Open()
        {
        }

        /// <summary>The index holds nothing open for a connection, so there is nothing to release.</summary>
        public void Close()
        {
        }
    }

    public class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }

        public string CommandText { get; set; }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(SearchIndex.Run(CommandText));
        }
    }

    /// <summary>The rows of one query; a missing value is DBNull.Value, as OLE DB gives it.</summary>
    public class OleDbDataReader
    {
        private readonly List<object[]> _rows;
        private int _row = -1;

        internal OleDbDataReader(List<object[]> rows)
        {
            _rows = rows;
        }

        public bool Read()
        {
            _row++;
            return _row < _rows.Count;
        }

        public object GetValue(int ordinal)
        {
            return _rows[_row][ordinal];
        }

        public string GetString(int ordinal)
        {
            return (string)GetValue(ordinal);
        }

        public void Close()
        {
            _rows.Clear();
        }
    }
}
