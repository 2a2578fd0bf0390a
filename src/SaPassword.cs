/*
 * A small modal prompt for the SQL Server sa password, which callers read back through the static
 * Password field. OK, or Enter in the password box, copies the text into Password, sets
 * DialogResult to OK and closes the form. Cancel closes it with DialogResult set to Cancel and
 * leaves Password as the constructor reset it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Business.Controls;
using Microsoft.Win32;
using Business.Sys;
using System.Net.Sockets;
using System.Data.Sql;
namespace Business.Document
{
	/// <summary>
	/// SaPassword 的摘要说明。
	/// </summary>
	public class SaPassword : System.Windows.Forms.Form
	{
		#region 变量定义 系统所需变量，定义了用户口令Password 
		
		//用户口令——公用静态变量，方便引用
		public static string Password;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button tbOK;
		private System.Windows.Forms.Button tbCancel;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblExplain;
		private System.Windows.Forms.PictureBox pictureBox;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
		
		#region 系统方法
        /// <summary>
        /// 定义了SQL SERVER sa户口令公共变量Password
        /// 与作为构造函数赋初值为空
        /// </summary>
		public SaPassword()
		{
			InitializeComponent();
			// Resetting here means a cancelled prompt leaves an empty Password rather than the
			// value from an earlier prompt, because the field is shared by all instances.
			Password = "";
		}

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
        /// 窗体设计器生成的代码
        /// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SaPassword));
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.tbOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.tbCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblExplain = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// tbPassword
			// 
			this.tbPassword.Location = new System.Drawing.Point(144, 80);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(166, 21);
			this.tbPassword.TabIndex = 0;
			this.tbPassword.Text = "";
			this.tbPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPassword_KeyPress);
			// 
			// tbOK
			// 
			this.tbOK.Location = new System.Drawing.Point(146, 114);
			this.tbOK.Name = "tbOK";
			this.tbOK.TabIndex = 2;
			this.tbOK.Text = "确定";
			this.tbOK.Click += new System.EventHandler(this.tbOK_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(88, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "口　令：";
			// 
			// tbCancel
			// 
			this.tbCancel.Location = new System.Drawing.Point(233, 114);
			this.tbCancel.Name = "tbCancel";
			this.tbCancel.TabIndex = 4;
			this.tbCancel.Text = "取消";
			this.tbCancel.Click += new System.EventHandler(this.tbCancel_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(88, 51);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "用户名：";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("宋体", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(134)));
			this.label4.Location = new System.Drawing.Point(149, 49);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 14);
			this.label4.TabIndex = 6;
			this.label4.Text = "sa";
			// 
			// lblExplain
			// 
			this.lblExplain.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblExplain.Location = new System.Drawing.Point(88, 18);
			this.lblExplain.Name = "lblExplain";
			this.lblExplain.Size = new System.Drawing.Size(222, 16);
			this.lblExplain.TabIndex = 11;
			this.lblExplain.Text = "请输入SQL Server 系统管理员口令";
			// 
			// pictureBox
			// 
			this.pictureBox.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox.Image")));
			this.pictureBox.Location = new System.Drawing.Point(21, 14);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(38, 32);
			this.pictureBox.TabIndex = 12;
			this.pictureBox.TabStop = false;
			// 
			// SaPassword
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(321, 148);
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.lblExplain);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbCancel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbOK);
			this.Controls.Add(this.tbPassword);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SaPassword";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "商务之星.NET";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
        #region 消息函数
        
        /// <summary>
		/// 事件处理程序tbOK.Click
		/// </summary>
		private void tbOK_Click(object sender, System.EventArgs e)
		{
			Ok();
		}

		/// <summary>
		/// 事件处理程序tbCancel.Click
		/// </summary>
		private void tbCancel_Click(object sender, System.EventArgs e)
		{
			// Password is not touched here, so callers should check DialogResult before reading
			// it.
			DialogResult = DialogResult.Cancel;
			Close();
		}
        //回车确认，调用Ok方法
        private void tbPassword_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter submits the same way as the OK button.
            if (e.KeyChar == (char)Keys.Enter)
            {
                Ok();
            }
        } 
		#endregion
		#region 公用方法
        /// <summary>
		/// Ok函数——类内公用方法，方便从BUTTON取值和消息函数中局部取值
        /// 从输入文本类中取值Password为静态公共变量
		/// </summary>
		private void Ok()
		{
			// Both DialogResult and Password are set before Close, so the caller sees both once
			// ShowDialog returns.
			DialogResult = DialogResult.OK;
			Password = tbPassword.Text;

			this.Close();
		} 
		#endregion
	}
}
