// Stand-in for IBM.Data.DB2.iSeries, the client of A+ on IBM i (DB2 for i), which can't be had here.
// Each call is handed on to MariaDB through MySqlConnector: an A+ library is a MariaDB database of the same name.
using System.Data;
using MySqlConnector;

namespace IBM.Data.DB2.iSeries
{
    public class iDB2Connection
    {
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public string ConnectionString
        {
            set { Inner.ConnectionString = value; }
        }

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();
    }

    public class iDB2Command
    {
        private readonly MySqlCommand inner;

        public iDB2Command(string commandText, iDB2Connection connection)
        {
            inner = new MySqlCommand(commandText, connection.Inner);
        }

        public CommandType CommandType
        {
            set { inner.CommandType = value; }
        }

        public iDB2Connection Connection
        {
            set { inner.Connection = value.Inner; }
        }

        public MySqlParameterCollection Parameters => inner.Parameters;

        public iDB2DataReader ExecuteReader() => new iDB2DataReader(inner.ExecuteReader());

        public int ExecuteNonQuery() => inner.ExecuteNonQuery();

        public void Dispose() => inner.Dispose();
    }

    public class iDB2DataReader
    {
        private readonly MySqlDataReader inner;

        internal iDB2DataReader(MySqlDataReader inner)
        {
            this.inner = inner;
        }

        public bool Read() => inner.Read();

        public string GetString(int i) => inner.GetString(i);

        public void Close() => inner.Close();
    }
}
