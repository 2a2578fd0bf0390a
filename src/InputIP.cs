/*
 * A dialog that asks for a remote server's IP and port. The port is prefilled from the Port app
 * setting, and Url joins both into a tcp address. OK closes only when the IP is not blank.
 */
using System;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 输入远程服务器的IP地址和端口
	/// </summary>
	public class InputIP : System.Windows.Forms.Form
	{
		#region 成员变量

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbIP;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbPort;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		/// <summary>
		/// 远程服务器地址 tcp://IP:端口
		/// </summary>
		public string Url
		{
			get { return "tcp://" + tbIP.Text.Trim() + ":" + tbPort.Text.Trim(); }
		}

		#region 构造函数

		/// <summary>
		/// 构造函数，端口取自配置文件
		/// </summary>
		public InputIP()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			tbPort.Text = System.Configuration.ConfigurationManager.AppSettings["Port"];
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
			this.tbIP = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tbPort = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(24, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "服务器IP：";
			// 
			// tbIP
			// 
			this.tbIP.Location = new System.Drawing.Point(104, 22);
			this.tbIP.Name = "tbIP";
			this.tbIP.Size = new System.Drawing.Size(152, 21);
			this.tbIP.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 58);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 5;
			this.label2.Text = "端　口：";
			// 
			// tbPort
			// 
			this.tbPort.Location = new System.Drawing.Point(104, 54);
			this.tbPort.Name = "tbPort";
			this.tbPort.Size = new System.Drawing.Size(152, 21);
			this.tbPort.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 92);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(181, 92);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// InputIP
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(284, 132);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tbPort);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbIP);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "InputIP";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "远程服务器";
			this.ResumeLayout(false);

		}
		#endregion

		#region 消息函数

		/// <summary>
		/// 确定按钮单击事件，IP地址为空时不关闭
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only the IP is required. Since the control box is hidden, the buttons are the only
			// way to close the dialog.
			if (tbIP.Text.Trim() == "")
			{
				MessageBox.Show("请输入服务器IP地址", "提示",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// 取消按钮单击事件
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion
	}
}
