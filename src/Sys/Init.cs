/*
 * Loads per-account-set settings into the static Business.Sys holders. SetInit loads the
 * operator's permissions first, then every SysOption pair and the DomainName from Version,
 * returning false at the first failure. SetDefault reads one value by a condition query, inserts
 * and retries once when it finds nothing, and stores the result in DefaultValue under the trimmed
 * table name.
 */
using System;
using System.Collections;
using System.Data;

namespace Business.Sys
{
	/// <summary>
	/// 登录后取账套的初值
	/// </summary>
	public class Init
	{
		/// <summary>
		/// 与 Business.Document.Init.SetDefaultValue 同一规则，在指定的数据库上
		/// </summary>
		public bool SetDefault(string DatabaseName, string TableName, string ConditionSql, string InsertSql)
		{
			if (TableName == null || ConditionSql == null || TableName.Trim() == "" || ConditionSql.Trim() == "")
				return false;
			try
			{
				XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
				object o = DataAccess.GetDBFieldValue(DatabaseName, ConditionSql.Trim());
				// Example: if ConditionSql yields null and InsertSql is not blank, the insert runs
				// once and the query is read again; a second null returns false.
				if (o == null && InsertSql != null && InsertSql.Trim() != "")
				{
					DataAccess.ExecSQL(DatabaseName, InsertSql.Trim());
					o = DataAccess.GetDBFieldValue(DatabaseName, ConditionSql.Trim());
				}
				if (o != null)
				{
					DefaultValue.SetDefault(TableName.Trim(), o);
					return true;
				}
			}
			catch
			{
			}
			// Any exception, including one from the insert, also ends here as false, with no
			// message.
			return false;
		}

		/// <summary>
		/// 取操作员权限、系统选项和域名
		/// </summary>
		public bool SetInit(string DatabaseName, bool CreateDomainName)
		{
			if (!User.LoadUserPermission(DatabaseName))
				return false;
			try
			{
				XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
				Hashtable Options = new Hashtable();
				foreach (DataRow Row in DataAccess.DataSetDirectLoad(User.HostName, DatabaseName, "SysOption",
					"select Name, Value from SysOption").Tables["SysOption"].Rows)
					Options[Row["Name"]] = Row["Value"];
				// The whole table is replaced, so options from a previously opened account set do
				// not linger.
				SysOption.Options = Options;
				object o = DataAccess.GetDBFieldValue(DatabaseName, "select DomainName from Version limit 1");
				Domain.Name = o == null ? "" : o.ToString();
			}
			catch (Exception err)
			{
				System.Windows.Forms.MessageBox.Show(err.Message, "警告",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}
	}
}
