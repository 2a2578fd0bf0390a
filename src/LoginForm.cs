/*
 * Modal login dialog for one account set. It looks up the typed operator code in that set's Users
 * table and checks the password. On a match it copies the operator into the static
 * Business.Sys.User fields and logs in on the data server. The OK button and Enter in the password
 * box both run Ok. Ok sets DialogResult.OK only after the lookup, the password check and the
 * server login have all passed without returning or throwing; any exception is shown as a warning
 * and the dialog stays open. An empty or null url makes both proxies use their parameterless
 * constructors; any other url is passed to them.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 操作员登录Form
	/// 按操作员代码在指定账套中查找操作员并核对口令，成功后在服务器上登录
	/// </summary>
	public class LoginForm : System.Windows.Forms.Form
	{
		#region 成员变量

		private string DatabaseName;	//账套名
		private string url;				//服务器地址，null或""为当前连接方式

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbCode;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="DatabaseName">登录的账套名</param>
		/// <param name="url">服务器地址，null或""为当前连接方式</param>
		public LoginForm(string DatabaseName, string url)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			this.DatabaseName = DatabaseName;
			this.url = url;
			lblDatabase.Text = DatabaseName;
		}

		#endregion

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbCode = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 22);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 5;
			this.label1.Text = "账　套：";
			// 
			// lblDatabase
			// 
			this.lblDatabase.ForeColor = System.Drawing.Color.DarkBlue;
			this.lblDatabase.Location = new System.Drawing.Point(96, 22);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(160, 16);
			this.lblDatabase.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(32, 54);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "操作员：";
			// 
			// tbCode
			// 
			this.tbCode.Location = new System.Drawing.Point(96, 50);
			this.tbCode.Name = "tbCode";
			this.tbCode.Size = new System.Drawing.Size(160, 21);
			this.tbCode.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(32, 86);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "口　令：";
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(96, 82);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(160, 21);
			this.tbPassword.TabIndex = 1;
			this.tbPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPassword_KeyPress);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 120);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(181, 120);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// LoginForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(290, 160);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbCode);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblDatabase);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LoginForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "操作员登录";
			this.ResumeLayout(false);

		}
		#endregion

		#region 消息函数

		/// <summary>
		/// 确定按钮单击事件
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Ok();
		}

		/// <summary>
		/// 取消按钮单击事件
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		//回车确认，调用Ok方法
		private void tbPassword_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				// Marks Enter as consumed so the text box does not also process the key.
				e.Handled = true;
				Ok();
			}
		}

		#endregion

		#region 公用方法

		/// <summary>
		/// 查找操作员并核对口令，成功后填写Business.Sys.User并在服务器上登录
		/// </summary>
		private void Ok()
		{
			try
			{
				XmlForm.DataAccessProxy.DataAccess da = (url == null || url == "")
					? new XmlForm.DataAccessProxy.DataAccess()
					: new XmlForm.DataAccessProxy.DataAccess(url);
				// The trimmed operator code is passed as the value for @p0, while the password box
				// text is compared below untrimmed.
				DataSet ds = da.DataSetDirectLoad(Business.Sys.User.HostName, DatabaseName, "Users",
					"select UserID, Code, Name, Password, IsSys from Users where Code = @p0",
					tbCode.Text.Trim());

				if (ds.Tables["Users"].Rows.Count == 0)
				{
					MessageBox.Show("操作员不存在，请重新输入", "提示",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				// If several rows share the code, only the first row returned is checked.
				DataRow row = ds.Tables["Users"].Rows[0];
				//口令为NULL时视为空口令
				string password = row["Password"].ToString();
				// Ordinal, case-sensitive comparison, so a difference in letter case or a trailing
				// space in the box fails the check.
				if (tbPassword.Text != password)
				{
					MessageBox.Show("口令不正确，请重新输入", "提示",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				// These static fields are set before the server login because they are read back
				// as its arguments.
				Business.Sys.User.Id = row["UserID"].ToString();
				Business.Sys.User.Code = row["Code"].ToString();
				Business.Sys.User.Name = row["Name"].ToString();
				// A NULL IsSys counts as false; otherwise Convert.ToBoolean decides, e.g. a
				// numeric 0 gives false and 1 gives true.
				Business.Sys.User.IsSys = row["IsSys"] == DBNull.Value ? false : Convert.ToBoolean(row["IsSys"]);
				Business.Sys.User.DataBaseName = DatabaseName;

				// Built by the same url rule as da above.
				XmlForm.DataAccessProxy.User User = (url == null || url == "")
					? new XmlForm.DataAccessProxy.User()
					: new XmlForm.DataAccessProxy.User(url);
				User.ServerLogin(Business.Sys.User.Id,
					Business.Sys.User.Code,
					Business.Sys.User.Name,
					Business.Sys.User.HostName,
					Business.Sys.User.IPAddress,
					Business.Sys.User.DataBaseName,
					false);
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, "警告",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Reached only when no return or exception happened above.
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion
	}
}
