/*
 * Drives the operator, group, permission and password dialogs on a fresh Business account logged
 * in as Administrator. Helpers create groups with Read rights straight in the database, fill the
 * operator form and its group combo, and select a tree node before pressing a toolbar button by
 * position through Ui.Tool. The positions count separators: 2 ends the dialog, 3 adds, 4 edits, 5
 * deletes, and 7 and 8 expand. After each step the tests check Users, UserGroup and the two
 * permission tables.
 */
using System;
using System.Windows.Forms;
using Business.Document;
using Xunit;

namespace Business.Tests
{
	public class OperatorTests
	{
		public OperatorTests()
		{
			Db.Start();
		}

		// A group with the Read right on functions 1 to functions.
		static string Group(string caption, int functions = 1)
		{
			// The caption is used as both Name and Caption. Passing functions = 2 gives two
			// GroupPermission rows, and that count is what shows an operator's rights following
			// their group.
			string id = Guid.NewGuid().ToString();
			Db.Local.ExecSQL("Business", "insert into UserGroup (GroupID, Name, Caption, IsSys) values (@p0, @p1, @p1, 0)", id, caption);
			for (int i = 1; i <= functions; i++)
				Db.Local.ExecSQL("Business", "insert into GroupPermission (GroupPermissionID, GroupID, FunctionID, `Show`, Edit, Del, Acc, Audit) values (@p0, @p1, @p2, 1, 0, 0, 0, 0)", Guid.NewGuid().ToString(), id, i);
			return id;
		}

		static TreeView Tree(Form f)
		{
			return Ui.Get<TreeView>(f, "treeView");
		}

		static Action<Form> Operator(string code, string name, string group)
		{
			return f =>
			{
				// The group combo's values are compared as Guids, so the id string is parsed
				// before it is set.
				Ui.Get<ComboBox>(f, "cbGroup").SelectedValue = Guid.Parse(group);
				Ui.Fill("btnOK", "tbCode", code, "tbName", name)(f);
			};
		}

		static Action<Form> Select(string node, int tool)
		{
			return f =>
			{
				Tree(f).SelectedNode = Ui.Node(Tree(f), node);
				Ui.Tool(f, tool);
			};
		}

		[Fact]
		public void OperatorsAreAddedEditedAndDeleted()
		{
			string sales = Group("销售"), stock = Group("仓库", 2);
			// Tool 3 adds an operator. An empty name is refused, then 01 李四 joins 销售. Editing that
			// same operator into 02 王五 of 仓库 replaces its one permission row with that group's two
			// rows. Moving it back to 销售 leaves one row, and deleting it removes the user and its
			// rows.
			Ui.Run(() => SetUser.UserSet(),
				f => { Assert.Empty(Tree(f).Nodes[0].Nodes); Ui.Tool(f, 3); },
				Operator("01", "", sales),
				Ui.Box("不能为空"),
				Operator("01", "李四", sales),
				f =>
				{
					Assert.Equal(true, Db.Value("Business", "select p.`Show` from UserPermission p join Users u on p.UserID = u.UserID where u.Code = '01'"));
					Select("(01)李四", 4)(f);
				},
				Operator("02", "王五", stock),
				f =>
				{
					Assert.Equal(stock, Db.Value("Business", "select GroupID from Users where Code = '02' and Name = '王五'").ToString());
					Assert.Equal(2L, Db.Value("Business", "select count(*) from UserPermission"));
					Select("(02)王五", 4)(f);
				},
				Operator("02", "王五", sales),
				f =>
				{
					Assert.Equal(1L, Db.Value("Business", "select count(*) from UserPermission"));
					Select("(02)王五", 5)(f);
				},
				Ui.Box("您真的要删除用户", "Yes"),
				f =>
				{
					Assert.Null(Ui.Node(Tree(f), "(02)王五"));
					Ui.Tool(f, 2);
				});
			Assert.Equal(0L, Db.Value("Business", "select count(*) from Users where Code in ('01', '02')"));
			Assert.Equal(0L, Db.Value("Business", "select count(*) from UserPermission"));
		}

		[Fact]
		public void TheLoggedInOperatorAndAnOpenShiftAreNotDeleted()
		{
			Db.Operator("Business", "01", "", true);
			Db.Operator("Business", "02", "", true);
			// The PosLog row marks 02 as having an open shift.
			Db.Local.ExecSQL("Business", "insert into PosLog values ('02', 0)");
			Assert.True(Ui.Run(() => new Init().Relogin(), Ui.Fill("btnOK", "tbCode", "01")));
			// Operator 01 is logged in, so deleting 01 is refused at once. Deleting 02 is
			// confirmed but then refused because of the open shift, so both users remain.
			Ui.Run(() => SetUser.UserSet(),
				Select("(01)01名", 5), Ui.Box("是当前操作员"),
				Select("(02)02名", 5), Ui.Box("您真的要删除用户", "Yes"), Ui.Box("没做交接班"),
				f => Ui.Tool(f, 2));
			Assert.Equal(2L, Db.Value("Business", "select count(*) from Users where Code in ('01', '02')"));
		}

		[Fact]
		public void GroupsAreAddedRenamedAndDeleted()
		{
			// A blank name is refused. 销售 gets a Show right. Editing changes only Caption, so Name
			// stays 销售. 系统 is refused because Administrator uses it. The final GroupPermission
			// count of 0 shows that deleting 销售部 removed its rows and that the System group has
			// none.
			Ui.Run(() => new SetUserGroup().ShowDialog(),
				f => Ui.Tool(f, 3),
				Ui.Fill("btnOK", "tbName", " "),
				Ui.Box("组名不能为空"),
				Ui.Fill("btnOK", "tbName", "销售"),
				f =>
				{
					Assert.Equal(true, Db.Value("Business", "select p.`Show` from GroupPermission p join UserGroup g on p.GroupID = g.GroupID where g.Name = '销售'"));
					Select("销售", 4)(f);
				},
				Ui.Fill("btnOK", "tbName", "销售部"),
				f =>
				{
					Assert.Equal("销售部", Db.Value("Business", "select Caption from UserGroup where Name = '销售'"));
					Select("系统", 5)(f);
				},
				Ui.Box("正被用户使用中"),
				Select("销售部", 5),
				Ui.Box("您真的要删除操作员组", "Yes"),
				f =>
				{
					Assert.Null(Ui.Node(Tree(f), "销售部"));
					Ui.Tool(f, 2);
				});
			Assert.Equal(0L, Db.Value("Business", "select count(*) from UserGroup where Name = '销售'"));
			Assert.Equal(0L, Db.Value("Business", "select count(*) from GroupPermission"));
		}

		[Fact]
		public void AGroupThatFailsToSaveGetsNoNode()
		{
			string name = new string('组', 60);
			// The server refuses to store this 60-character name, and the error box mentions Name.
			// No node appears and only the System group remains.
			Ui.Run(() => new SetUserGroup().ShowDialog(),
				f => Ui.Tool(f, 3),
				Ui.Fill("btnOK", "tbName", name),
				Ui.Box("Name"),
				f =>
				{
					Assert.Null(Ui.Node(Tree(f), name));
					Ui.Tool(f, 2);
				});
			Assert.Equal(1L, Db.Value("Business", "select count(*) from UserGroup"));
		}

		[Fact]
		public void TheToolbarButtonsCountTheSeparators()
		{
			// Each expand button must open the root after a collapse, and the same check runs on
			// the operator form and the group form.
			Action<Form> expandAndRefresh = f =>
			{
				Tree(f).CollapseAll();
				Ui.Tool(f, 7);
				Assert.True(Tree(f).Nodes[0].IsExpanded);
				Tree(f).CollapseAll();
				Ui.Tool(f, 8);
				Assert.True(Tree(f).Nodes[0].IsExpanded);
				Ui.Tool(f, 2);
			};
			Db.Operator("Business", "01", "", true);
			Ui.Run(() => SetUser.UserSet(), expandAndRefresh);
			Ui.Run(() => new SetUserGroup().ShowDialog(), expandAndRefresh);
		}

		static Action<Form> Flag(string owner)
		{
			return f =>
			{
				// Owners are listed by caption for groups and by name for operators, which is code
				// plus 名 from Db.Operator.
				ComboBox box = Ui.Get<ComboBox>(f, "cbOwner");
				box.SelectedIndex = box.FindStringExact(owner);
				DataGridView grid = Ui.Get<DataGridView>(f, "dgPermission");
				// Both helpers create rows with Edit off, so the first grid row starts unchecked.
				Assert.Equal(false, grid.Rows[0].Cells["Edit"].Value);
				grid.Rows[0].Cells["Edit"].Value = true;
				Ui.Get<Button>(f, "btnSave").PerformClick();
				Ui.Get<Button>(f, "btnClose").PerformClick();
			};
		}

		[Fact]
		public void APermissionFlagChangedInTheGridIsSaved()
		{
			string sales = Group("销售");
			string id = Db.Operator("Business", "01", "", true);
			Ui.Run(() => new Init().SetUserGroupPermission(), Flag("销售"));
			Assert.Equal(true, Db.Value("Business", "select Edit from GroupPermission where GroupID = @p0", sales));
			Ui.Run(() => new Init().SetUserPermission(), Flag("01名"));
			Assert.Equal(true, Db.Value("Business", "select Edit from UserPermission where UserID = @p0", id));
		}

		[Fact]
		public void ThePasswordChangesOnlyWithTheOldOneAndTwoEqualNewOnes()
		{
			Action change = () => new Init().ChangePassword();
			Form shown = null;
			// A wrong old password is refused, and so is a confirmation that differs. Answering No
			// keeps the dialog open for the next step. Yes saves the new password and closes the
			// dialog.
			Ui.Run(() => change(),
				f => { shown = f; Ui.Fill("btnOK", "txbOldPassword", "x", "txbNewPassword", "1", "txbConfirmNewPassWord", "1")(f); }, Ui.Box("旧口令不正确"),
				Ui.Fill("btnOK", "txbOldPassword", "", "txbConfirmNewPassWord", "2"), Ui.Box("新口令不正确"),
				Ui.Fill("btnOK", "txbConfirmNewPassWord", "1"), Ui.Box("您真的要修改密码吗", "No"),
				Ui.Fill("btnOK"), Ui.Box("您真的要修改密码吗", "Yes"));
			Assert.Equal("1", Db.Value("Business", "select Password from Users where Code = 'Administrator'"));
			Assert.True(shown.IsDisposed);
			Db.Operator("Business", "01", "", true);
			Assert.True(Ui.Run(() => new Init().Relogin(), Ui.Fill("btnOK", "tbCode", "01")));
			// Operator 01 has an empty password, so the old-password box can stay empty.
			Ui.Run(() => change(), Ui.Fill("btnOK", "txbNewPassword", "7", "txbConfirmNewPassWord", "7"), Ui.Box("您真的要修改密码吗", "Yes"));
			Assert.Equal("7", Db.Value("Business", "select Password from Users where Code = '01'"));
			// Administrator's old empty password is refused now, and the new one, 1, is accepted.
			Assert.True(Ui.Run(() => new Init().Relogin(),
				Ui.Fill("btnOK", "tbCode", "Administrator"), Ui.Box("口令不正确"), Ui.Fill("btnOK", "tbPassword", "1")));
		}
	}
}
