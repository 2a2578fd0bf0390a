/*
 * Edits permission rows for one owner at a time, where the owner is chosen from a combo box. The
 * public constructor sets up operator groups and GroupPermission; the protected one lets a derived
 * form use other owner and permission tables. Load reads the owners and shows the first owner's
 * permissions; each later selection reloads them into a fresh DataSet, and Save writes that
 * DataSet back. The grid shows only the function name and the five permission flags.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 组权限窗体
	/// 选择操作员组后在表格中修改该组各功能的查看、修改、删除、记账、审核权限并保存。
	/// 人员权限窗体(UserPermissionForm)通过受保护的构造函数换成操作员和UserPermission。
	/// </summary>
	public class GroupPermissionForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// One data access object serves every load and save of this form.
		/// </summary>
		private XmlForm.DataAccessProxy.DataAccess da = new XmlForm.DataAccessProxy.DataAccess();
		//当前所选对象的权限行
		private DataSet ds = new DataSet();

		//权限所属对象的表名、查询、显示列和主键列
		private string OwnerTable;
		private string OwnerSql;
		private string OwnerCaption;
		private string OwnerID;
		//权限表名及其主键列
		private string PermissionTable;
		private string PermissionID;

		private System.Windows.Forms.Label lblOwner;
		private System.Windows.Forms.ComboBox cbOwner;
		private System.Windows.Forms.DataGridView dgPermission;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnClose;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 组权限
		/// </summary>
		public GroupPermissionForm()
			: this("UserGroup", "select GroupID, Caption from UserGroup", "Caption", "GroupID",
				"操作员组：", "GroupPermission", "GroupPermissionID", "组权限")
		{
		}

		/// <summary>
		/// 按所属对象和权限表构造
		/// </summary>
		/// <param name="OwnerTable">所属对象表名，如UserGroup</param>
		/// <param name="OwnerSql">读取所属对象的查询</param>
		/// <param name="OwnerCaption">下拉框显示的列</param>
		/// <param name="OwnerID">所属对象的主键列，也是权限表中的外键列</param>
		/// <param name="OwnerLabel">下拉框前的说明文字</param>
		/// <param name="PermissionTable">权限表名，如GroupPermission</param>
		/// <param name="PermissionID">权限表的主键列</param>
		/// <param name="Title">窗体标题</param>
		protected GroupPermissionForm(string OwnerTable, string OwnerSql, string OwnerCaption, string OwnerID,
			string OwnerLabel, string PermissionTable, string PermissionID, string Title)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// These table and column names are later joined into SQL text, so they must be valid
			// identifiers.
			this.OwnerTable = OwnerTable;
			this.OwnerSql = OwnerSql;
			this.OwnerCaption = OwnerCaption;
			this.OwnerID = OwnerID;
			this.PermissionTable = PermissionTable;
			this.PermissionID = PermissionID;
			this.lblOwner.Text = OwnerLabel;
			this.Text = Title;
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
			this.lblOwner = new System.Windows.Forms.Label();
			this.cbOwner = new System.Windows.Forms.ComboBox();
			this.dgPermission = new System.Windows.Forms.DataGridView();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgPermission)).BeginInit();
			this.SuspendLayout();
			// 
			// lblOwner
			// 
			this.lblOwner.Location = new System.Drawing.Point(12, 15);
			this.lblOwner.Name = "lblOwner";
			this.lblOwner.Size = new System.Drawing.Size(72, 16);
			this.lblOwner.TabIndex = 0;
			this.lblOwner.Text = "操作员组：";
			// 
			// cbOwner
			// 
			this.cbOwner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbOwner.Location = new System.Drawing.Point(88, 12);
			this.cbOwner.Name = "cbOwner";
			this.cbOwner.Size = new System.Drawing.Size(200, 20);
			this.cbOwner.TabIndex = 1;
			// 
			// dgPermission
			// 
			this.dgPermission.AllowUserToAddRows = false;
			this.dgPermission.AllowUserToDeleteRows = false;
			this.dgPermission.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dgPermission.Location = new System.Drawing.Point(12, 44);
			this.dgPermission.Name = "dgPermission";
			this.dgPermission.Size = new System.Drawing.Size(520, 340);
			this.dgPermission.TabIndex = 2;
			// 
			// btnSave
			// 
			this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSave.Location = new System.Drawing.Point(380, 394);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(72, 24);
			this.btnSave.TabIndex = 3;
			this.btnSave.Text = "保存";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.Location = new System.Drawing.Point(460, 394);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(72, 24);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "关闭";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// GroupPermissionForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(544, 430);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.dgPermission);
			this.Controls.Add(this.cbOwner);
			this.Controls.Add(this.lblOwner);
			this.MinimizeBox = false;
			this.Name = "GroupPermissionForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "组权限";
			this.Load += new System.EventHandler(this.GroupPermissionForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgPermission)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 读取可选对象，并显示第一个对象的权限
		/// </summary>
		private void GroupPermissionForm_Load(object sender, System.EventArgs e)
		{
			DataTable dtOwner;
			try
			{
				dtOwner = da.DataSetDirectLoad(Business.Sys.User.HostName, Business.Sys.User.DataBaseName,
					OwnerTable, OwnerSql).Tables[OwnerTable];
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			cbOwner.DisplayMember = OwnerCaption;
			cbOwner.ValueMember = OwnerID;
			// The event is attached only after binding, so binding does not reload; LoadPermission
			// below loads the first owner.
			cbOwner.DataSource = dtOwner;
			//绑定之后再挂事件，首次由下面直接读取
			cbOwner.SelectedIndexChanged += new System.EventHandler(this.cbOwner_SelectedIndexChanged);
			LoadPermission();
		}

		/// <summary>
		/// 改选对象后重新读取权限
		/// </summary>
		private void cbOwner_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadPermission();
		}

		/// <summary>
		/// 读取所选对象的权限行并显示在表格中，只显示功能名称和五个权限
		/// </summary>
		private void LoadPermission()
		{
			dgPermission.DataSource = null;
			// The old rows are discarded even if unsaved, and Save returns early while no
			// permission table has been loaded.
			ds = new DataSet();
			if (cbOwner.SelectedIndex < 0 || cbOwner.SelectedValue == null)
				return;

			// Only the owner value is passed as a parameter (@p0). The left join adds Func.Name,
			// which is null for a permission with no matching function.
			string sql = "select " + PermissionTable + ".*, Func.Name from " + PermissionTable
				+ " left join Func on " + PermissionTable + ".FunctionID = Func.FunctionID"
				+ " where " + PermissionTable + "." + OwnerID + " = @p0";
			try
			{
				ds = da.DataSetDirectLoad(Business.Sys.User.HostName, Business.Sys.User.DataBaseName,
					PermissionTable, sql, cbOwner.SelectedValue);
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			DataTable dt = ds.Tables[PermissionTable];
			// A primary key is set on PermissionID, so each row is keyed by that column.
			dt.PrimaryKey = new DataColumn[1] { dt.Columns[PermissionID] };
			//功能名称放在第一列
			dt.Columns["Name"].SetOrdinal(0);

			dgPermission.DataSource = dt;
			// Columns come from the bound table. Those not named below, including keys and foreign
			// keys, are hidden.
			foreach (DataGridViewColumn Column in dgPermission.Columns)
			{
				switch (Column.DataPropertyName)
				{
					case "Name":
						Column.HeaderText = "功能名称";
						Column.ReadOnly = true;
						Column.Width = 200;
						break;
					case "Show":
						Column.HeaderText = "查看";
						break;
					case "Edit":
						Column.HeaderText = "修改";
						break;
					case "Del":
						Column.HeaderText = "删除";
						break;
					case "Acc":
						Column.HeaderText = "记账";
						break;
					case "Audit":
						Column.HeaderText = "审核";
						break;
					default:
						Column.Visible = false;
						break;
				}
			}
		}

		/// <summary>
		/// 保存权限的修改
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if (!ds.Tables.Contains(PermissionTable))
				return;
			DataTable dt = ds.Tables[PermissionTable];

			//提交表格中正在编辑的单元格和行
			dgPermission.EndEdit();
			// Ending the grid, binding and row edits pushes a cell still being edited into the row
			// before the save reads it.
			this.BindingContext[dt].EndCurrentEdit();
			foreach (DataRow Row in dt.Rows)
				Row.EndEdit();

			this.Cursor = Cursors.WaitCursor;
			try
			{
				da.DataSetDirectSave(Business.Sys.User.HostName, Business.Sys.User.DataBaseName, ds, PermissionTable);
				// AcceptChanges marks the saved rows unchanged, so the next save does not send
				// them again. It is skipped when the save throws.
				ds.AcceptChanges();
			}
			catch (Exception err)
			{
				MessageBox.Show(err.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// The cursor is restored whether the save succeeded or failed.
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// 关闭
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
