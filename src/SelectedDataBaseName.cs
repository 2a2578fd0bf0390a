/*
 * Modal dialog that lists account sets in a details list view and returns the chosen one. The
 * constructor adds one row per AccountStruct, keeps the struct in the item's Tag and preselects
 * the first row. OK and double-click both run Ok. Ok copies the selected struct's name and remark
 * into the public fields and closes with DialogResult.OK.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 选择账套
	/// </summary>
	public class SelectedDataBaseName : System.Windows.Forms.Form
	{
		#region 成员变量

		/// <summary>
		/// Set only by Ok, so both fields stay null after Cancel.
		/// </summary>
		public string AccountName;		//选中的账套名
		public string AccountRemark;	//选中的账套说明

		private System.Windows.Forms.ListView lvDatabase;
		private System.Windows.Forms.ColumnHeader chName;
		private System.Windows.Forms.ColumnHeader chRemark;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数，列出XmlForm.DataAccess.User.AccountStruct账套，选中第一项
		/// </summary>
		public SelectedDataBaseName(System.Collections.ArrayList Databases, string url)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// Every element must be an AccountStruct, or the typed foreach throws
			// InvalidCastException.
			foreach (XmlForm.DataAccess.User.AccountStruct Account in Databases)
			{
				ListViewItem item = new ListViewItem(Account.DatabaseName);
				// A null remark shows as an empty cell, but AccountRemark later still receives the
				// null from the Tag.
				item.SubItems.Add(Account.Remark == null ? "" : Account.Remark);
				// The struct is boxed into Tag so Ok can read both values back without parsing
				// cell text.
				item.Tag = Account;
				lvDatabase.Items.Add(item);
			}
			// With an empty list nothing is selected, so Ok does nothing and only Cancel closes
			// the dialog.
			if (lvDatabase.Items.Count > 0)
			{
				lvDatabase.Items[0].Selected = true;
				lvDatabase.Items[0].Focused = true;
			}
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
			this.lvDatabase = new System.Windows.Forms.ListView();
			this.chName = new System.Windows.Forms.ColumnHeader();
			this.chRemark = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvDatabase
			// 
			this.lvDatabase.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.chName,
				this.chRemark});
			this.lvDatabase.FullRowSelect = true;
			this.lvDatabase.HideSelection = false;
			this.lvDatabase.Location = new System.Drawing.Point(8, 8);
			this.lvDatabase.MultiSelect = false;
			this.lvDatabase.Name = "lvDatabase";
			this.lvDatabase.Size = new System.Drawing.Size(336, 176);
			this.lvDatabase.TabIndex = 0;
			this.lvDatabase.View = System.Windows.Forms.View.Details;
			this.lvDatabase.DoubleClick += new System.EventHandler(this.lvDatabase_DoubleClick);
			// 
			// chName
			// 
			this.chName.Text = "账套名";
			this.chName.Width = 120;
			// 
			// chRemark
			// 
			this.chRemark.Text = "说明";
			this.chRemark.Width = 200;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(184, 194);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(269, 194);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// SelectedDataBaseName
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(352, 226);
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lvDatabase);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SelectedDataBaseName";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "选择账套";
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
		/// 双击选中账套
		/// </summary>
		private void lvDatabase_DoubleClick(object sender, System.EventArgs e)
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

		#endregion

		#region 公用方法

		/// <summary>
		/// 取选中的账套名和说明，没有选中项时不关闭
		/// </summary>
		private void Ok()
		{
			if (lvDatabase.SelectedItems.Count == 0)
				return;
			// MultiSelect is off, so index 0 is the only selected item.
			XmlForm.DataAccess.User.AccountStruct Account =
				(XmlForm.DataAccess.User.AccountStruct)lvDatabase.SelectedItems[0].Tag;
			AccountName = Account.DatabaseName;
			AccountRemark = Account.Remark;
			DialogResult = DialogResult.OK;
			Close();
		}

		#endregion
	}
}
