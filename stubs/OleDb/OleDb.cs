// Stand-in for System.Data.OleDb and Jet off Windows, where Mono's OleDb throws on every call.
// Compiled into the programs that read Data.mdb; it hands every call on to Mono.Data.Sqlite, so
// Data.mdb is an SQLite file here. Only the members the programs call are present.
using System.Data;
using System.Globalization;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Sqlite;

        static OleDbConnection()
        {
            SqliteFunction.RegisterFunction(typeof(AccessFormat));
        }

        /// <summary>
        /// Takes a Jet connection string as the programs write it and opens its Data Source,
        /// |DataDirectory| and backslashes included.
        /// </summary>
        public OleDbConnection(string ConnectionString)
        {
            string File = "";
            foreach (string Part in ConnectionString.Split(';'))
            {
                string[] Pair = Part.Split(new char[] { '=' }, 2);
                if (Pair.Length == 2 && Pair[0].Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    File = Pair[1].Trim();
            }
            string DataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            File = File.Replace("|DataDirectory|", DataDirectory).Replace('\\', '/');
            Sqlite = new SqliteConnection("Data Source=" + File);
        }

        public void Open() { Sqlite.Open(); }
        public void Close() { Sqlite.Close(); }
        public void Dispose() { Sqlite.Dispose(); }
    }

    public class OleDbCommand : IDisposable
    {
        internal readonly SqliteCommand Sqlite;
        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbCommand(string CommandText, OleDbConnection Connection)
        {
            Sqlite = new SqliteCommand(CommandText, Connection.Sqlite);
            Parameters = new OleDbParameterCollection(Sqlite);
        }

        public int ExecuteNonQuery() { return Sqlite.ExecuteNonQuery(); }
        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(Sqlite.ExecuteReader()); }

        /// <summary>Whole numbers come back as Int32, as Jet gives COUNT(*).</summary>
        public object ExecuteScalar()
        {
            object Value = Sqlite.ExecuteScalar();
            return Value is long ? (object)Convert.ToInt32(Value) : Value;
        }

        public void Dispose() { Sqlite.Dispose(); }
    }

    /// <summary>Parameters bind by position, as OleDb's '?' do; their names are not used.</summary>
    public class OleDbParameterCollection
    {
        private readonly SqliteCommand Command;

        internal OleDbParameterCollection(SqliteCommand command) { Command = command; }

        public void AddWithValue(string Name, object Value)
        {
            SqliteParameter Parameter = new SqliteParameter();
            Parameter.Value = Value;
            Command.Parameters.Add(Parameter);
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader Reader;

        internal OleDbDataReader(SqliteDataReader reader) { Reader = reader; }

        public bool Read() { return Reader.Read(); }
        public object this[int i] { get { return Reader[i]; } }
    }

    public class OleDbDataAdapter : IDisposable
    {
        public OleDbCommand SelectCommand { get; private set; }

        public OleDbDataAdapter(string SelectCommandText, OleDbConnection Connection)
        {
            SelectCommand = new OleDbCommand(SelectCommandText, Connection);
        }

        public int Fill(DataSet DataSet, string SrcTable)
        {
            using (SqliteDataAdapter Adapter = new SqliteDataAdapter(SelectCommand.Sqlite))
                return Adapter.Fill(DataSet, SrcTable);
        }

        public void Dispose() { SelectCommand.Dispose(); }
    }

    /// <summary>
    /// Access's Format(date, pattern) for the patterns the programs use. Letters are read
    /// case-blind: yyyy year, mm month (minutes right after hh), dd day, hh hour 00-23, ss second.
    /// As Jet does, "/" and ":" write the current culture's date and time separators.
    /// </summary>
    [SqliteFunction(Name = "Format", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class AccessFormat : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] is DBNull)
                return null;
            DateTime Date = args[0] is DateTime ? (DateTime)args[0] : DateTime.Parse(Convert.ToString(args[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            return Date.ToString(NetPattern(Convert.ToString(args[1])), CultureInfo.CurrentCulture);
        }

        public static string NetPattern(string Access)
        {
            string Pattern = Access.ToLowerInvariant();
            StringBuilder Net = new StringBuilder();
            bool AfterHour = false;
            for (int i = 0; i < Pattern.Length; )
            {
                string Token = Pattern.Substring(i, Math.Min(2, Pattern.Length - i));
                if (Pattern.Substring(i).StartsWith("yyyy")) { Net.Append("yyyy"); i += 4; continue; }
                if (Token == "mm") { Net.Append(AfterHour ? "mm" : "MM"); AfterHour = false; }
                else if (Token == "hh") { Net.Append("HH"); AfterHour = true; }
                else if (Token == "dd" || Token == "ss") Net.Append(Token);
                else { Net.Append(Pattern[i] == '/' || Pattern[i] == ':' ? "" : "\\").Append(Pattern[i]); i++; continue; }
                i += 2;
            }
            return Net.ToString();
        }
    }
}
