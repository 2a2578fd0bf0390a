using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using Business.Document;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Business.Tests
{
	// Account databases on the data server from stubs/, made with Business.sql as the program makes them.
	static class Db
	{
		public static XmlForm.DataAccessProxy.DataAccess Local = new XmlForm.DataAccessProxy.DataAccess("");
		public static string Remote = "tcp://" + ConfigurationManager.AppSettings["Server"] + ":" + ConfigurationManager.AppSettings["Port"];

		// No accounts, no Business databases, local mode and an empty session state.
		public static void Reset()
		{
			foreach (DataRow r in Local.DataSetDirectLoad(null, "master", "d", "select name from sysdatabases where name like 'Business%'").Tables[0].Rows)
				Local.ExecSQL("master", "drop database `" + r[0] + "`");
			Local.ExecSQL("master", "delete from Account");
			XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");
			XmlForm.DataAccessProxy.User.RemotingUrl = "";
			Business.Sys.Version.IsRemoting = false;
			Business.Sys.SysOption.Options = new Hashtable();
			Business.Sys.User.IsSys = false;
			Business.Sys.User.Code = null;
		}

		// A registered account database with its domain code, so that a login asks for none.
		public static void Account(string name)
		{
			Local.CreateDataBase(name, ConfigurationManager.AppSettings["Password"]);
			Local.ExecSQL(name, File.ReadAllText("Business.sql"));
			Local.ExecSQL(name, "insert into Version (VersionID, DomainName) values (1, 'AB')");
			new XmlForm.DataAccessProxy.User("").AddNewDatabaseName(name, name + "账套");
		}

		public static object Value(string database, string sql, params object[] values)
		{
			return Local.GetDBFieldValue(database, sql, values);
		}

		// An operator without a group, with the Read right on ChangeDatabase or without it.
		public static string Operator(string database, string code, string password, bool read)
		{
			string id = System.Guid.NewGuid().ToString();
			Local.ExecSQL(database, "insert into Users (UserID, Code, Name, Password, IsSys) values (@p0, @p1, @p2, @p3, 0)", id, code, code + "名", password);
			Local.ExecSQL(database, "insert into UserPermission (UserPermissionID, UserID, FunctionID, `Show`, Edit) values (@p0, @p1, 1, @p2, 0)", System.Guid.NewGuid().ToString(), id, read);
			return id;
		}

		// Logs in with Init.LocalLogin, one account listed.
		public static void Login(string code = "Administrator", string password = "")
		{
			Assert.True(Ui.Run(() => new Init().LocalLogin(), Ui.Fill("btnOK", "tbCode", code, "tbPassword", password)));
		}

		// One fresh account, Business, logged into as Administrator.
		public static void Start()
		{
			Reset();
			Account("Business");
			Login();
		}
	}
}
