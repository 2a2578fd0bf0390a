/*
 * Passes the Users query, its Name and UserID columns and the UserPermission table to the group
 * permission form.
 */
using System;

namespace Business.Document
{
	/// <summary>
	/// 人员权限窗体
	/// 与组权限窗体相同，只是选择操作员并修改其UserPermission行
	/// </summary>
	public class UserPermissionForm : GroupPermissionForm
	{
		public UserPermissionForm()
			: base("Users", "select UserID, Name from Users", "Name", "UserID",
				"操作员：", "UserPermission", "UserPermissionID", "人员权限")
		{
		}
	}
}
