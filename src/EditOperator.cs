/*
 * A dialog that adds or edits one operator row in the Users table of a shared DataSet. The DataSet
 * constructor sets add mode; edit mode needs the parameterless constructor followed by Write
 * before the form loads. On load, the group and branch lists are bound and the current values
 * selected. OK validates the input and writes the row only in memory, then raises OnMessage with
 * the result.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Business.Document
{
	/// <summary>
	/// 操作员编辑窗体
	/// 用数据集构造时新增操作员；调用Write后修改该操作员的编号、姓名、操作员组和分支机构
	/// </summary>
	public class EditOperator : System.Windows.Forms.Form
	{
		/// <summary>
		/// 新增或修改后通知调用者
		/// </summary>
		public delegate void Message(bool IsAdd, Guid UserID, Guid GroupID, string Code, string Name);
		public event Message OnMessage;

		private DataSet ds;
		private Guid UserID;
		//true 新增，false 修改
		private bool IsAdd = false;

		private System.Windows.Forms.Label lblCode;
		private System.Windows.Forms.TextBox tbCode;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label lblGroup;
		private System.Windows.Forms.ComboBox cbGroup;
		private System.Windows.Forms.Label lblFiliale;
		private System.Windows.Forms.ComboBox cbFiliale;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EditOperator()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 新增操作员
		/// </summary>
		public EditOperator(DataSet ds) : this()
		{
			this.ds = ds;
			IsAdd = true;
		}

		/// <summary>
		/// 修改操作员
		/// </summary>
		public void Write(DataSet ds, Guid UserID, string Code, string Name)
		{
			this.ds = ds;
			this.UserID = UserID;
			tbCode.Text = Code;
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
			this.lblCode = new System.Windows.Forms.Label();
			this.tbCode = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.tbName = new System.Windows.Forms.TextBox();
			this.lblGroup = new System.Windows.Forms.Label();
			this.cbGroup = new System.Windows.Forms.ComboBox();
			this.lblFiliale = new System.Windows.Forms.Label();
			this.cbFiliale = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCode
			// 
			this.lblCode.Location = new System.Drawing.Point(16, 23);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(72, 16);
			this.lblCode.TabIndex = 0;
			this.lblCode.Text = "编号：";
			// 
			// tbCode
			// 
			this.tbCode.Location = new System.Drawing.Point(88, 20);
			this.tbCode.Name = "tbCode";
			this.tbCode.Size = new System.Drawing.Size(160, 21);
			this.tbCode.TabIndex = 1;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 55);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(72, 16);
			this.lblName.TabIndex = 2;
			this.lblName.Text = "姓名：";
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(88, 52);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(160, 21);
			this.tbName.TabIndex = 3;
			// 
			// lblGroup
			// 
			this.lblGroup.Location = new System.Drawing.Point(16, 87);
			this.lblGroup.Name = "lblGroup";
			this.lblGroup.Size = new System.Drawing.Size(72, 16);
			this.lblGroup.TabIndex = 4;
			this.lblGroup.Text = "操作员组：";
			// 
			// cbGroup
			// 
			this.cbGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbGroup.Location = new System.Drawing.Point(88, 84);
			this.cbGroup.Name = "cbGroup";
			this.cbGroup.Size = new System.Drawing.Size(160, 20);
			this.cbGroup.TabIndex = 5;
			// 
			// lblFiliale
			// 
			this.lblFiliale.Location = new System.Drawing.Point(16, 119);
			this.lblFiliale.Name = "lblFiliale";
			this.lblFiliale.Size = new System.Drawing.Size(72, 16);
			this.lblFiliale.TabIndex = 6;
			this.lblFiliale.Text = "分支机构：";
			// 
			// cbFiliale
			// 
			this.cbFiliale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFiliale.Location = new System.Drawing.Point(88, 116);
			this.cbFiliale.Name = "cbFiliale";
			this.cbFiliale.Size = new System.Drawing.Size(160, 20);
			this.cbFiliale.TabIndex = 7;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(264, 18);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 8;
			this.btnOK.Text = "确定";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(264, 50);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(64, 24);
			this.btnCancel.TabIndex = 9;
			this.btnCancel.Text = "取消";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// EditOperator
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 156);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cbFiliale);
			this.Controls.Add(this.lblFiliale);
			this.Controls.Add(this.cbGroup);
			this.Controls.Add(this.lblGroup);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.tbCode);
			this.Controls.Add(this.lblCode);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditOperator";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "操作员";
			this.Load += new System.EventHandler(this.EditOperator_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 填充操作员组和分支机构列表，并选中当前值
		/// </summary>
		private void EditOperator_Load(object sender, System.EventArgs e)
		{
			cbGroup.DisplayMember = "Caption";
			cbGroup.ValueMember = "GroupID";
			cbGroup.DataSource = ds.Tables["UserGroup"];

			cbFiliale.DisplayMember = "Name";
			cbFiliale.ValueMember = "FilialeID";
			cbFiliale.DataSource = ds.Tables["Filiale"];

			DataRow dr = null;
			if (!IsAdd)
				dr = ds.Tables["Users"].Rows.Find(UserID);

			if (dr != null)
			{
				if (dr["GroupID"] == DBNull.Value)
					cbGroup.SelectedIndex = -1;
				else
					cbGroup.SelectedValue = dr["GroupID"];

				//没有分支机构的操作员选"(空)"
				if (dr["FilialeID"] == DBNull.Value)
					cbFiliale.SelectedValue = "(空)";
				else
					cbFiliale.SelectedValue = dr["FilialeID"];
			}
			else
			{
				cbGroup.SelectedIndex = -1;
				cbFiliale.SelectedValue = "(空)";
			}
		}

		/// <summary>
		/// 确定：检查输入后新增或修改Users中的行，然后通知调用者并关闭
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string OperatorCode = tbCode.Text.Trim();
			string OperatorName = tbName.Text.Trim();
			if (OperatorCode.Length == 0)
			{
				MessageBox.Show("编号不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (OperatorName.Length == 0)
			{
				MessageBox.Show("姓名不能为空", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (cbGroup.SelectedIndex < 0 || cbGroup.SelectedValue == null)
			{
				MessageBox.Show("请选择操作员组", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			DataTable dt = ds.Tables["Users"];
			//编号和姓名在Users中唯一（不区分大小写，与DataSet的比较方式一致）
			foreach (DataRow Row in dt.Rows)
			{
				// Deleted rows are skipped because reading their values throws.
				if (Row.RowState == DataRowState.Deleted)
					continue;
				// When editing, the operator's own row is skipped, so keeping an unchanged code or
				// name passes the check.
				if (!IsAdd && UserID.Equals(Row["UserID"]))
					continue;
				// The comparison ignores case: an existing "A01" rejects the input "a01".
				if (string.Compare(Row["Code"].ToString(), OperatorCode, true) == 0)
				{
					MessageBox.Show("编号 '" + OperatorCode + "' 已被其他操作员使用", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				if (string.Compare(Row["Name"].ToString(), OperatorName, true) == 0)
				{
					MessageBox.Show("姓名 '" + OperatorName + "' 已被其他操作员使用", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}

			// The cast requires the bound GroupID column to hold Guid values.
			Guid GroupID = (Guid)cbGroup.SelectedValue;
			object FilialeID = cbFiliale.SelectedValue;
			// No selection, or the "(空)" entry, is stored as DBNull.
			if (FilialeID == null || FilialeID.ToString() == "(空)")
				FilialeID = DBNull.Value;

			if (IsAdd)
			{
				Guid NewID = Guid.NewGuid();
				DataRow dr = dt.NewRow();
				dr["UserID"] = NewID;
				dr["Code"] = OperatorCode;
				dr["Name"] = OperatorName;
				dr["GroupID"] = GroupID;
				dr["FilialeID"] = FilialeID;
				// A new operator starts with an empty password and is not a system user.
				dr["Password"] = "";
				dr["IsSys"] = false;
				dt.Rows.Add(dr);
				if (OnMessage != null)
					OnMessage(true, NewID, GroupID, OperatorCode, OperatorName);
			}
			else
			{
				DataRow dr = dt.Rows.Find(UserID);
				if (dr != null)
				{
					// BeginEdit and EndEdit apply the four values as one row change.
					dr.BeginEdit();
					dr["Code"] = OperatorCode;
					dr["Name"] = OperatorName;
					dr["GroupID"] = GroupID;
					dr["FilialeID"] = FilialeID;
					dr.EndEdit();
				}
				// The caller is notified even when no row with UserID was found.
				if (OnMessage != null)
					OnMessage(false, UserID, GroupID, OperatorCode, OperatorName);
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
