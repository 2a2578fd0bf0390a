/*
 * A modal dialog that changes the signed-in user's password. On load it shows
 * Business.Sys.User.Name, and both OK and Enter in the confirm box run Ok. Ok reloads the user's
 * Users row into a static DataSet shared by all instances. It checks the typed old password
 * against the stored one and checks that both new entries match, then asks for confirmation and
 * saves only the changed row through DataSetDirectSave. A successful save sets DialogResult to OK,
 * which closes the dialog; every failure path leaves it open so the user can retry.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Business.Sys;
using System.Net.Sockets;
using System.Data.Sql;
namespace Business.Document
{
	/// <summary>
	/// 更改用户口令Form 
	/// 提供用户更改口令功能其中改变必须正确输入旧口令，并确认输入新口令
	/// </summary>
	public class PasswordForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Static, so the same DataSet outlives each form instance; Ok clears it before every load.
		/// </summary>
		private static System.Data.DataSet ds = new System.Data.DataSet();
		private static XmlForm.DataAccessProxy.DataAccess da = new XmlForm.DataAccessProxy.DataAccess();
		
		#region 成员变量

		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Label lblExplain;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblShowUser;
		private System.Windows.Forms.Label lblOldPassword;
		private System.Windows.Forms.TextBox txbOldPassword;
		private System.Windows.Forms.Label lblNewPassword;
		private System.Windows.Forms.TextBox txbNewPassword;
		private System.Windows.Forms.Label lblConfirmNewPassword;
		private System.Windows.Forms.TextBox txbConfirmNewPassWord;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		public PasswordForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PasswordForm));
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.lblExplain = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblShowUser = new System.Windows.Forms.Label();
			this.lblOldPassword = new System.Windows.Forms.Label();
			this.txbOldPassword = new System.Windows.Forms.TextBox();
			this.lblNewPassword = new System.Windows.Forms.Label();
			this.txbNewPassword = new System.Windows.Forms.TextBox();
			this.lblConfirmNewPassword = new System.Windows.Forms.Label();
			this.txbConfirmNewPassWord = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.lblExplain);
			this.groupBox.Controls.Add(this.pictureBox);
			this.groupBox.Location = new System.Drawing.Point(5, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(403, 64);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			// 
			// lblExplain
			// 
			this.lblExplain.ForeColor = System.Drawing.Color.DarkBlue;
			this.lblExplain.Location = new System.Drawing.Point(56, 24);
			this.lblExplain.Name = "lblExplain";
			this.lblExplain.Size = new System.Drawing.Size(344, 32);
			this.lblExplain.TabIndex = 1;
			this.lblExplain.Text = "    设置当前操作人员进入系统口令，当口令改变时必须输入旧口令，在连续输入两次新口令后，并确认。";
			// 
			// pictureBox
			// 
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(6, 15);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(44, 43);
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(32, 75);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(72, 21);
			this.lblUser.TabIndex = 1;
			this.lblUser.Text = "用 户 名：";
			// 
			// lblShowUser
			// 
			this.lblShowUser.ForeColor = System.Drawing.Color.DarkBlue;
			this.lblShowUser.Location = new System.Drawing.Point(104, 75);
			this.lblShowUser.Name = "lblShowUser";
			this.lblShowUser.Size = new System.Drawing.Size(168, 21);
			this.lblShowUser.TabIndex = 2;
			// 
			// lblOldPassword
			// 
			this.lblOldPassword.Location = new System.Drawing.Point(32, 109);
			this.lblOldPassword.Name = "lblOldPassword";
			this.lblOldPassword.Size = new System.Drawing.Size(72, 16);
			this.lblOldPassword.TabIndex = 3;
			this.lblOldPassword.Text = "输入旧口令";
			// 
			// txbOldPassword
			// 
			this.txbOldPassword.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.txbOldPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.txbOldPassword.Location = new System.Drawing.Point(104, 104);
			this.txbOldPassword.Name = "txbOldPassword";
			this.txbOldPassword.PasswordChar = '*';
			this.txbOldPassword.Size = new System.Drawing.Size(160, 22);
			this.txbOldPassword.TabIndex = 4;
			this.txbOldPassword.Text = "";
			// 
			// lblNewPassword
			// 
			this.lblNewPassword.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.lblNewPassword.Location = new System.Drawing.Point(32, 141);
			this.lblNewPassword.Name = "lblNewPassword";
			this.lblNewPassword.Size = new System.Drawing.Size(72, 21);
			this.lblNewPassword.TabIndex = 5;
			this.lblNewPassword.Text = "输入新口令";
			// 
			// txbNewPassword
			// 
			this.txbNewPassword.AccessibleDescription = "\"ddd\"";
			this.txbNewPassword.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.txbNewPassword.Location = new System.Drawing.Point(104, 136);
			this.txbNewPassword.Name = "txbNewPassword";
			this.txbNewPassword.PasswordChar = '*';
			this.txbNewPassword.Size = new System.Drawing.Size(160, 22);
			this.txbNewPassword.TabIndex = 6;
			this.txbNewPassword.Text = "";
			// 
			// lblConfirmNewPassword
			// 
			this.lblConfirmNewPassword.Location = new System.Drawing.Point(32, 173);
			this.lblConfirmNewPassword.Name = "lblConfirmNewPassword";
			this.lblConfirmNewPassword.Size = new System.Drawing.Size(72, 21);
			this.lblConfirmNewPassword.TabIndex = 7;
			this.lblConfirmNewPassword.Text = "确认新口令";
			// 
			// txbConfirmNewPassWord
			// 
			this.txbConfirmNewPassWord.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.txbConfirmNewPassWord.Location = new System.Drawing.Point(104, 168);
			this.txbConfirmNewPassWord.Name = "txbConfirmNewPassWord";
			this.txbConfirmNewPassWord.PasswordChar = '*';
			this.txbConfirmNewPassWord.Size = new System.Drawing.Size(160, 22);
			this.txbConfirmNewPassWord.TabIndex = 8;
			this.txbConfirmNewPassWord.Text = "";
			this.txbConfirmNewPassWord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txbConfirmNewPassWord_KeyPress);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(311, 159);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "取  消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(311, 121);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "确  定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// PasswordForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(415, 204);
			this.ControlBox = false;
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txbConfirmNewPassWord);
			this.Controls.Add(this.txbNewPassword);
			this.Controls.Add(this.txbOldPassword);
			this.Controls.Add(this.lblConfirmNewPassword);
			this.Controls.Add(this.lblNewPassword);
			this.Controls.Add(this.lblOldPassword);
			this.Controls.Add(this.lblShowUser);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.groupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "PasswordForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "改变口令";
			this.Load += new System.EventHandler(this.PasswordForm_Load);
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Load函数窗体事件
		//PasswordForm加载事件 从当前操作人员属性Business.Sys.User.Name中取用户名
		private void PasswordForm_Load(object sender, System.EventArgs e)
		{
			// The user name comes from the static Business.Sys.User and is read once, when the
			// form loads.
			lblShowUser.Text = User.Name;
		}
		#endregion

		#region Click函数

		/// <summary>
		/// 确定按钮单击事件
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Ok();
		}
        //增加可视化保存方法==保存按钮更改口令或者回车就调用
		private void Ok()
		{
			// Clearing first matters because ds is static: without it, rows from an earlier
			// attempt would stay and be merged with the fresh load.
			ds.Clear();
			// Loads at most one row, the current user's, into a table named Users; single quotes
			// in the id are doubled so the value stays inside the SQL string literal.
			ds.Merge(da.DataSetDirectLoad(Business.Sys.User.HostName,				
				Business.Sys.User.DataBaseName,
				"Users", "Select top 1 * from Users where UserID = '" + Convert.ToString(Business.Sys.User.Id).Replace("'", "''") + "'"));

			//构造旧口令验证字符窜
			string password="";
			// Assumes the query found the user, since Rows[0] needs one row to exist; the
			// comparison that follows is plain string equality, so case and trailing spaces count.
			password=ds.Tables["Users"].Rows[0]["Password"].ToString();

			//新旧口令判断是否匹配
			if(txbOldPassword.Text==password)
			{
				//新口令两次输入判断是否一致
				if(txbNewPassword.Text == txbConfirmNewPassWord.Text)
				{
					//更改Users项中的口令属性
					DataRow r;
					// Gives the Users table a one-column primary key on its first column before
					// the row is edited.
					DataColumn[] keys = new DataColumn[1];
					keys[0] = ds.Tables["Users"].Columns[0];
					ds.Tables["Users"].PrimaryKey = keys;

					r = ds.Tables["Users"].Rows[0];

					// Here the new and confirm boxes are equal, so either text could be stored;
					// the edit marks the row Modified, so GetChanges below returns just this row.
					r["Password"] = txbConfirmNewPassWord.Text;		
	                
                    // The row is already edited when this question is asked, so the No branch must
                    // undo the edit.
                    DialogResult dialogResult = MessageBox.Show( "您真的要修改密码吗？",
                        "提示",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                    if (dialogResult == DialogResult.Yes)
                    {
                        this.Cursor=Cursors.WaitCursor;
                        #region 保存口令
                        try
                        {
                            // GetChanges sends only the modified Users row, not the whole DataSet.
                            da.DataSetDirectSave(
                                Business.Sys.User.HostName,
                                Business.Sys.User.DataBaseName,
                                ds.GetChanges(),
                                "Users");
                        }
                        catch (System.Data.OleDb.OleDbException ex)
                        {
                            // Each catch shows the message, restores the cursor and returns
                            // without setting DialogResult, so the dialog stays open; the Clear at
                            // the next attempt discards the pending edit.
                            MessageBox.Show(ex.Message,
                                "警告",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        catch (System.Data.SqlClient.SqlException ex)
                        {
                            MessageBox.Show(ex.Message,
                                "警告",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        catch (System.Net.Sockets.SocketException ex)
                        {
                            MessageBox.Show(ex.Message,
                                "警告",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message,
                                "警告",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            this.Cursor = Cursors.Default;
                            return;
                        }
                        #endregion
                    }
                    else
                    {
                        // Reverts the Password edit so ds holds the stored value again; the dialog
                        // stays open.
                        ds.RejectChanges();
                        return;
                    }

					// Setting DialogResult on a form shown with ShowDialog closes it and hands OK
					// back to the caller.
					DialogResult = DialogResult.OK;

					this.Cursor=Cursors.WaitCursor;
				}
				else MessageBox.Show("新口令不正确！请重新输入",
											"警告",
											MessageBoxButtons.OK,
											MessageBoxIcon.Warning);
			}	
			else MessageBox.Show("旧口令不正确！请重新输入",
										 "警告",
										 MessageBoxButtons.OK,
										 MessageBoxIcon.Warning);	
		}
        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// The form has no control box, so this button and a successful save are the ways to
			// close it.
			DialogResult = DialogResult.Cancel;
		}
        #endregion

        #region 公用方法
        //回车保存方法，调用Ok方法替代保存按钮==改变口令按钮

        private void txbConfirmNewPassWord_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only Enter in the confirm box triggers saving; Enter in the other two boxes is not
            // handled.
            if (e.KeyChar == (char)Keys.Enter)
            {
                Ok();
            }
        } 
        #endregion
	}
}
