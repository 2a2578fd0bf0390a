/*
 * A modal tree picker for hierarchical class codes, built on Business.Controls.DatatreeView. One
 * constructor wraps a DataSet the caller already holds; the other loads every row of TableName
 * whose Class is not '%'. Both constructors set the same tree options and then draw the tree.
 * GetSelectedClassCode shows the dialog and returns the chosen code, or "0". Add, edit and delete
 * work on the in-memory DataSet, and Save writes pending changes back through DataSetSave and, in
 * remoting mode, refreshes a local XML copy of the table.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Business.Sys;
using System.Net.Sockets;
using System.Data.SqlClient;


namespace Business.Document
{
	/// <summary>
	/// 类选择。树型类选择窗体，分级显示类代码。  所有此类关系都调此接口，包括：责任人类、客户类、供应商类、商品类。
	/// </summary>
	public partial class SelectClass : System.Windows.Forms.Form
	{
		#region 变量定义

		private XmlForm.DataAccessProxy.DataAccess da = new XmlForm.DataAccessProxy.DataAccess();
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnNew;
		private System.Windows.Forms.Button btnEdit;
		private System.Windows.Forms.Button btnDel;
		private System.Windows.Forms.Button btnOK;
		private System.Data.DataSet dsClass;

		/// <summary>
		/// Comma-separated names of tables that reference class codes; btnDel checks each of them
		/// before a delete.
		/// </summary>
		private string ChildTableName;
		private string TableName = null;

		private Business.Controls.DatatreeView datatreeView;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region  构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
		public SelectClass()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}
        /// <summary>
		/// 选择类构造函数
        /// 重载1
        /// </summary>
		public SelectClass(System.Data.DataSet ds,
						   string TableName,
						   string ChildTableName,
						   string ClassName,
						   string RootName,
						   string Caption,
						   string Text)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// The caller's DataSet is used by reference, so edits, saves and RejectChanges in this
			// form change the caller's data too.
			this.dsClass = ds;
			this.TableName = TableName;

			datatreeView.DataSource = this.dsClass;
			datatreeView.Caption = Caption;
			datatreeView.Class = ClassName;
			this.ChildTableName = ChildTableName;
			// Digit and Level get the same values in both constructors.
			datatreeView.Digit = 4;
			datatreeView.Level = 4;
			this.datatreeView.Name = "datatreeView";
			datatreeView.RootName = RootName;
			datatreeView.TableName = TableName;
			this.datatreeView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Text = Text;

			datatreeView.DatatreeViewPaint();
		}

		/// <summary>
		/// 选择类构造函数
        /// 重载2
		/// </summary>
		public SelectClass(string TableName,
						   string ChildTableName,
						   string ClassName,
						   string RootName,
						   string Caption,
						   string Text)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			this.ChildTableName = ChildTableName;

			dsClass = new DataSet();

			this.TableName = TableName;
			// On a load failure the message is shown and the constructor returns early, leaving
			// the tree without a data source.
			try
			{
				dsClass.Merge(da.DataSetLoad(User.HostName,
					TableName, "select * from " + TableName + " where Class <> '%' "));
			}
			catch (System.Data.OleDb.OleDbException ex)
			{
				MessageBox.Show(ex.Message,
					"警告",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				MessageBox.Show(ex.Message,
					"警告",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				//中断
				return;
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				MessageBox.Show(ex.Message,
					"警告",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				//中断
				return;
			}
			catch (System.Exception ex)
			{

				MessageBox.Show(ex.Message,
					"警告",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);

				return;
			}
			
			DataColumn[] keys = new DataColumn[10];
			keys[0] = dsClass.Tables[TableName].Columns[ClassName];
			dsClass.Tables[TableName].PrimaryKey = keys;

			datatreeView.DataSource = this.dsClass;
			datatreeView.Caption = Caption;
			datatreeView.Class = ClassName;
			datatreeView.Digit = 4;
			datatreeView.Level = 4;
			this.datatreeView.Name = "datatreeView";
			datatreeView.RootName = RootName;
			datatreeView.TableName = TableName;
			this.datatreeView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Text = Text;

			datatreeView.DatatreeViewPaint();
		}
		#endregion
        #region 公共方法
		/// <summary>
		/// 取得类代码，返回所选择的类代码；若没有选择返回"0"
		/// </summary>
		/// <returns></returns>
		public string GetSelectedClassCode()
		{
			// ShowDialog blocks until a button or a double-click sets DialogResult; any exception
			// from GetClassCode also yields "0".
			this.ShowDialog();
			try
			{			
				if(this.DialogResult == DialogResult.OK)
					return datatreeView.GetClassCode();
				else
					return "0";
			}
			catch{return "0";}
		}
		#endregion
        #region 内部成员函数

        /// <summary>
        /// 释放资源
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

		#region Click函数

		/// <summary>
		/// 退出
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
			// Undoes unsaved adds, edits and deletes before cancelling, so nothing pending
			// survives in the DataSet.
			dsClass.RejectChanges();
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// 新增
		/// </summary>
		private void btnNew_Click(object sender, System.EventArgs e)
		{
			datatreeView.Add();
		}

		/// <summary>
		/// 修改
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			datatreeView.Edit();
		}

		/// <summary>
		/// 确定
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The dialog closes with OK only if Save succeeded; a failed save keeps it open.
			if(Save())this.DialogResult = DialogResult.OK;
		}
		#endregion
        #region 保存函数
		/// <summary>
		/// 保存
		/// </summary>
		/// <returns></returns>
		private bool Save()
		{
			// With no pending changes Save does nothing and reports success.
			if (dsClass.HasChanges())       //判断dsClass中是否已经修改，若是则保存到数据源
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					// Only the changed rows are sent, and the target table is the tree's
					// TableName.
					da.DataSetSave(User.HostName, dsClass.GetChanges(),datatreeView.TableName);

					// AcceptChanges runs only after DataSetSave returns, so a failed save leaves
					// the changes pending and the next Save sends them again; after it runs,
					// HasChanges is false.
					dsClass.AcceptChanges();
					SaveToXML();
				}
				catch (System.Data.OleDb.OleDbException ex)
				{
					MessageBox.Show(ex.Message,
						"警告",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					// SQL Server error 547 is a constraint conflict, reported here as the class
					// being in use; any other SQL error is shown with its number in brackets, as
					// "(number)message".
					if (ex.Number == 547)
						MessageBox.Show("该类已经被使用，不能删除",
							"警告",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					else
						MessageBox.Show("(" + ex.Number.ToString() + ")" + ex.Message,
							"警告",
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning);
					return false;
				}
				catch (System.Net.Sockets.SocketException ex)
				{
					MessageBox.Show(ex.Message,
						"警告",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(ex.Message,
						"警告",
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning);
					return false;
				}
				finally
				{
					// Restores the cursor on every path, including the early returns in the catch
					// blocks.
					this.Cursor = Cursors.Default;
				}
			}
			return true;
		}


		private void SaveToXML()
		{
			// Runs only in remoting mode, and only when a table name and a matching table exist.
			if (!Business.Sys.Version.IsRemoting)
				return;

			if (TableName == null) return;

			// Trim changes the TableName field itself, so later uses of the field see the trimmed
			// name too.
			TableName = TableName.Trim();

			// Both file names are relative, so they resolve against the process's current
			// directory; for example, a TableName of "T" reads T.xsd and writes T.xml.
			string xsdFile = TableName + ".xsd";
			string xmlFile = TableName + ".xml";

			if (!dsClass.Tables.Contains(TableName))
				return;

			// Any failure in this block, such as a missing .xsd or a write error, is swallowed, so
			// Save still reports success after the database write.
			try
			{
				System.Data.DataSet ds = new DataSet();
				ds.ReadXmlSchema(xsdFile);

				if (!dsClass.Tables.Contains(TableName)) return;

				// MissingSchemaAction.Ignore keeps only the tables and columns the .xsd defines;
				// other columns in dsClass are left out of the file.
				ds.Merge(dsClass.Tables[TableName], false, MissingSchemaAction.Ignore);
				ds.AcceptChanges();
				ds.WriteXml(xmlFile, XmlWriteMode.WriteSchema);
			}
			catch
			{
			}

		}
		#endregion
        #region DoubleClick与Delete操作
		/// <summary>
		/// 双击保存
		/// </summary>
		private void datatreeView_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click saves and accepts in one step, like OK.
			if (Save()) this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// 删除
		/// </summary>
		private void btnDel_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("您确定要删除当前类吗？",
				"删除",
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				//被引用过的不能删除
				string classCode = this.datatreeView.GetClassCode();
				// For example, a ChildTableName of "A,B" checks table A and then table B.
				string[] tableNames = this.ChildTableName.Split(',');
				string sql;
				object obj;
				foreach (string name in tableNames)
				{
					sql = "select [class] from " + name 
						+ " where [Class] = '" + (classCode == null ? null : classCode.Replace("'", "''")) + "'";
					obj = da.GetFieldValue(User.HostName, sql);
					// A non-null value means some row in that table uses the selected class, and
					// the delete stops at the first such table.
					if (obj != null)
					{
						MessageBox.Show("当前类已被使用不能删除", "提示", 
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
				}

				//删除
				datatreeView.Delete();
				// The result is not checked: a failed save shows its warning and leaves the delete
				// pending in the DataSet.
				Save();
			}
		}
		#endregion
		#endregion
	}
}
