/*
 * Entry point. It runs the Init object's CreateNewDatabase, LocalLogin and StartLoad in that
 * order, then shows a bare main window whose menus call Init, settings dialogs and a class
 * selector. If CreateNewDatabase returns -1 or LocalLogin returns false, Main returns before any
 * window appears. Every menu handler closes over the same Init instance.
 */
using System;
using System.Windows.Forms;

namespace Business.Document
{
	public class Program
	{
		/// <summary>
		/// 建账套、登录，然后打开主窗口
		/// </summary>
		[STAThread]
		public static void Main()
		{
			Init Init = new Init();
			if (Init.CreateNewDatabase() == -1)
				return;
			if (!Init.LocalLogin())
				return;
			Init.StartLoad("Start.txt");

			System.Windows.Forms.Form Main = new System.Windows.Forms.Form();
			Main.Text = "商务管理系统";
			Main.ClientSize = new System.Drawing.Size(640, 400);
			Main.Menu = new System.Windows.Forms.MainMenu(new System.Windows.Forms.MenuItem[] {
				new System.Windows.Forms.MenuItem("系统", new System.Windows.Forms.MenuItem[] {
					new System.Windows.Forms.MenuItem("重新登录", delegate { Init.Relogin(); }),
					new System.Windows.Forms.MenuItem("换数据库", delegate { Init.ChangeDatabase(); }),
					new System.Windows.Forms.MenuItem("远程连接", delegate { Init.RedirectLogin(); }),
					new System.Windows.Forms.MenuItem("离开远程", delegate { Init.RedirectLogout(true); }),
					new System.Windows.Forms.MenuItem("远程进入", delegate { Init.RemotingLogin(); }),
					new System.Windows.Forms.MenuItem("断开远程", delegate { Init.RemotingLogout(true); }),
					new System.Windows.Forms.MenuItem("改密码", delegate { Init.ChangePassword(); }),
					new System.Windows.Forms.MenuItem("退出", delegate { Main.Close(); })}),
				new System.Windows.Forms.MenuItem("设置", new System.Windows.Forms.MenuItem[] {
					new System.Windows.Forms.MenuItem("操作员设置", delegate { SetUser.UserSet(); }),
					new System.Windows.Forms.MenuItem("操作员组设置", delegate { new SetUserGroup().ShowDialog(); }),
					new System.Windows.Forms.MenuItem("组权限", delegate { Init.SetUserGroupPermission(); }),
					new System.Windows.Forms.MenuItem("人员权限", delegate { Init.SetUserPermission(); }),
					new System.Windows.Forms.MenuItem("商品类", delegate {
						// The code picked in the selector dialog is only shown in a message box
						// here.
						string Code = new SelectClass("ProductClass", "Product", "Class", "商品类", "Name", "商品类").GetSelectedClassCode();
						System.Windows.Forms.MessageBox.Show("所选类代码：" + Code, "提示");
					})})});
			// Runs whether the window is closed by the exit item or by its frame, before
			// Application.Run returns.
			Main.FormClosed += delegate { Init.Logout(); };
			Application.Run(Main);
		}
	}
}
