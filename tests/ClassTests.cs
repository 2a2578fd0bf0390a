/*
 * Runs the SelectClass picker on a fresh Business account whose two top classes are 0001, which
 * product 0001 uses, and 0003. Press selects a node and clicks a button. Type commits an in-place
 * label edit through the TreeView's private edit box. Code reads a node's class code from its Tag.
 * Each test checks both the code that GetSelectedClassCode hands back and the rows left in
 * ProductClass, including loads and saves the server refuses and a save made in a redirected
 * session.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Business.Document;
using Xunit;

namespace Business.Tests
{
	public class ClassTests
	{
		public ClassTests()
		{
			// A full reset and a fresh login per test, so the seeded rows below are the only
			// classes: code 0002 is left unused, and new top classes are numbered after 0003
			// rather than into that gap.
			Db.Start();
			Db.Local.ExecSQL("Business", "insert into ProductClass values ('0001', '饮料'), ('0003', '日用')");
			Db.Local.ExecSQL("Business", "insert into Product values ('0001', '可乐')");
		}

		/// <summary>
		/// The steps run in order on whichever form is on top, and the call returns the code once
		/// they have closed the dialog.
		/// </summary>
		static string Pick(params Action<Form>[] steps)
		{
			return Ui.Run(() => new SelectClass("ProductClass", "Product", "Class", "商品类", "Name", "商品类").GetSelectedClassCode(), steps);
		}

		static TreeView Tree(Form f)
		{
			return Ui.Get<TreeView>(f, "datatreeView");
		}

		// Clicks the button with the named class selected (null: the root).
		static void Press(Form f, string node, string button)
		{
			// The top classes hang under Nodes[0], so pressing New there adds a top class, as 食品
			// getting 0004 below shows.
			Tree(f).SelectedNode = node == null ? Tree(f).Nodes[0] : Ui.Node(Tree(f), node);
			Ui.Get<Button>(f, button).PerformClick();
		}

		// Types the name into the node's edit box and presses Enter.
		static void Type(Form f, string text)
		{
			// The field exists only on a TreeView that has such a private box; EndEdit(false)
			// commits the typed text instead of cancelling it.
			TextBox box = (TextBox)typeof(TreeView).GetField("edit_text_box", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tree(f));
			box.Text = text;
			Tree(f).SelectedNode.EndEdit(false);
		}

		static string Code(Form f, string node)
		{
			return (string)Ui.Node(Tree(f), node).Tag;
		}

		[Fact]
		public void ClassesArePickedAddedRenamedAndDeleted()
		{
			// The node started here is never named and is not saved: the count of 4 below is 0001,
			// 0003, 0004 and 00040001. Exit gives "0" even with 饮料 selected.
			Assert.Equal("0", Pick(f => { Press(f, null, "btnNew"); Press(f, "饮料", "btnExit"); }));
			Assert.Equal("0001", Pick(f =>
			{
				// 食品 becomes 0004, the code after the highest top class 0003. 面包 beneath it
				// becomes 00040001, its parent's code plus four digits. OK then returns the code
				// of the selected 饮料, which is 0001.
				Press(f, null, "btnNew");
				Type(f, "食品");
				Press(f, "食品", "btnNew");
				Type(f, "面包");
				Press(f, "饮料", "btnEdit");
				Type(f, "饮品");
				Ui.Get<Button>(f, "btnOK").PerformClick();
			}));
			Assert.Equal(4L, Db.Value("Business", "select count(*) from ProductClass"));
			Assert.Equal("面包", Db.Value("Business", "select Name from ProductClass where Class = '00040001'"));
			// 饮品 is refused because product 0001 uses class 0001. Deleting 面包 leaves its parent
			// with code 0004.
			Assert.Equal("0", Pick(
				f => Press(f, "饮品", "btnDel"),
				Ui.Box("您确定要删除当前类吗", "Yes"),
				Ui.Box("当前类已被使用不能删除"),
				f => Press(f, "面包", "btnDel"),
				Ui.Box("您确定要删除当前类吗", "Yes"),
				f =>
				{
					Assert.Equal("0004", Code(f, "食品"));
					Assert.Null(Ui.Node(Tree(f), "面包"));
					Press(f, null, "btnExit");
				}));
			Assert.Equal(0L, Db.Value("Business", "select count(*) from ProductClass where Class = '00040001'"));
			Assert.Equal("饮品", Db.Value("Business", "select Name from ProductClass where Class = '0001'"));
		}

		[Fact]
		public void DeleteTakesTheClassesBelowAndTheLevelsStopAtFour()
		{
			// Each level adds four digits: 0003, then 00030001, then 000300010001, then
			// 0003000100010001. A fifth level under 四级 is refused with a message box.
			Pick(f =>
				{
					Press(f, "日用", "btnNew");
					Type(f, "二级");
					Press(f, "二级", "btnNew");
					Type(f, "三级");
					Press(f, "三级", "btnNew");
					Type(f, "四级");
					Assert.Equal("0003000100010001", Code(f, "四级"));
					Press(f, "四级", "btnNew");
				},
				Ui.Box("已到最末级"),
				f => Press(f, "日用", "btnDel"),
				Ui.Box("您确定要删除当前类吗", "Yes"),
				f => Press(f, null, "btnExit"));
			// Only 饮料 is left: deleting 日用 also removed the three classes beneath it.
			Assert.Equal(1L, Db.Value("Business", "select count(*) from ProductClass"));
		}

		[Fact]
		public void ALoadOrSaveTheServerRefusesIsShownAndNotTakenForDone()
		{
			const string refused = "未将对象引用设置到对象的实例。";
			// SIGNAL raises an error whose message is the given text. Through the view it makes
			// loading fail, and through the trigger it makes inserting fail.
			Db.Local.ExecSQL("Business", "create function Refuse() returns varchar(20) begin signal sqlstate '45000' set message_text = '" + refused + "'; return ''; end");
			Db.Local.ExecSQL("Business", "create view RefusedClass as select Refuse() as Class, '' as Name");
			// The load error is shown with the server's own message, and Exit still returns "0".
			Assert.Equal("0", Ui.Run(() => new SelectClass("RefusedClass", "Product", "Class", "商品类", "Name", "商品类").GetSelectedClassCode(),
				Ui.Box(refused), f => Ui.Get<Button>(f, "btnExit").PerformClick()));
			Db.Local.ExecSQL("Business", "create trigger RefuseClass before insert on ProductClass for each row set new.Class = Refuse()");
			Assert.Equal("0", Pick(f =>
				{
					Press(f, null, "btnNew");
					Type(f, "文具");
					Ui.Get<Button>(f, "btnOK").PerformClick();
				},
				Ui.Box(refused),
				f => Press(f, null, "btnExit")));
			// Only the two seeded rows remain, so the refused save left nothing behind.
			Assert.Equal(2L, Db.Value("Business", "select count(*) from ProductClass"));
		}
	
		[Fact]
		public void ASaveInARedirectedSessionWritesTheXml()
		{
			// Deleting the file first means the Contains check can only pass on a file written by
			// this save.
			System.IO.File.Delete("ProductClass.xml");
			Assert.True(Ui.Run(() => new Init().RedirectLogin(), Ui.Fill("btnOK", "tbIP", System.Configuration.ConfigurationManager.AppSettings["Server"]),
				Ui.Fill("btnOK", "tbCode", "Administrator"), Ui.Box("远程连接成功")));
			Pick(f =>
			{
				Press(f, null, "btnNew");
				Type(f, "文具");
				Ui.Get<Button>(f, "btnOK").PerformClick();
			});
			Assert.Contains("文具", System.IO.File.ReadAllText("ProductClass.xml"));
		}
	}
}
