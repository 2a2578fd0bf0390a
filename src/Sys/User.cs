/*
 * Static record of the logged-in operator and of the permission rows that decide what that
 * operator may do. LoadUserPermission fills Permissions from UserPermission joined to Func for the
 * current Id, so Id must be set first; LoginForm sets it. Permission then answers per function and
 * operation. A system user passes every check. Otherwise the first row whose Name matches decides,
 * through the column named by the operation.
 */
using System;
using System.Data;

namespace Business.Sys
{
	/// <summary>
	/// 当前操作员及其权限
	/// </summary>
	public class User
	{
		/// <summary>
		/// Passed as the host name to each DataSetDirectLoad call shown here.
		/// </summary>
		public static string HostName = System.Environment.MachineName;
		public static string IPAddress = "";
		public static string Id;
		public static string Code;
		public static string Name;
		public static string DataBaseName;
		public static string DataBaseRemark;
		public static string Date;
		public static string Date7DayAgo;
		public static DateTime DDate;
		public static DateTime DDate7DayAgo;
		public static bool IsSys;
		public static DataTable Permissions;

		public static void Backup()
		{
			Snapshot.Backup(typeof(User));
		}

		public static void Restore()
		{
			Snapshot.Restore(typeof(User));
		}

		/// <summary>
		/// 取当前操作员的权限，连同功能名
		/// </summary>
		public static bool LoadUserPermission(string DatabaseName)
		{
			try
			{
				XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
				Permissions = DataAccess.DataSetDirectLoad(HostName, DatabaseName, "UserPermission",
					"select Func.Name, UserPermission.* from UserPermission join Func on UserPermission.FunctionID = Func.FunctionID where UserPermission.UserID = @p0",
					Id).Tables["UserPermission"];
			}
			catch (Exception err)
			{
				System.Windows.Forms.MessageBox.Show(err.Message, "警告",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		/// <summary>
		/// 系统用户有全部权限；Read 即 Show
		/// </summary>
		public static bool Permission(string FuncName, string Operation)
		{
			if (IsSys)
				return true;
			if (Permissions == null)
				return false;
			// Single quotes are doubled so a name such as it's still forms a valid Select filter.
			DataRow[] rows = Permissions.Select("Name = '" + FuncName.Replace("'", "''") + "'");
			if (rows.Length == 0)
				return false;
			// Any Operation other than Read must be an existing column name or the indexer throws,
			// and a DBNull value makes Convert.ToBoolean throw.
			return Convert.ToBoolean(rows[0][Operation == "Read" ? "Show" : Operation]);
		}
	}
}
