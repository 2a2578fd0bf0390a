// Stands in for the parts of the XmlForm framework that this program calls: its form base class, its SQL
// macro expander, its function list, and its start-up script runner.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace XmlForm.XForm
{
	public class XForm : Form
	{
		public static void CloseAllForm()
		{
			foreach (Form f in new ArrayList(Application.OpenForms))
				if (f is XForm)
					f.Close();
		}
	}

	public class XFormYaccClass
	{
		// This program passes no macros: the SQL comes back as it is.
		public static string RegexSql(string Sql, object Values)
		{
			if (Sql == null || Sql.Trim() == "")
				return null;
			return Sql;
		}
	}

	public class Config
	{
		public static DataTable Functions;

		public void ReadFuncDef(string DatabaseName)
		{
			Functions = new global::XmlForm.DataAccessProxy.DataAccess().DataSetDirectLoad(Environment.MachineName,
				DatabaseName, "Func", "select * from Func").Tables["Func"];
		}
	}
}

namespace XmlForm.Sys
{
	public class Init
	{
		// Runs each non-blank line of the file as one statement on the database of this computer's session. It
		// returns false when the file can't be read or the server refuses a statement.
		public bool Load(string FileName)
		{
			try
			{
				global::XmlForm.DataAccessProxy.DataAccess da = new global::XmlForm.DataAccessProxy.DataAccess();
				foreach (string line in File.ReadAllLines(FileName))
					if (line.Trim() != "")
						da.ExecuteSQL(Environment.MachineName, line);
			}
			catch
			{
				return false;
			}
			return true;
		}
	}
}
