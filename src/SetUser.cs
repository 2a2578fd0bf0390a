/*
 * A modal Windows Forms dialog for maintaining operator accounts. On load it reads users, user
 * groups, user and group permissions and branch rows into one shared DataSet, sets keys and a
 * relation, and lists the users under a single root tree node. Toolbar buttons and double-click
 * lead to add, edit and delete. Add and edit open EditOperator, which reports back through its
 * OnMessage event to txtMessage; that method copies the group's permissions onto the user and
 * saves. Each save sends the DataSet's pending changes through the data-access proxy, then accepts
 * them, or rejects all of them if the save fails.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Business.Sys;

namespace Business.Document
{
	public class SetUser : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared by every handler and passed to EditOperator; pending edits build up here until a
		/// save accepts or rejects them.
		/// </summary>
		private DataSet ds = new DataSet();
		private XmlForm.DataAccessProxy.DataAccess da = new XmlForm.DataAccessProxy.DataAccess();
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.ToolBar tbMain;
		private System.Windows.Forms.ToolBarButton tbSp1;
		private System.Windows.Forms.ToolBarButton tbSp2;
		private System.Windows.Forms.ToolBarButton tbExit;
		private System.Windows.Forms.ToolBarButton tbEdit;
		private System.Windows.Forms.ToolBarButton tbNew;
		private System.Windows.Forms.ToolBarButton tbSp3;
		private System.Windows.Forms.ToolBarButton tbAll;
		private System.Windows.Forms.ToolBarButton tbRefresh;
		private System.Windows.Forms.ToolBarButton tbDel;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components;

		public SetUser()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SetUser));
			this.treeView = new System.Windows.Forms.TreeView();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.tbMain = new System.Windows.Forms.ToolBar();
			this.tbSp1 = new System.Windows.Forms.ToolBarButton();
			this.tbSp2 = new System.Windows.Forms.ToolBarButton();
			this.tbExit = new System.Windows.Forms.ToolBarButton();
			this.tbNew = new System.Windows.Forms.ToolBarButton();
			this.tbEdit = new System.Windows.Forms.ToolBarButton();
			this.tbDel = new System.Windows.Forms.ToolBarButton();
			this.tbSp3 = new System.Windows.Forms.ToolBarButton();
			this.tbAll = new System.Windows.Forms.ToolBarButton();
			this.tbRefresh = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// treeView
			// 
			this.treeView.ImageList = this.imageList;
			this.treeView.Location = new System.Drawing.Point(0, 48);
			this.treeView.Name = "treeView";
			this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
																				 new System.Windows.Forms.TreeNode("所有操作员")});
			this.treeView.Size = new System.Drawing.Size(560, 336);
			this.treeView.TabIndex = 1;
			this.treeView.DoubleClick += new System.EventHandler(this.treeView_DoubleClick);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// tbMain
			// 
			this.tbMain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbMain.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					  this.tbSp1,
																					  this.tbSp2,
																					  this.tbExit,
																					  this.tbNew,
																					  this.tbEdit,
																					  this.tbDel,
																					  this.tbSp3,
																					  this.tbAll,
																					  this.tbRefresh});
			this.tbMain.DropDownArrows = true;
			this.tbMain.ImageList = this.imageList1;
			this.tbMain.Location = new System.Drawing.Point(0, 0);
			this.tbMain.Name = "tbMain";
			this.tbMain.ShowToolTips = true;
			this.tbMain.Size = new System.Drawing.Size(560, 48);
			this.tbMain.TabIndex = 2;
			this.tbMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbMain_ButtonClick);
			// 
			// tbSp1
			// 
			this.tbSp1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbSp2
			// 
			this.tbSp2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbExit
			// 
			this.tbExit.ImageIndex = 0;
			// 
			// tbNew
			// 
			this.tbNew.ImageIndex = 1;
			// 
			// tbEdit
			// 
			this.tbEdit.ImageIndex = 2;
			// 
			// tbDel
			// 
			this.tbDel.ImageIndex = 3;
			// 
			// tbSp3
			// 
			this.tbSp3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// tbAll
			// 
			this.tbAll.ImageIndex = 4;
			// 
			// tbRefresh
			// 
			this.tbRefresh.ImageIndex = 5;
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(41, 36);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// SetUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(560, 381);
			this.Controls.Add(this.tbMain);
			this.Controls.Add(this.treeView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SetUser";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "操作员设置";
			this.Load += new System.EventHandler(this.SetUser_Load);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Entry point: builds the form and shows it modally, so the call returns only when the
		/// dialog closes.
		/// </summary>
		public static void UserSet()
		{
			SetUser FrmSelf = new SetUser();
			FrmSelf.ShowDialog();
		}

		private void SetUser_Load(object sender, System.EventArgs e)
		{
			try
			{
				ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "Users",
					"SELECT [Users].UserID,[Users].Name,[Users].Password,[Users].GroupID,UserGroup.GroupID, [Users].FilialeID AS FilialeID,UserGroup.Caption,Users.IsSys,Users.IsPos,Users.Computer,Users.Operator,Users.OpTime,Users.Code FROM [Users] left JOIN UserGroup ON [Users].GroupID = UserGroup.GroupID"));
				ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "UserGroup", "select IsSys,GroupID,Caption from UserGroup"));
				ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "UserPermission", "select * from UserPermission"));
				ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "GroupPermission", "select * from GroupPermission"));
				ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "Filiale", "select FilialeID, Name from Filiale"));
				// A "(空)" placeholder row is inserted at position 0 of Filiale, so it comes before
				// all loaded branch rows.
				DataRow Row = ds.Tables["Filiale"].NewRow();
				Row["FilialeID"] = "(空)";
				Row["Name"] = "(空)";
				ds.Tables["Filiale"].Rows.InsertAt(Row, 0);
			}
			catch(SqlException err)
			{
				// Setting DialogResult on a form shown with ShowDialog closes it, so a failed load
				// ends the dialog before any tree node is built.
				MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.Cancel;
				return;
			}
			catch(System.Net.Sockets.SocketException err)
			{
				MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.Cancel;
				return;
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				this.DialogResult = DialogResult.Cancel;
				return;
			}
			try
			{
				// The primary keys let delete find a row with Rows.Find. Making Name and Code
				// unique means loaded data with a duplicate name or code throws here; the catch
				// below then leaves the tree empty.
				DataColumn[] UserKey = new DataColumn[1];
				UserKey[0] = ds.Tables["Users"].Columns["UserID"];
				ds.Tables["Users"].PrimaryKey = UserKey;
				ds.Tables["Users"].Columns["Name"].Unique = true;
				ds.Tables["Users"].Columns["Code"].Unique = true;
				DataColumn[] GroupKey = new DataColumn[1];
				GroupKey[0] = ds.Tables["UserGroup"].Columns["GroupID"];
				ds.Tables["UserGroup"].PrimaryKey = GroupKey;
				DataColumn[] UserPermissionKey = new DataColumn[1];
				UserPermissionKey[0] = ds.Tables["UserPermission"].Columns["UserPermissionID"];
				ds.Tables["UserPermission"].PrimaryKey = UserPermissionKey;
				DataColumn[] GroupPermissionKey = new DataColumn[1];
				// The GroupPermission key is its first column, whatever that column is called.
				GroupPermissionKey[0] = ds.Tables["GroupPermission"].Columns[0];
				ds.Tables["GroupPermission"].PrimaryKey = GroupPermissionKey;
				DataColumn Parent = ds.Tables["Users"].Columns["UserID"];
				DataColumn Child = ds.Tables["UserPermission"].Columns["UserID"];
				// Adding the relation also adds a foreign key constraint from
				// UserPermission.UserID to Users.UserID. By default it cascades deletes, so
				// deleting a user row also marks that user's permission rows deleted.
				ds.EnforceConstraints = true;
				DataRelation Relation = new DataRelation("UsersUsersPermerssion", Parent, Child);
				ds.Relations.Add(Relation);
				DataView UserView = new DataView(ds.Tables["Users"]);
				UserView.Sort = "Name";
				// Hides only a row that matches all three tests; a user who matches just some of
				// them is still listed.
				UserView.RowFilter = "Not (IsSys = 1 And Code = 'Administrator' And Name =  '系统管理员')";
				for(int i = 0; i < UserView.Count; i++)
				{
					// Node text is "(Code)Name", e.g. code "001" and name "Li" give "(001)Li".
					// edit parses this text back, and the Tag keeps the UserID Guid.
					string Name = "(" + UserView[i]["Code"].ToString() + ")" + UserView[i]["Name"].ToString();
					TreeNode Node = new TreeNode();
					Node.SelectedImageIndex = 1;
					Node.ImageIndex = 1;
					Node.Tag = UserView[i]["UserID"];
					Node.Text = Name;
					treeView.Nodes[0].Nodes.Add(Node);
				}
				treeView.Nodes[0].Expand();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}

		private void treeView_DoubleClick(object sender, System.EventArgs e)
		{
			this.edit();
		}


		private void Add()
		{
			EditOperator FrmEditOperator = new EditOperator(ds);
			FrmEditOperator.OnMessage += new EditOperator.Message(this.txtMessage);
			FrmEditOperator.ShowDialog();
		}

		private void edit()
		{
			// The root node stands for no user, so selecting it does nothing.
			if (treeView.SelectedNode != treeView.Nodes[0])
			{
				EditOperator FrmEditOperator = new EditOperator();
				FrmEditOperator.OnMessage += new EditOperator.Message(this.txtMessage);
				string s = treeView.SelectedNode.Text;
				// For "(001)Li" the first ")" is at index 4, so Name is Substring(5) = "Li" and
				// Code is Substring(1, 3) = "001"; the split is made at the first ")".
				int index = s.IndexOf(")", 0);
				string Name = s.Substring(index + 1).Trim();
				string Code = s.Substring(1, index - 1);
				FrmEditOperator.Write(ds,(Guid)(treeView.SelectedNode.Tag),Code, Name);
				FrmEditOperator.ShowDialog();
			}
		}

		private void delete()
		{	
			if (treeView.SelectedNode != treeView.Nodes[0])
			{
				string Name= treeView.SelectedNode.Text;
				Guid UserID = (Guid)(treeView.SelectedNode.Tag);
				// Stops the operator who is logged in from deleting their own account.
				if (UserID.ToString() == User.Id)
				{
					MessageBox.Show(Name + "是当前操作员，不能删除","提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
				DialogResult Result = 
					MessageBox.Show("您真的要删除用户" + Name + "吗？","提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (Result == DialogResult.Yes)
				{
					try
					{
						DataTable Users = ds.Tables["Users"];
						DataRow UserRow = Users.Rows.Find(UserID);
						if(UserRow == null) return;
						// Counts the user's PosLog rows with IsSum = 0; single quotes in the code
						// are doubled. Any count above zero blocks the delete.
						string sqlStr = "select Count(*) from PosLog Where IsSum = 0 And UserCode = '" + UserRow["Code"].ToString().Replace("'", "''") + "'";
						object obj = da.GetDBFieldValue(User.DataBaseName,sqlStr);
						int posLogCount = Convert.ToInt32(obj);
						if(posLogCount>0)
						{
							MessageBox.Show(Name + "在前台收款没做交接班,不能删除", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
							return;
						}
						// Only marks the row deleted; nothing reaches the database until the save
						// below.
						UserRow.Delete();
					}
					catch(Exception err)
					{
						MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}
					this.Cursor = Cursors.WaitCursor;
					try
					{
						// GetChanges carries every pending change in the DataSet, not only this
						// delete. The tree node is removed only after the save succeeds, and
						// RejectChanges restores the rows if it fails.
						da.DataSetDirectSave(User.HostName,User.DataBaseName,ds.GetChanges(), "Users");
						ds.AcceptChanges();
						treeView.SelectedNode.Remove();
					}
					catch(Exception err)
					{
						ds.RejectChanges();
						MessageBox.Show(err.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);						
					}
					this.Cursor = Cursors.Default;
				}
			}
		}

		private void tbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Indexes count separators too: 0, 1 and 6 are separators, 2 closes, 3 adds, 4 edits,
			// 5 deletes, 7 expands and 8 refreshes. Refresh only repaints and expands the tree; it
			// reloads no data.
			switch (tbMain.Buttons.IndexOf(e.Button))
			{
				case 2:
					this.Close();
					break;
				case 4:
					this.edit();
					break;
				case 5:
					this.delete();
					break;
				case 3:
					this.Add();
					break;
				case 7:
					treeView.ExpandAll();
					break;
				case 8:
					treeView.Refresh();
					treeView.ExpandAll();
					break;
			}
		}

		/// <summary>
		/// EditOperator's callback after an add or edit. It makes the user's UserPermission rows
		/// mirror the rows of the chosen group, then saves.
		/// </summary>
		private void txtMessage(bool IsAdd,Guid UserID,Guid GroupID,string Code, string Name)
		{
			try
			{
				// Both views are sorted by FunctionID so that Find searches by function.
				DataView uv = new DataView(ds.Tables["UserPermission"]);
				uv.RowFilter = "UserID = '" + UserID.ToString() + "'";
				uv.Sort = "FunctionID";
				DataView gv = new DataView(ds.Tables["GroupPermission"]);
				gv.RowFilter = "GroupID = '" + GroupID.ToString() + "'";
				gv.Sort = "FunctionID";
				bool Show, Edit, Del, Acc, Audit;
				int FunctionID;
				// The user's rows for functions that the group lacks are deleted.
				for(int j = uv.Count - 1; j >= 0; j --)
					if (gv.Find(uv[j]["FunctionID"]) < 0)
						uv[j].Delete();
				// For each group function, copies the five flags onto the user's matching row or
				// onto a new row.
				for(int i = 0; i < gv.Count; i ++)
				{
					Show	 = Convert.ToBoolean(gv[i]["Show"]);
					Edit	 = Convert.ToBoolean(gv[i]["Edit"]);
					Del		 = Convert.ToBoolean(gv[i]["Del"]);
					Acc		 = Convert.ToBoolean(gv[i]["Acc"]);
					Audit	 = Convert.ToBoolean(gv[i]["Audit"]);
					FunctionID = Convert.ToInt32(gv[i]["FunctionID"]);
					// The user's row for the function is matched by FunctionID; a function the
					// user has no row for gets a new one.
					int j = uv.Find(FunctionID);
					if (j >= 0)
					{
						uv[j]["UserID"]		 = UserID;
						uv[j]["FunctionID"]  = FunctionID;
						uv[j]["Show"]        = Show;
						uv[j]["Edit"]        = Edit;
						uv[j]["Del"]         = Del;
						uv[j]["Acc"]         = Acc;
						uv[j]["Audit"]       = Audit;

					}
					else
					{
						DataRow rdr;
						DataTable dt = ds.Tables["UserPermission"];
						rdr = dt.NewRow();
						// New permission rows get a fresh Guid as their primary key.
						rdr["UserPermissionID"]	= System.Guid.NewGuid();
						rdr["UserID"]		    = UserID;
						rdr["FunctionID"]		= FunctionID;
						rdr["Show"]				= Show;
						rdr["Edit"]				= Edit;
						rdr["Del"]				= Del;
						rdr["Acc"]				= Acc;
						rdr["Audit"]			= Audit;
						dt.Rows.Add(rdr);
					}
				}	
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Saves only if the DataSet holds pending changes; with none, the tree is left as it
			// is.
			if (ds.HasChanges())
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					da.DataSetDirectSave(User.HostName,User.DataBaseName,ds.GetChanges(),"Users");
					ds.AcceptChanges();
					// After a successful save, an add appends a "(Code)Name" node tagged with the
					// UserID, and an edit renames the selected node.
					if (IsAdd)
					{	
						TreeNode Node = new TreeNode();
						Node.Tag = UserID;
						Node.Text = "(" + Code + ")" + Name;
						treeView.Nodes[0].Nodes.Add(Node);
					}
					else
						treeView.SelectedNode.Text = "(" + Code + ")" + Name;
				}
				catch(Exception err)
				{
					ds.RejectChanges();
					MessageBox.Show(err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);						
				}
				this.Cursor = Cursors.Default;							
			}
		}

	}
}
