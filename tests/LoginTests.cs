/*
 * Tests Init's login and account flows: a first start that asks for the domain code, choosing
 * among accounts, relogin with permissions, ChangeDatabase, redirected and remoting sessions, and
 * the helpers SelectDatabase, CheckSystemAdministrator and DownloadToXML. Every test starts from
 * Db.Reset, and each builds its own accounts with Db.Account or Db.Start before driving the
 * dialogs through Ui.Run. Results are read from the static session state in Business.Sys (User,
 * Version, Domain, Account) and from the databases.
 */
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Business.Document;
using Xunit;
using User = Business.Sys.User;

namespace Business.Tests
{
	public class LoginTests
	{
		public LoginTests()
		{
			// No login here, because several tests must see the dialogs an empty session shows.
			Db.Reset();
		}

		/// <summary>
		/// It expects exactly two listed accounts, so index is 0 or 1. The other item is deselected
		/// first, so only the chosen one is selected whatever the list had selected before.
		/// </summary>
		static System.Action<Form> Choose(int index)
		{
			return f =>
			{
				ListView list = Ui.Get<ListView>(f, "lvDatabase");
				Assert.Equal(2, list.Items.Count);
				list.Items[1 - index].Selected = false;
				list.Items[index].Selected = true;
				Ui.Get<Button>(f, "btnOK").PerformClick();
			};
		}

		[Fact]
		public void FirstStartCreatesTheAccountAndAsksTheDomainCode()
		{
			Init init = new Init();
			// This account gets no Version row with a domain code, unlike those from Db.Account.
			// The first login therefore asks for one: an empty code and the one-letter code A are
			// refused, and AB is stored in Version and in Domain.Name.
			Assert.Equal(0, Ui.Run(() => init.CreateNewDatabase(), Ui.Fill("tbOK", "tbPassword", ConfigurationManager.AppSettings["Password"])));
			Assert.True(Ui.Run(() => init.LocalLogin(),
				Ui.Fill("btnOK", "tbCode", "Administrator"),
				Ui.Box("没有输入域名"),
				Ui.Fill("btOK", "tbDomainName", "A"),
				Ui.Box("域名只能是"),
				Ui.Fill("btOK", "tbDomainName", "AB")));
			Assert.Equal("Business", User.DataBaseName);
			Assert.Equal("Administrator", User.Code);
			Assert.Equal("AB", Db.Value("Business", "select DomainName from Version"));
			Assert.Equal("AB", Business.Sys.Domain.Name);
			Assert.Equal(1L, Db.Value("Business", "select count(*) from UserGroup where Name = 'System'"));
		}

		[Fact]
		public void TheChosenOfTwoAccountsIsLoggedInto()
		{
			Db.Account("Business");
			Db.Account("Business2");
			// Choose(1) picks the second listed account, Business2. Account.Number counts the
			// listed accounts.
			Assert.True(Ui.Run(() => new Init().LocalLogin(), Choose(1), Ui.Fill("btnOK", "tbCode", "Administrator")));
			Assert.Equal("Business2", User.DataBaseName);
			Assert.Equal(2, Business.Sys.Account.Number);
		}

		[Fact]
		public void ASingleAccountIsTestedWithoutADialog()
		{
			new XmlForm.DataAccessProxy.User("").AddNewDatabaseName("BusinessGone", "旧");
			// The one listed account has no database behind it: no list is shown, and the login
			// fails with a message naming it.
			Assert.False(Ui.Run(() => new Init().LocalLogin(), Ui.Box("账套(BusinessGone)旧不存在")));
		}

		[Fact]
		public void ReloginLoadsTheOperatorsPermissionsAndCancelKeepsTheFirst()
		{
			Db.Start();
			Db.Operator("Business", "01", "1", true);
			// Administrator has any right, even on a function name and right that exist nowhere.
			Assert.True(User.Permission("Anything", "Audit"));
			Assert.False(Ui.Run(() => new Init().Relogin(), Ui.Fill("btnCancel")));
			Assert.Equal("Administrator", User.Code);
			// A wrong password is refused and the same dialog takes the retry. After that, 01 has
			// exactly what Db.Operator granted: Read on function 1, which the test calls
			// ChangeDatabase, and nothing else.
			Assert.True(Ui.Run(() => new Init().Relogin(),
				Ui.Fill("btnOK", "tbCode", "01", "tbPassword", "2"),
				Ui.Box("口令不正确"),
				Ui.Fill("btnOK", "tbPassword", "1")));
			Assert.Equal("01", User.Code);
			Assert.True(User.Permission("ChangeDatabase", "Read"));
			Assert.False(User.Permission("ChangeDatabase", "Edit"));
			Assert.False(User.Permission("Anything", "Read"));
		}

		[Fact]
		public void ChangeDatabaseIsRefusedWithoutTheRightOrAnotherAccount()
		{
			Db.Start();
			Db.Operator("Business", "01", "", false);
			Assert.True(Ui.Run(() => new Init().Relogin(), Ui.Fill("btnOK", "tbCode", "01")));
			// Administrator passes the right check; the refusal comes from having only one account
			// to move to.
			Ui.Run(() => new Init().ChangeDatabase(), Ui.Box("无此读权限"));
			Assert.True(Ui.Run(() => new Init().Relogin(), Ui.Fill("btnOK", "tbCode", "Administrator")));
			Ui.Run(() => new Init().ChangeDatabase(), Ui.Box("无账套选"));
		}

		[Fact]
		public void ChangeDatabaseLogsIntoTheOtherAccountAndCancelGoesBack()
		{
			Db.Account("Business");
			Db.Account("Business2");
			Assert.True(Ui.Run(() => new Init().LocalLogin(), Choose(0), Ui.Fill("btnOK", "tbCode", "Administrator")));
			Ui.Run(() => new Init().ChangeDatabase(), Ui.Fill("btnOK", "tbCode", "Administrator"));
			Assert.Equal("Business2", User.DataBaseName);
			// The extra Func row goes into Business. The count of 1 after cancelling shows that
			// Business's function list was not reloaded.
			Db.Local.ExecSQL("Business", "insert into Func values (2, 'Other', 1)");
			Ui.Run(() => new Init().ChangeDatabase(), Ui.Fill("btnCancel"));
			Assert.Equal("Business2", User.DataBaseName);
			Assert.Equal(1, XmlForm.XForm.Config.Functions.Rows.Count);
			Db.Account("Business3");
			// With three accounts a list dialog opens, and cancelling it keeps the server session
			// on Business2.
			Ui.Run(() => new Init().ChangeDatabase(), f => { Assert.IsType<SelectedDataBaseName>(f); Ui.Fill("btnCancel")(f); });
			Assert.Equal("Business2", new XmlForm.DataAccessProxy.DataAccess().GetFieldValue(User.HostName, "select database()"));
		}

		static System.Action<Form> RemoteServer = Ui.Fill("btnOK", "tbIP", ConfigurationManager.AppSettings["Server"]);

		[Fact]
		public void RedirectLoginRunsOnTheRemoteServerUntilRedirectLogout()
		{
			Db.Start();
			// RedirectLogin sends every DataAccess to Db.Remote, and the remote session still
			// works on Business. After RedirectLogout, a DataAccess aimed at that URL throws,
			// which shows that the remote link is closed.
			Assert.True(Ui.Run(() => new Init().RedirectLogin(), RemoteServer,
				Ui.Fill("btnOK", "tbCode", "Administrator"), Ui.Box("远程连接成功")));
			Assert.Equal(Db.Remote, XmlForm.DataAccessProxy.DataAccess.Url);
			Assert.True(Business.Sys.Version.IsRemoting);
			Assert.Equal("Business", new XmlForm.DataAccessProxy.DataAccess().GetFieldValue(User.HostName, "select database()"));
			Assert.True(Ui.Run(() => new Init().RedirectLogout(true), Ui.Box("关闭远程连接", "Yes"), Ui.Box("远程连接已经关闭")));
			Assert.Equal("", XmlForm.DataAccessProxy.DataAccess.Url);
			Assert.False(Business.Sys.Version.IsRemoting);
			Assert.Throws<System.InvalidOperationException>(() => new XmlForm.DataAccessProxy.DataAccess(Db.Remote).GetFieldValue(User.HostName, "select 1"));
		}

		[Fact]
		public void AFailedRedirectLoginRestoresTheSession()
		{
			Db.Start();
			// Cancelling the remote login puts back the URL, the mode, the operator and the domain
			// from before.
			Assert.False(Ui.Run(() => new Init().RedirectLogin(), RemoteServer, Ui.Fill("btnCancel")));
			Assert.Equal("", XmlForm.DataAccessProxy.DataAccess.Url);
			Assert.False(Business.Sys.Version.IsRemoting);
			Assert.Equal("Administrator", User.Code);
			Assert.Equal("AB", Business.Sys.Domain.Name);
		}

		[Fact]
		public void RemotingLoginKeepsTheUrlUntilRemotingLogout()
		{
			Db.Start();
			// An empty address is refused with a message naming IP. Unlike RedirectLogin, the URL
			// is kept only in User.RemotingUrl and DataAccess.Url stays empty.
			Assert.True(Ui.Run(() => new Init().RemotingLogin(), Ui.Fill("btnOK", "tbIP", ""), Ui.Box("IP"), RemoteServer,
				Ui.Fill("btnOK", "tbCode", "Administrator"), Ui.Box("远程连接成功")));
			Assert.Equal(Db.Remote, XmlForm.DataAccessProxy.User.RemotingUrl);
			Assert.Equal("", XmlForm.DataAccessProxy.DataAccess.Url);
			Assert.True(Ui.Run(() => new Init().RemotingLogout(true), Ui.Box("断开远程连接", "Yes"), Ui.Box("远程连接已经断开")));
			Assert.Equal("", XmlForm.DataAccessProxy.User.RemotingUrl);
		}

		[Fact]
		public void ARedirectedLoginDownloadsTheMasterDataWhenAsked()
		{
			Db.Start();
			// With the Download option set to 1, the redirected login writes the master tables to
			// XML files in the working directory.
			Db.Local.ExecSQL("Business", "update SysOption set Value = 1 where Name = 'Download'");
			Db.Local.ExecSQL("Business", "insert into ProductClass values ('0001', '饮料')");
			File.Delete("ProductClass.xml");
			Assert.True(Ui.Run(() => new Init().RedirectLogin(), RemoteServer,
				Ui.Fill("btnOK", "tbCode", "Administrator"), Ui.Box("远程连接成功")));
			Assert.Contains("饮料", File.ReadAllText("ProductClass.xml"));
			Assert.True(File.Exists("ProductColor.xml"));
		}

		[Fact]
		public void TheDomainCodeTakesTwoLettersOrDigits()
		{
			InputDomainName dlg = new InputDomainName();
			TextBox box = Ui.Get<TextBox>(dlg, "tbDomainName");
			foreach (char c in "#a\b")
			{
				KeyPressEventArgs e = new KeyPressEventArgs(c);
				// OnKeyPress is protected, so it is invoked by reflection. Handled is true only
				// for '#', which means a letter and backspace are let through.
				typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { e });
				Assert.Equal(c == '#', e.Handled);
			}
			// Three characters are refused. " X9 " is taken trimmed to X9.
			Ui.Run(() => dlg.ShowDialog(), Ui.Fill("btOK", "tbDomainName", "ABC"), Ui.Box("域名只能是"), Ui.Fill("btOK", "tbDomainName", " X9 "));
			Assert.Equal("X9", InputDomainName.DomainName);
		}

		[Fact]
		public void SelectDatabaseLeavesOutTheCurrentOneAndFallsBackToBusiness()
		{
			Db.Account("Business");
			Db.Account("Business2");
			// The current account is left out, so the other one is returned. Once Business is
			// unlisted, Business is still returned even though only Business2 is listed.
			Assert.Equal("Business", new Init().SelectDatabase("Business2", null));
			Db.Local.ExecSQL("master", "delete from Account where DatabaseName = 'Business'");
			Assert.Equal("Business", new Init().SelectDatabase("Business2", null));
			Assert.Equal(1, Business.Sys.Account.Number);
		}

		[Fact]
		public void CheckSystemAdministratorAddsTheSystemGroupOnlyWhenMissing()
		{
			Db.Account("Business");
			Assert.True(new Init().CheckSystemAdministrator("Business", ""));
			Db.Local.ExecSQL("Business", "delete from Users");
			// Administrator is added again as a system user, but the group count stays at 1, so
			// the System group is not duplicated.
			Assert.True(new Init().CheckSystemAdministrator("Business", ""));
			Assert.Equal(1L, Db.Value("Business", "select count(*) from UserGroup"));
			Assert.Equal(1L, Db.Value("Business", "select count(*) from Users where Code = 'Administrator' and IsSys = 1"));
		}

		[Fact]
		public void DownloadToXmlGivesZeroForABlankName()
		{
			// The table name is whitespace only.
			Assert.Equal(0, new Init().DownloadToXML("Region", " ", "Region.xml", "select * from Region"));
		}
	}
}
