/*
 * Creates an account database once the sa password dialog is confirmed. It creates the database,
 * then runs Business.sql, read by a relative path, against it. Cancelling the dialog or any
 * exception from these steps returns false.
 */
using System;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 账套维护
	/// </summary>
	public class EditAccount
	{
		/// <summary>
		/// 建立账套数据库：输入sa口令，建库并执行Business.sql建表
		/// </summary>
		/// <param name="DatabaseName">账套名</param>
		/// <param name="DatabaseRemark">账套说明</param>
		/// <returns>建立成功返回true，取消或出错返回false</returns>
		public bool CreateDataBase(string DatabaseName, string DatabaseRemark)
		{
			SaPassword dlg = new SaPassword();
			if (dlg.ShowDialog() != DialogResult.OK)
				return false;

			try
			{
				XmlForm.DataAccessProxy.DataAccess da = new XmlForm.DataAccessProxy.DataAccess();
				da.CreateDataBase(DatabaseName, SaPassword.Password);
				da.ExecSQL(DatabaseName, System.IO.File.ReadAllText("Business.sql"));
				return true;
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, "警告",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}
	}
}
