// Stands in for the XmlForm framework's data access proxy and its remoting data server (SQL Server behind a
// remoting server), neither of which can be had: a small working replacement over a MariaDB server on this
// machine (stubs/start-db.sh). The local server and the sa login come from the appSettings; a remote url
// tcp://HOST:PORT names another MariaDB server reached with the same login.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace XmlForm.DataAccessProxy
{
	public class DataAccess
	{
		public static string Url = "";
		// "" is the local server, else HOST:PORT
		internal readonly string Server;

		public DataAccess() : this(Url)
		{
		}

		public DataAccess(string url)
		{
			Server = url == null ? "" : url.Replace("tcp://", "").Trim('/');
		}

		private MySqlConnection Open(string DatabaseName, string Password)
		{
			string host = ConfigurationManager.AppSettings["Server"];
			string port = ConfigurationManager.AppSettings["Port"];
			if (Server != "")
			{
				host = Server.Substring(0, Server.LastIndexOf(':'));
				port = Server.Substring(Server.LastIndexOf(':') + 1);
			}
			MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder();
			b.Server = host;
			b.Port = uint.Parse(port);
			b.UserID = ConfigurationManager.AppSettings["User"];
			b.Password = Password ?? ConfigurationManager.AppSettings["Password"];
			b.Database = DatabaseName ?? "";
			b.CharacterSet = "utf8mb4";
			MySqlConnection c = new MySqlConnection(b.ConnectionString);
			c.Open();
			return c;
		}

		// The two T-SQL forms the callers send that MariaDB lacks: select top N, and [name].
		private static MySqlCommand Command(MySqlConnection c, string Sql, object[] Values)
		{
			Sql = Regex.Replace(Sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1",
				RegexOptions.IgnoreCase | RegexOptions.Singleline);
			MySqlCommand cmd = new MySqlCommand(Regex.Replace(Sql, @"\[(\w+)\]", "`$1`"), c);
			for (int i = 0; i < Values.Length; i++)
				cmd.Parameters.AddWithValue("@p" + i, Values[i]);
			return cmd;
		}

		private string SessionDatabase(string HostName)
		{
			object db = User.Sessions[Server + "|" + HostName];
			if (db == null)
				throw new InvalidOperationException(HostName + " 未登录数据服务器");
			return (string)db;
		}

		public int TestDatabaseConnect(string DatabaseName)
		{
			try
			{
				using (Open(DatabaseName, null))
					return 1;
			}
			catch
			{
				return 0;
			}
		}

		public object GetDBFieldValue(string DatabaseName, string Sql, params object[] Values)
		{
			using (MySqlConnection c = Open(DatabaseName, null))
			{
				object o = Command(c, Sql, Values).ExecuteScalar();
				return o is DBNull ? null : o;
			}
		}

		public bool ExecSQL(string DatabaseName, string Sql, params object[] Values)
		{
			using (MySqlConnection c = Open(DatabaseName, null))
				Command(c, Sql, Values).ExecuteNonQuery();
			return true;
		}

		public DataSet DataSetDirectLoad(string HostName, string DatabaseName, string TableName, string Sql, params object[] Values)
		{
			DataSet ds = new DataSet();
			using (MySqlConnection c = Open(DatabaseName, null))
				new MySqlDataAdapter(Command(c, Sql, Values)).Fill(ds, TableName);
			return ds;
		}

		// Writes ds.Tables[TableName] and the tables its relations make children, by the database's primary
		// keys, in one transaction: deletes children first, then adds and changes parents first.
		public void DataSetDirectSave(string HostName, string DatabaseName, DataSet ds, string TableName)
		{
			List<DataTable> tables = new List<DataTable>();
			tables.Add(ds.Tables[TableName]);
			foreach (DataRelation r in ds.Tables[TableName].ChildRelations)
				tables.Add(r.ChildTable);
			using (MySqlConnection c = Open(DatabaseName, null))
			using (MySqlTransaction tx = c.BeginTransaction())
			{
				List<MySqlDataAdapter> adapters = tables.ConvertAll(t => Adapter(c, tx, t.TableName));
				for (int i = tables.Count - 1; i >= 0; i--)
					adapters[i].Update(tables[i].Select(null, null, DataViewRowState.Deleted));
				for (int i = 0; i < tables.Count; i++)
					adapters[i].Update(tables[i].Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent));
				tx.Commit();
			}
		}

		private static MySqlDataAdapter Adapter(MySqlConnection c, MySqlTransaction tx, string TableName)
		{
			MySqlDataAdapter a = new MySqlDataAdapter("select * from `" + TableName + "`", c);
			a.SelectCommand.Transaction = tx;
			MySqlCommandBuilder b = new MySqlCommandBuilder(a);
			b.ConflictOption = ConflictOption.OverwriteChanges;
			a.InsertCommand = b.GetInsertCommand();
			a.UpdateCommand = b.GetUpdateCommand();
			a.DeleteCommand = b.GetDeleteCommand();
			a.InsertCommand.Transaction = a.UpdateCommand.Transaction = a.DeleteCommand.Transaction = tx;
			return a;
		}

		public object GetFieldValue(string HostName, string Sql, params object[] Values)
		{
			return GetDBFieldValue(SessionDatabase(HostName), Sql, Values);
		}

		public bool ExecuteSQL(string HostName, string Sql, params object[] Values)
		{
			return ExecSQL(SessionDatabase(HostName), Sql, Values);
		}

		public DataSet DataSetLoad(string HostName, string TableName, string Sql, params object[] Values)
		{
			return DataSetDirectLoad(HostName, SessionDatabase(HostName), TableName, Sql, Values);
		}

		public void DataSetSave(string HostName, DataSet ds, string TableName)
		{
			DataSetDirectSave(HostName, SessionDatabase(HostName), ds, TableName);
		}

		public bool CreateDataBase(string DatabaseName, string SaPassword)
		{
			using (MySqlConnection c = Open(null, SaPassword))
				new MySqlCommand("create database `" + DatabaseName + "`", c).ExecuteNonQuery();
			return true;
		}
	}

	public class User
	{
		public static string RemotingUrl = "";
		// The sessions of the data servers: "HOST:PORT|HostName" ("" for the local server) to database name.
		internal static Hashtable Sessions = new Hashtable();
		private readonly DataAccess da;

		public User()
		{
			da = new DataAccess();
		}

		public User(string url)
		{
			da = new DataAccess(url);
		}

		public static void ChangeRemotingConnectMode(string url)
		{
			DataAccess.Url = url ?? "";
		}

		public bool ServerLogin(string Id, string Code, string Name, string HostName, string IPAddress, string DataBaseName, bool IsRelogin)
		{
			Sessions[da.Server + "|" + HostName] = DataBaseName;
			return true;
		}

		public bool ServerLogout(string HostName)
		{
			Sessions.Remove(da.Server + "|" + HostName);
			return true;
		}

		public ArrayList GetDatabaseNameList()
		{
			ArrayList list = new ArrayList();
			DataSet ds = da.DataSetDirectLoad(null, "master", "Account", "select DatabaseName, Remark from Account order by DatabaseName");
			foreach (DataRow r in ds.Tables["Account"].Rows)
			{
				global::XmlForm.DataAccess.User.AccountStruct a;
				a.DatabaseName = r["DatabaseName"].ToString();
				a.Remark = r["Remark"].ToString();
				list.Add(a);
			}
			return list;
		}

		public void AddNewDatabaseName(string DatabaseName, string Remark)
		{
			da.ExecSQL("master", "insert into Account (DatabaseName, Remark) values (@p0, @p1)", DatabaseName, Remark);
		}
	}
}

namespace XmlForm.DataAccess
{
	public class User
	{
		public struct AccountStruct
		{
			public string DatabaseName;
			public string Remark;
		}
	}
}
