/*
 * A dialog that adds or renames one operator group in the UserGroup table of a shared DataSet, in
 * memory only. The DataSet constructor sets add mode, while Write sets rename mode and fills in
 * the current name. OK writes the row, raises OnMessage with the group ID and name, and closes
 * with DialogResult.OK.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 操作员组编辑窗体
	/// 用数据集构造时新增操作员组；调用Write后更改该组的组名
	/// </summary>
	public class EditUserGroup : System.Windows.Forms.Form
	{
		/// <summary>
		/// 新增或更名后通知调用者
		/// </summary>
		public delegate void Message(Guid GroupID, string Name);
		public event Message OnMessage;

		private DataSet ds;
		private Guid GroupID;
		//true 新增，false 更名
		private bool IsAdd = false;

		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditUserGroup()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 新增操作员组
		/// </summary>
		public EditUserGroup(DataSet ds) : this()
		{
			this.ds = ds;
			IsAdd = true;
		}

		/// <summary>
		/// 更改操作员组的组名
		/// </summary>
		public void Write(DataSet ds, Guid GroupID, string Name)
		{
			this.ds = ds;
			this.GroupID = GroupID;
			tbName.Text = Name;
			IsAdd = false;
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 27);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(48, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "组名：";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(64, 24);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(160, 21);
			this.tbName.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(240, 12);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(240, 44);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// EditUserGroup
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 84);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditUserGroup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "操作员组";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 确定：新增时向UserGroup加一行，更名时改该行的Caption，然后通知调用者并关闭
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string GroupName = tbName.Text.Trim();
			if (GroupName.Length == 0)
			{
				MessageBox.Show("组名不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			DataTable dt = ds.Tables["UserGroup"];
			if (IsAdd)
			{
				Guid NewID = Guid.NewGuid();
				DataRow dr = dt.NewRow();
				dr["GroupID"] = NewID;
				// On add, Name and Caption both take the entered text; renaming later changes only
				// Caption.
				dr["Name"] = GroupName;
				dr["Caption"] = GroupName;
				dr["IsSys"] = false;
				dt.Rows.Add(dr);
				if (OnMessage != null)
					OnMessage(NewID, GroupName);
			}
			else
			{
				// Rows.Find needs a primary key on UserGroup. If no row matches, nothing changes,
				// but the caller is still notified.
				DataRow dr = dt.Rows.Find(GroupID);
				if (dr != null)
					dr["Caption"] = GroupName;
				if (OnMessage != null)
					OnMessage(GroupID, GroupName);
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// 取消
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
