/*
 * Manages the client's session: choosing an account database, making sure a system administrator
 * record exists, showing the login dialog and loading per-database settings, and entering or
 * leaving two remote modes. The two remote modes are checked through
 * Business.Sys.DataAccess.IsRemotingLogin and IsRemotingConnect; entering one calls
 * XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode with a URL, and leaving resets it with
 * "". Before a switch, Backup snapshots the static Business.Sys settings classes, and Restore puts
 * them back when a login fails or a remote session ends, so the two calls must stay paired. Login
 * is the shared path: SelectDatabase, then CheckSystemAdministrator, then LoginForm, then SetInit,
 * which may download reference tables to XML and run an init script.
 */
using System;
using System.Collections;
using System.Data;
using Business.Sys;
using XmlForm.DataAccessProxy;
using XmlForm.XForm;

namespace Business.Document
{
	/// <summary>
	/// Holds no fields of its own; the session it works on lives in static members of Business.Sys
	/// and XmlForm.DataAccessProxy, so every instance acts on the same session.
	/// </summary>
	public class Init
	{
		/// <summary>
		/// 本地登录
		/// </summary>
		/// <returns></returns>
        public bool LocalLogin()
        {
            // Today's date and the date seven days earlier are stored before the dialogs open, so
            // they are set even if the login is cancelled.
            SelectDate();
            // An empty URL makes SelectDatabase and the other proxy calls use their local, no-URL
            // constructors.
            return Login("");
        }

		/// <summary>
		/// 同步退出前的log off
		/// </summary>
		/// <returns></returns>
        public bool Logout()
        {
            try
            {
                // The server is told this host is leaving through a proxy built with no URL; any
                // exception becomes false, which ChangeDatabase treats as a reason to stop.
                XmlForm.DataAccessProxy.User User = new XmlForm.DataAccessProxy.User();
                return User.ServerLogout(Business.Sys.User.HostName);
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// 远程连接
		/// </summary>
		/// <returns></returns>
        public bool RedirectLogin()
        {
            System.Windows.Forms.MessageBoxButtons MessageBoxButton;
            System.Windows.Forms.MessageBoxIcon MessageBoxIcon;
            System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton;

            // Redirect mode is already active, so nothing is changed and the call still counts as
            // a success.
            if (Business.Sys.DataAccess.IsRemotingLogin())	//本地远程已经登录
            {
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("您已经远程登录",
                    "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                return true;
            }

            // Remote-connect mode is active, so the proxy is pointed back at the stored
            // RemotingUrl instead of asking for a new address; no new login is done.
            if (Business.Sys.DataAccess.IsRemotingConnect()) // 再次进入远程连接状态
            {
                XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode(XmlForm.DataAccessProxy.User.RemotingUrl);
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("您已经远程登录",
                    "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                return true;
            }
            // Open forms are closed before the server changes, so no form keeps working against
            // the previous database.
            XForm.CloseAllForm();
            InputIP frmInputIP = new InputIP();
            if (frmInputIP.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;


            string url = frmInputIP.Url;

            // The proxy is switched to the new address before Backup, and Backup runs before Login
            // overwrites the static settings, so Restore can bring back the local session's
            // values.
            XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode(url);
            Backup();
            // Set after Backup, so the snapshot holds the earlier value; SetInit's
            // RemotingLoadDocument reads this flag to decide whether to download tables.
            Business.Sys.Version.IsRemoting = true;

            bool ret = Login(url);
            if (ret == false)
            {
                // On a failed or cancelled remote login, the saved settings come back and the
                // proxy mode is reset to "", returning to the local session.
                Restore();
                XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");
            }
            else
            {
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Information;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("远程连接成功", "提示",
                    MessageBoxButton, MessageBoxIcon);
            }
            return ret;
        }

		/// <summary>
		/// 离开远程
		/// </summary>
		/// <param name="bPrompt"></param>
		/// <returns></returns>
        public bool RedirectLogout(bool bPrompt)
        {
            // Returns true at once when redirect mode is not active, because there is nothing to
            // leave.
            if (!Business.Sys.DataAccess.IsRemotingLogin())
                return true;

            if (bPrompt)
            {
                System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.YesNo;
                System.Windows.Forms.MessageBoxIcon MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Question;
                System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("您真的想要关闭远程连接吗？",
                    "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                // Any answer other than Yes leaves the remote session open and reports false.
                if (result != System.Windows.Forms.DialogResult.Yes)
                    return false;
            }
            try
            {
                XForm.CloseAllForm();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                XmlForm.DataAccessProxy.User User = new XmlForm.DataAccessProxy.User();
                // The server logout goes through a proxy built with no URL; the proxy mode and
                // settings change only when it reports success, otherwise the session stays
                // remote.
                bool ok = User.ServerLogout(Business.Sys.User.HostName);
                if (ok)
                {
                    // Restore runs only when remote-connect mode is not also active;
                    // RemotingLogout has the mirror check, so when both modes are active the one
                    // ended second restores the snapshot.
                    if (!Business.Sys.DataAccess.IsRemotingConnect())
                        Restore();
                    XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                // The closing message is shown whenever bPrompt is true, whatever the server
                // logout returned.
                if (bPrompt)
                {
                    System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                    System.Windows.Forms.MessageBoxIcon MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                    System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                    System.Windows.Forms.MessageBox.Show("远程连接已经关闭",
                        "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                }

                return ok;
            }
            catch (Exception ex)
            {
                // On an exception the cursor is reset and false is returned; forms already closed
                // stay closed and the proxy mode is left as it was.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                return false;
            }
        }
		/// <summary>
		/// 正常情况下的注销
		/// </summary>
		/// <returns></returns>
		public bool Relogin()
		{
			XmlForm.XForm.XForm.CloseAllForm();

			// Only the user settings are saved here, not the full Backup set, because the database
			// stays the same.
			Business.Sys.User.Backup();
			Logout();
			string DatabaseName = Business.Sys.User.DataBaseName;
			// The same database and an empty URL are reused, so no database selection or
			// administrator check happens.
			LoginForm dlg = new LoginForm(DatabaseName, "");
			dlg.ShowDialog();
			if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				// Cancelling puts back the previous user settings.
				Business.Sys.User.Restore();
				return false;
			}

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            
			// Unlike Login and ChangeDatabase, only the user's permissions are reloaded; SetInit
			// is not called.
			bool result = Business.Sys.User.LoadUserPermission(DatabaseName);
			if (result == false)
			{
				Business.Sys.User.Restore();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return false;
			}

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			return result;
		}
		/// <summary>
		/// 开始登录,此处包括了CheckSystemAdministrator(),为了在换数据库时也能进行查看
		/// </summary>
		/// <returns></returns>
        public bool Login(string url)
        {
            // Passing null excludes no database; null or "" means the user cancelled or
            // SelectDatabase already showed an error.
            string DatabaseName = SelectDatabase(null, url);
            if (DatabaseName == null || DatabaseName == "")
                return false;

            // The administrator check runs before the login dialog so that an Administrator
            // account exists to log in with.
            if (!CheckSystemAdministrator(DatabaseName, url))
                return false;

            LoginForm dlg = new LoginForm(DatabaseName, url);
            dlg.ShowDialog();
            if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return false;
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // CreateDomainName is true here, so SetInit may ask for a domain and also runs the
            // download and the Init.txt script.
            bool result = SetInit(DatabaseName, true);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            return result;
        }

		/// <summary>
		/// 远程进入
		/// </summary>
		/// <returns></returns>
        public bool RemotingLogin()
        {
            System.Windows.Forms.MessageBoxButtons MessageBoxButton;
            System.Windows.Forms.MessageBoxIcon MessageBoxIcon;
            System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton;

            // Forms are closed before the mode checks, unlike RedirectLogin, which closes them
            // only after its checks pass.
            XmlForm.XForm.XForm.CloseAllForm();

            if (Business.Sys.DataAccess.IsRemotingConnect())	//远程进入已经连接
            {
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("您已经远程登录", "提示",
                    MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                return true;
            }

            if (Business.Sys.DataAccess.IsRemotingLogin()) // 从远程连接中重新进入
            {
                // An active redirect session becomes remote-connect mode: its current proxy URL is
                // kept in RemotingUrl and the proxy mode is reset to "", without a new login.
                XmlForm.DataAccessProxy.User.RemotingUrl = XmlForm.DataAccessProxy.DataAccess.Url;
                XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("您已经远程登录", "提示", 
                    MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                return true;
            }

            InputIP frmInputIP = new InputIP();
            if (frmInputIP.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return false;

            string url = frmInputIP.Url;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The proxy points at url only while Login runs and is reset to "" right after,
            // whether the login worked or not; after that the address survives only in
            // RemotingUrl.
            XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode(url);
            Backup();

            bool ret = Login(url);
            XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");

            if (ret == true)
            {
                // RemotingUrl is set only on success; RemotingLogout builds its proxy from this
                // value.
                XmlForm.DataAccessProxy.User.RemotingUrl = url;
                MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Information;
                MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.MessageBox.Show("远程连接成功", "提示", 
                    MessageBoxButton, MessageBoxIcon);
            }
            else{
                // Unlike RedirectLogin, Version.IsRemoting is not set here, so the table download
                // in SetInit depends on its earlier value.
                Restore();
            }
            return ret;
        }

        /// <summary>
        /// Ends remote-connect mode: returns true at once when it is not active, and false when the
        /// user declines or the server logout fails or throws.
        /// </summary>
        public bool RemotingLogout(bool bPrompt)
        {
            if (!Business.Sys.DataAccess.IsRemotingConnect())
                return true;

            if (bPrompt)
            {
                System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.YesNo;
                System.Windows.Forms.MessageBoxIcon MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Question;
                System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("您真的想要断开远程连接吗？",
                    "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                if (result != System.Windows.Forms.DialogResult.Yes)
                    return false;
            }
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                XForm.CloseAllForm();

                // The proxy is built with RemotingUrl explicitly, because RemotingLogin reset the
                // shared proxy mode to "" after logging in.
                XmlForm.DataAccessProxy.User User = new XmlForm.DataAccessProxy.User(XmlForm.DataAccessProxy.User.RemotingUrl);
                bool ok = User.ServerLogout(Business.Sys.User.HostName);
                if (ok)
                {
                    if (!Business.Sys.DataAccess.IsRemotingLogin()) // 远程连接里面没有远程登录才退出
                    {
                        // Restore runs while the proxy mode points at RemotingUrl, and the mode is
                        // reset to "" afterwards; this happens only when redirect mode is not also
                        // active.
                        XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode(XmlForm.DataAccessProxy.User.RemotingUrl);
                        Restore();
                        XmlForm.DataAccessProxy.User.ChangeRemotingConnectMode("");
                    }

                    // The stored address is cleared only after a successful server logout, so a
                    // failed logout leaves remote-connect mode in place.
                    XmlForm.DataAccessProxy.User.RemotingUrl = "";
                }

                if (bPrompt)
                {
                    System.Windows.Forms.MessageBoxButtons MessageBoxButton = System.Windows.Forms.MessageBoxButtons.OK;
                    System.Windows.Forms.MessageBoxIcon MessageBoxIcon = System.Windows.Forms.MessageBoxIcon.Warning;
                    System.Windows.Forms.MessageBoxDefaultButton MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1;
                    System.Windows.Forms.MessageBox.Show("远程连接已经断开",
                        "提示", MessageBoxButton, MessageBoxIcon, MessageBoxDefaultButton);
                }
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return ok;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                return false;
            }
        }
		/// <summary>
		/// 选择日期
		/// </summary>
		private void SelectDate()
		{	
			//选择当天为系统当前日
			Business.Sys.User.Date = DateTime.Today.ToString("yyyy-MM-dd");
			Business.Sys.User.DDate = DateTime.Today;
			// A TimeSpan of minus seven days; both dates are stored as DateTime and as yyyy-MM-dd
			// strings.
			System.TimeSpan ts = new TimeSpan(-7,0,0,0);
			System.DateTime date7DayAgo = Business.Sys.User.DDate.Add(ts);
			Business.Sys.User.DDate7DayAgo = date7DayAgo;
			Business.Sys.User.Date7DayAgo = date7DayAgo.ToString("yyyy-MM-dd");
		}
		/// <summary>
		/// 选择商务之星数据库对话框
		/// </summary>
		/// <returns></returns>
        public string SelectDatabase(string DatabaseName, string url)
        {
            string AccountName = null;
            string AccountRemark = null;

            XmlForm.DataAccessProxy.User User;

            // A null or empty url uses the local proxy, any other value the proxy for that
            // address.
            if (url == null || url == "")
                User = new XmlForm.DataAccessProxy.User();
            else User = new XmlForm.DataAccessProxy.User(url);
            ArrayList Databases = new ArrayList();

            ArrayList DatabaseList = User.GetDatabaseNameList();
            // An empty or null list shows "no account set to choose" and returns null, which every
            // caller treats as a stop.
            if (DatabaseList == null || DatabaseList.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("无账套选", "提示",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return null;
            }

            Collection.ArrayListCopy(Databases, DatabaseList);
            // The count covers every database before the current one is removed; ChangeDatabase
            // refuses to run while it is 1 or less.
            Business.Sys.Account.Number = Databases.Count;	// 账套数，在ChangeDatabase要用到

            if (DatabaseName != null)
            {
                DatabaseName = DatabaseName.Trim();

                // When a current database name is given, its entry is removed so only other
                // databases are offered; the break stops after the first match, because removing
                // from an ArrayList during foreach would make the next step throw.
                foreach (XmlForm.DataAccess.User.AccountStruct Account in Databases)
                    if (Account.DatabaseName == DatabaseName)
                    {
                        Databases.Remove(Account);
                        break;
                    }
            }

            int count = Databases.Count;

            // With more than one choice the user picks in a dialog; only Cancel aborts, and this
            // path does no connection test.
            if (count > 1)
            {
                SelectedDataBaseName SelectedDataBaseName = new SelectedDataBaseName(Databases, url);
                if (SelectedDataBaseName.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                    return null;

                AccountName = SelectedDataBaseName.AccountName;
                AccountRemark = SelectedDataBaseName.AccountRemark;
            }
            else
            {
                // With one remaining database it is chosen without asking; for example, a list of
                // A and B with A current leaves B, which is selected directly.
                if (count == 1)
                {
                    AccountName = ((XmlForm.DataAccess.User.AccountStruct)Databases[0]).DatabaseName;
                    AccountRemark = ((XmlForm.DataAccess.User.AccountStruct)Databases[0]).Remark;
                }
                else if (count == 0)	//未选数据库，重新设置成默认值
                {
                    AccountName = "Business";
                    AccountRemark = "商务管理系统数据库";
                }

                XmlForm.DataAccessProxy.DataAccess DataAccess;
                if (url == null || url == "")
                    DataAccess = new XmlForm.DataAccessProxy.DataAccess();
                else  DataAccess = new XmlForm.DataAccessProxy.DataAccess(url);

                // A TestDatabaseConnect result below 1 is treated as the database not existing;
                // the message names the account and its remark.
                if (DataAccess.TestDatabaseConnect(AccountName) < 1)
                {
                    System.Windows.Forms.MessageBox.Show("账套(" + AccountName + ")" + AccountRemark + "不存在", "提示",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    return null;
                }
            }

            return AccountName;
        }

		/// <summary>
		/// Snapshots nine static settings classes; Restore puts back the same nine in the same
		/// order, so a class added to one list must be added to the other.
		/// </summary>
		private void Backup()
		{
			Business.Sys.Domain.Backup();
			Business.Sys.Version.Backup();
			Business.Sys.User.Backup();
			Business.Sys.SysOption.Backup();
			Business.Sys.Account.Backup();
			Business.Sys.CostMode.Backup();
			Business.Sys.Storehouse.Backup();
			Business.Sys.Table.Backup();
			Business.Sys.DefaultValue.Backup();
		}
		private void Restore()
		{
			Business.Sys.Domain.Restore();
			Business.Sys.Version.Restore();
			Business.Sys.User.Restore();
			Business.Sys.SysOption.Restore();
			Business.Sys.Account.Restore();
			Business.Sys.CostMode.Restore();
			Business.Sys.Storehouse.Restore();
			Business.Sys.Table.Restore();
			Business.Sys.DefaultValue.Restore();
		}
		/// <summary>
		/// 换数据库
		/// </summary>
		public void ChangeDatabase()
		{
            // Needs Read permission on the ChangeDatabase function.
            if (!Business.Sys.User.Permission("ChangeDatabase", "Read"))
            {
                System.Windows.Forms.MessageBox.Show("对不起，您无此读权限",
                    "警告", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }
			// Account.Number comes from the last SelectDatabase call; 1 or less means there is no
			// other database to switch to.
			if (Business.Sys.Account.Number <= 1)
			{
                System.Windows.Forms.MessageBox.Show("无账套选", "提示",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				return;
			}
			// Both remote modes are ended without prompts so the switch happens on the local
			// server, and Backup runs after them, so the snapshot holds the settings those logouts
			// left.
			RedirectLogout(false);
			RemotingLogout(false);
			XmlForm.XForm.XForm.CloseAllForm();
			Backup();
			string DatabaseName = Business.Sys.User.DataBaseName;
			// If the server logout fails, the method stops; forms are already closed and the
			// snapshot is not restored.
			if (Logout() == false)
				return;

			// The current database is excluded from the choice; a null url means the local server.
			string NewDatabaseName = SelectDatabase(DatabaseName, null);
			if (NewDatabaseName != null && NewDatabaseName != "" &&
				CheckSystemAdministrator(NewDatabaseName, ""))
			{
				LoginForm dlg = new LoginForm(NewDatabaseName, null);
				dlg.ShowDialog();
				if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		        
					// On success the method returns and the new session stands; if SetInit fails,
					// the server is logged out of again before the old session is restored.
					bool result = SetInit(NewDatabaseName, true);
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					if (result == true)
						return;

					Logout();
				}
			}

			// Reached on cancel, failed selection, failed administrator check or failed SetInit;
			// the previous settings come back before the old user is logged in again.
			Restore();

			try
			{
                XmlForm.DataAccessProxy.User User = new XmlForm.DataAccessProxy.User();
				// Logs the restored user back in to the previous database with the values Restore
				// put back.
				User.ServerLogin(Business.Sys.User.Id,
                    Business.Sys.User.Code,
                    Business.Sys.User.Name,
                    Business.Sys.User.HostName,
					Business.Sys.User.IPAddress,
					Business.Sys.User.DataBaseName,
					false);

				//加载控件配置信息
				Config Config = new Config();
				// Reloads the function definitions for the restored database.
				Config.ReadFuncDef(Business.Sys.User.DataBaseName);
			}
			catch (Exception err)
			{
                System.Windows.Forms.MessageBox.Show(err.Message, "警告", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
				return;
			}
		}

		/// <summary>
		/// 置初值
		/// </summary>
		/// <param name="DatabaseName"></param>
		/// <returns></returns>
		public bool SetInit(string DatabaseName, bool CreateDomainName)
		{
			// Business.Sys.Init does the actual loading; this method adds the domain prompt and
			// the steps after loading.
			Business.Sys.Init Init = new Business.Sys.Init();
			// The domain prompt appears only for a full init on a local session (neither remote
			// mode) when SetDefault cannot find a DomainName in the Version table.
			if (CreateDomainName &&
                !Business.Sys.DataAccess.IsRemotingLogin() &&
                !Business.Sys.DataAccess.IsRemotingConnect() &&
                !Init.SetDefault(DatabaseName, "Version", "select top 1 DomainName from Version", null))
			{
                System.Windows.Forms.MessageBox.Show("在建立账套时没有输入域名，请输入域名",
                    "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				InputDomainName dlg = new InputDomainName();
				dlg.ShowDialog();
				// The dialog's constructor resets the static DomainName to "", so closing it
				// without a valid entry ends the init with false.
				if (InputDomainName.DomainName == "")
					return false;
				if (dlg.WriteDomainName(DatabaseName, InputDomainName.DomainName) == false)
					return false;
			}

			bool result =  Init.SetInit(DatabaseName, CreateDomainName);
			// Only after a successful full init are the reference tables downloaded and the
			// Init.txt script run; the script's result becomes the return value. When
			// CreateDomainName is false both steps are skipped.
			if (result == true && CreateDomainName != false)
			{
                RemotingLoadDocument();
                XmlForm.Sys.Init xInit = new XmlForm.Sys.Init();
				return xInit.Load("Init.txt");
			}
			return true;
		}
		/// <summary>
		/// 组权限
		/// </summary>
		public void SetUserGroupPermission()
		{
            GroupPermissionForm GroupPermissionForm = new GroupPermissionForm();
			GroupPermissionForm.ShowDialog();
		}
		/// <summary>
		/// 人员权限
		/// </summary>
		public void SetUserPermission()
		{
            UserPermissionForm UserPermissionForm = new UserPermissionForm();
			UserPermissionForm.ShowDialog();
		}
		/// <summary>
		/// 改密码
		/// </summary>
		public void ChangePassword()
		{
            PasswordForm PasswordForm = new PasswordForm();
            PasswordForm.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            PasswordForm.Dispose();
		}
		/// <summary>
		/// Administrator在登录前首先要进入账套并查看合法性
		/// </summary>
		/// <param name="DatabaseName"></param>
		/// <returns></returns>
        public bool CheckSystemAdministrator(string DatabaseName, string url)
        {
            // The wait cursor is reset in the finally block on every path, including early
            // returns.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            try
            {
                // The url is passed through as given, so "" and null reach the proxy constructor
                // unchanged.
                XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess(url);

                // Looks for any user flagged IsSys = 1; a null result means no system
                // administrator exists yet.
                object iResult = DataAccess.GetDBFieldValue(DatabaseName, "select top 1 UserID from Users Where IsSys = 1");

                if (iResult == null)	//检查
                {
                    // The System group must exist first, because the new Administrator row takes
                    // its GroupID.
                    if (!CheckSystemUserGroup(DatabaseName))
                        return false;
                    object GroupID = DataAccess.GetDBFieldValue(DatabaseName, "select top 1 GroupID from UserGroup  Where Name = 'System'");
                    // If the group ID still cannot be read, no user is inserted and the method
                    // returns true.
                    if (GroupID != null)
                    {
                        string strGroupID = Convert.ToString(GroupID);
                        if (!DataAccess.ExecSQL(DatabaseName, "insert Users (GroupID, Code, Name,IsSys) values('" + strGroupID + "', 'Administrator','系统管理员',1)"))
                            return false;
                    }
                }
            }
            catch (System.Data.OleDb.OleDbException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (System.Data.SqlClient.SqlException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (System.Net.Sockets.SocketException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (Exception err)
            {
                // The text compared here is the Chinese .NET message for a null-reference error
                // ("Object reference not set to an instance of an object."); that error returns
                // false without a message box, every other error is shown.
                if (err.Message != "未将对象引用设置到对象的实例。")
                    System.Windows.Forms.MessageBox.Show(err.Message, "警告",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            return true;
        }
		/// <summary>
		/// 检查UserGroup中的系统组，如没有则补上一个（防止不小心将系统组删除）
		/// </summary>
		/// <returns></returns>
        private bool CheckSystemUserGroup(string DatabaseName)
        {
            try
            {
                XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();

                object iResult = DataAccess.GetDBFieldValue(DatabaseName, "select top 1 GroupID from UserGroup  Where Name = 'System'");
                // A null result means no group named System, so one is inserted with IsSys = 1.
                if (iResult == null)
                {
                    if (!DataAccess.ExecSQL(DatabaseName, "insert UserGroup (Name, Caption,IsSys) values('System', '系统',1)"))
                        return false;
                }
            }
            catch (System.Data.OleDb.OleDbException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (System.Data.SqlClient.SqlException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (System.Net.Sockets.SocketException err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "警告", 
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            catch (Exception err)
            {
                if (err.Message != "未将对象引用设置到对象的实例。")
                    System.Windows.Forms.MessageBox.Show(err.Message, "警告",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }
		/// <summary>
		/// Returns the first field of a query, or null for a null RegexSql result, no row or any
		/// exception, so callers cannot tell those cases apart.
		/// </summary>
		public static object Sql(string strSql)
		{
            try
            {
				// XFormYaccClass.RegexSql processes the statement before it runs; a null result
				// stops the query.
				string res=XmlForm.XForm.XFormYaccClass.RegexSql(strSql,null);
				if (res==null)return null;
                XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
				// The query runs through the proxy with the user's HostName as the first argument.
				return (DataAccess.GetFieldValue(Business.Sys.User.HostName,res));
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// 默认值
		/// </summary>
		/// <param name="TableName"></param>
		/// <param name="CondtionSQL"></param>
		/// <returns></returns>
		public bool SetDefaultValue(string DatabaseName, string TableName, string CondtionSQL/*条件语句*/, string InsrtSQL/*插入语句*/)
		{
			// A null table name or condition, or one that is empty after trimming, returns false
			// without querying.
			if (TableName == null || CondtionSQL == null)
				return false;
			TableName = TableName.Trim();
			CondtionSQL = CondtionSQL.Trim();
			if (InsrtSQL != null)
				InsrtSQL = InsrtSQL.Trim();

			if (TableName == "" || CondtionSQL == "")
				return false;

			try
			{
				object o = Sql(CondtionSQL);
				// When the lookup finds nothing and an insert statement is given, the row is
				// inserted and the lookup repeated; for example, an empty table gets its row and
				// the second lookup returns the new value.
				if (o == null && InsrtSQL != null && InsrtSQL != "")
				{
					XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
					DataAccess.ExecuteSQL(Business.Sys.User.HostName, InsrtSQL);

					o = Sql(CondtionSQL);
				}

				if (o != null)
				{
					// The value is stored as the default for TableName; any exception falls
					// through to false.
					Business.Sys.DefaultValue.SetDefault(TableName, o);
					return true;
				}
			}
			catch
			{
			}

			return false;
		}
		/// <summary>
		/// 开机即运行的程序
		/// </summary>
		public bool StartLoad(string strFileName)
		{
			// With the StartAutoPrompt option off, nothing is loaded and false is returned.
			if (SysOption.GetBoolOption("StartAutoPrompt") == false)
				return false;

			XmlForm.Sys.Init xInit = new XmlForm.Sys.Init();
			return xInit.Load(strFileName);
		}
		/// <summary>
		/// Returns 1 on success, 0 for a null or blank argument or a general failure, and -1 for a
		/// socket error; RemotingLoadDocument stops only on -1.
		/// </summary>
		public int DownloadToXML(string TableName, string xsdName, string xmlName, string strSql){

            try
            {
                // TableName is checked for null but, unlike the others, may be empty after
                // trimming.
                if (TableName == null)
                    return 0;
                TableName = TableName.Trim();

                if (xsdName == null)
                    return 0;
                xsdName = xsdName.Trim();
                if (xsdName == "")
                    return 0;
                if (xmlName == null)
                    return 0;
                xmlName = xmlName.Trim();
                if (xmlName == "")
                    return 0;
                if (strSql == null)
                    return 0;
                strSql = strSql.Trim();
                if (strSql == "")
                    return 0;

                DataSet Ds = new DataSet();
                XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
                // The schema is read first, so the merged rows take the table structure defined in
                // the .xsd file.
                Ds.ReadXmlSchema(xsdName);
                Ds.Merge(DataAccess.DataSetLoad(Business.Sys.User.HostName, TableName, strSql));
                // Marks the merged rows as unchanged before writing.
                Ds.AcceptChanges();
                // WriteSchema stores the schema inside the XML file together with the data.
                Ds.WriteXml(xmlName, XmlWriteMode.WriteSchema);
            }
            catch (System.Net.Sockets.SocketException e)
            {
                return -1;
            }
            catch (Exception e)
            {
                return 0;
            }
            return 1;
		}
        public bool RemotingLoadDocument()
        {
            // Downloads run only when the session is marked remote and the Download option is on;
            // otherwise true is returned with no work.
            if(Business.Sys.Version.IsRemoting && Business.Sys.SysOption.GetBoolOption("Download"))
            {
                // Several queries leave out rows whose key or Class equals '%'.
                int ret=DownloadToXML("Storehouse", "Storehouse.xsd", "Storehouse.xml", "Select * from Storehouse  Where StorehouseID != '%'");
                // Only a socket error (-1) stops the sequence with false; a 0 result lets the next
                // table download anyway.
                if(ret<0)return false;
                ret=DownloadToXML("ProductClass", "ProductClass.xsd", "ProductClass.xml", "Select * from ProductClass Where Class != '%'");
                if(ret<0)return false;
                ret=DownloadToXML("Product", "Product.xsd", "Product.xml", "Select * from Product");
                if(ret<0)return false;
                ret=DownloadToXML("ProductUnit", "ProductUnit.xsd", "ProductUnit.xml", "Select * from ProductUnit");
                if(ret<0)return false;
                ret=DownloadToXML("ProductModel", "ProductModel.xsd", "ProductModel.xml", "Select * from ProductModel");
                if(ret<0)return false;
                ret=DownloadToXML("ProductBarcode", "ProductBarcode.xsd", "ProductBarcode.xml", "Select * from ProductBarcode");
                if(ret<0)return false;
                ret=DownloadToXML("Region", "Region.xsd", "Region.xml", "select * from Region where Class != '%'");
                if(ret<0)return false;
                ret=DownloadToXML("Customer", "Customer.xsd", "Customer.xml", "select * from Customer");
                if(ret<0)return false;
                ret=DownloadToXML("Supplier", "Supplier.xsd", "Supplier.xml", "select * from Supplier");
                if(ret<0)return false;                
                ret=DownloadToXML("Depart", "Depart.xsd", "Depart.xml", "select * from Depart where Class != '%'");
                if(ret<0)return false;  
                ret=DownloadToXML("Employee", "Employee.xsd", "Employee.xml", "select * from Employee where EmployeeID != '%'");
                if(ret<0)return false;
                ret=DownloadToXML("ProductColor", "ProductColor.xsd", "ProductColor.xml", "Select * from ProductColor");
                if(ret<0)return false;
            }
            return true;
        }
        /// <summary>
        /// 新建用户时检查账套
        /// </summary>
        /// <returns></returns>
		public int CreateNewDatabase()
		{
			// Returns -1 on error, 0 when a new database was created, 1 when exactly one exists
			// and is selected, and 2 when several exist.
			XmlForm.DataAccessProxy.DataAccess DataAccess;
			XmlForm.DataAccessProxy.User User;
			ArrayList Databases;

			try
			{
				DataAccess = new XmlForm.DataAccessProxy.DataAccess();
				User = new XmlForm.DataAccessProxy.User();
				Databases = User.GetDatabaseNameList();
			}
			catch (Exception err)
			{
				System.Windows.Forms.MessageBox.Show("取账套列表出错：" + err.Message, "商务之星.NET",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
				return (-1);
			}

			if (Databases.Count == 0)
			{
				string DatabaseName = "Business";
				string DatabaseRemark = "商务管理系统数据库";
				string NewName = "Business";
				int count = 0;
				object o;
				// Probes master's sysdatabases for a free name: if Business and Business1 both
				// exist, the loop ends with Business2.
				while (true)
				{
					try
					{
						o = DataAccess.GetDBFieldValue("master", "select [name] from sysdatabases where [name]='" + DatabaseName + "'");
					}
					catch
					{
						// A failed probe ends the method with -1.
						return (-1);
					}
					if (o == null)	//无此数据库，就新建
					{
						break;
					}
					count++;
					DatabaseName = NewName + count.ToString();
				}

				EditAccount EditAccount = new EditAccount();
				// The new name is registered with AddNewDatabaseName and made the current database
				// only after CreateDataBase reports success.
				if (EditAccount.CreateDataBase(DatabaseName, DatabaseRemark) == true)
				{
					try
					{
						User.AddNewDatabaseName(DatabaseName, DatabaseRemark);
						Business.Sys.User.DataBaseName = DatabaseName;
						Business.Sys.User.DataBaseRemark = DatabaseRemark;
					}
					catch (Exception err)
					{
						System.Windows.Forms.MessageBox.Show("建账套(" + DatabaseName + ")" + DatabaseRemark + "出错：" + err.Message, 
							"商务之星.NET", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
						return (-1);
					}
					return (0);
				}
				else
					return (-1);
			}
			else if (Databases.Count == 1)
			{
				// With a single database, its name and remark become current without asking.
				Business.Sys.User.DataBaseName = ((XmlForm.DataAccess.User.AccountStruct)Databases[0]).DatabaseName;
				Business.Sys.User.DataBaseRemark = ((XmlForm.DataAccess.User.AccountStruct)Databases[0]).Remark;
				return (1);
			}
			else
				return (2);
		}
	}
}
