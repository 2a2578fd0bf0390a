/*
 * A Windows Forms window for managing operator groups. On load it fills one shared DataSet with
 * function, group, group-permission and user tables, and lists each group as a child of a fixed
 * root tree node. The toolbar and double-clicking open EditUserGroup dialogs that work on the same
 * DataSet. The dialogs report back through OnMessage to txtMessage, which saves pending changes
 * and then updates the tree. The IsAdd flag, set just before a dialog opens, tells txtMessage
 * whether to treat the callback as a new group or a rename.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Net.Sockets;
using XmlForm.DataAccessProxy;
using Business.Sys;
using System.Data.Sql;
using XmlForm.Sys;
using System.Security.Principal;
using User = Business.Sys.User;
using DataAccess = XmlForm.DataAccessProxy.DataAccess;

namespace Business.Document
{
	/// <summary>
	/// SetUserGroup 的摘要说明。
	/// </summary>
	public class SetUserGroup : System.Windows.Forms.Form
	{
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
        private ImageList imageList1;
        /// <summary>
        /// Holds the Func, UserGroup, GroupPermission and Users tables; every load, edit, delete
        /// and save goes through this one instance.
        /// </summary>
        DataSet ds = new DataSet();
        DataAccess da = new DataAccess();
        
		/// <summary>
		/// Chooses the branch in txtMessage: true after Add opens its dialog, false after edit
		/// opens one.
		/// </summary>
		private bool IsAdd = false;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// A single edit dialog reused for every edit; its OnMessage handler is attached once in
		/// the constructor so repeated edits do not stack handlers.
		/// </summary>
		private EditUserGroup me = new EditUserGroup ();
        public SetUserGroup()
		{
			InitializeComponent();
			me.OnMessage += new Business.Document.EditUserGroup.Message (this.txtMessage);
		}


		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
			base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SetUserGroup));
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
            new System.Windows.Forms.TreeNode("所有操作员组")});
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
            // SetUserGroup
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(560, 381);
            this.Controls.Add(this.tbMain);
            this.Controls.Add(this.treeView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetUserGroup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "操作员组设置";
            this.Load += new System.EventHandler(this.SetUserGroup_Load);
            this.ResumeLayout(false);

        }
        #endregion

        private void SetUserGroup_Load(object sender, EventArgs e)
        {            
            try
            {
                // Func is joined to FuncCatalog so each function row carries the catalog's default
                // IsShow, IsEdit, IsDel, IsAcc and IsAudit flags, which txtMessage later copies
                // into new permission rows.
                ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "Func",
                    "select Func.FunctionID, FuncCatalog.* " +
                    "from Func " +
                    "left join FuncCatalog on Func.CatalogID = FuncCatalog.CatalogID"));
                ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "UserGroup",
                    "select * from UserGroup"));
                ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "GroupPermission",
					"select * from GroupPermission"));
                ds.Merge(da.DataSetDirectLoad(User.HostName, User.DataBaseName, "Users",
                    "select * from Users"));
            }
            catch (OleDbException ex)
            {
                MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Returning here skips setting keys and the relation, so only the root node is
                // shown; any tables already merged stay in ds.
                return;
            }
            catch (SqlException ex)
            {
                MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            catch (SocketException ex)
            {
                MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            catch (Exception ex)
            {
                // An exception carrying exactly this message text closes the load without a
                // message box; any other message is shown first.
                if (ex.Message != "未将对象引用设置到对象的实例。")
                {
                    MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return;
            }

            try
            {
                // The primary key lets delete find a group with Rows.Find; setting it throws if
                // GroupID has duplicates or nulls.
                ds.Tables["UserGroup"].PrimaryKey = new DataColumn[1] { 
					ds.Tables["UserGroup"].Columns["GroupID"]
				};

                ds.Tables["GroupPermission"].PrimaryKey = new DataColumn[1] {
					ds.Tables["GroupPermission"].Columns["GroupPermissionID"]
				};

                //UserGroup的GroupID作主键，GroupPermission的GroupID作外键
                DataColumn GroupPK = ds.Tables["UserGroup"].Columns["GroupID"];
                DataColumn GroupCK = ds.Tables["GroupPermission"].Columns["GroupID"];

                // With constraints enforced, adding the relation checks that every
                // GroupPermission.GroupID matches a UserGroup row; an orphan throws and the catch
                // below leaves the tree unfilled.
                ds.EnforceConstraints = true;
                // A relation made from two columns also creates a foreign-key constraint, whose
                // default delete rule is cascade, so deleting a group row in memory also marks its
                // permission rows deleted.
                DataRelation Relation = new DataRelation("UsersUsersPermerssion", GroupPK, GroupCK);
                ds.Relations.Add(Relation);

                DataTable dtUserGroup = ds.Tables["UserGroup"];
                for (int i = 0; i < dtUserGroup.Rows.Count; i++)
                {
                    string GroupName = dtUserGroup.Rows[i]["Caption"].ToString();
                    TreeNode node = new TreeNode();
                    node.SelectedImageIndex = 1;
                    node.ImageIndex = 1;
                    // The Tag keeps the raw GroupID value; edit and delete cast it back to Guid,
                    // so the column must hold Guids.
                    node.Tag = dtUserGroup.Rows[i]["GroupID"];
                    node.Text = GroupName;
                    treeView.Nodes[0].Nodes.Add(node);
                }
                // Group nodes are added only under root node 0, so the tree is two levels deep.
                treeView.Nodes[0].Expand();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static DataView dvFC = new DataView();

        /// <summary>
        /// 用鼠标双击树型节点触发的双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            edit();
        }

        private void edit()
        {
            IsAdd = false;
            // The root node has no Tag, so it is excluded before the Tag is cast.
            if (treeView.SelectedNode != treeView.Nodes[0])
            {
                string UserGroupName = treeView.SelectedNode.Text;
                Guid GroupID = (Guid)treeView.SelectedNode.Tag;                
                //打开编辑窗体
                me.Write(ds, GroupID, UserGroupName);                                            
                me.ShowDialog();
            }
        }

        private void delete()
        {
            if (treeView.SelectedNode != treeView.Nodes[0])
            {                
                string GroupName = treeView.SelectedNode.Text;
                string GroupID = treeView.SelectedNode.Tag.ToString();                
                DataView dvInUse = new DataView(ds.Tables["Users"]);
                // Builds a filter such as GroupID = '…' from the Guid's string form, so Count is
                // the number of users still assigned to the group.
                dvInUse.RowFilter = "GroupID = '" + GroupID + "'";
                //如果这个操作员组正在使用中，不能被删除
                if (dvInUse.Count > 0)
                {
                    MessageBox.Show("操作员组 '" + GroupName + "' 正被用户使用中，不能被删除。", "商务之星.NET",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    DialogResult result = MessageBox.Show("您真的要删除操作员组(" + GroupName + ")吗？", "提示",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        DataTable dt = ds.Tables["UserGroup"];
                        Guid pKey = (Guid)treeView.SelectedNode.Tag;
                        // Find relies on the primary key set during load; a missing row ends the
                        // delete with no change.
                        DataRow dr = dt.Rows.Find(pKey);
                        //在内存中删除
                        if (dr == null) return;
                        dr.Delete();
                        Cursor = Cursors.WaitCursor;
                        //向数据库申请删除
                        try
                        {
                            // GetChanges carries the deleted group row and any permission rows
                            // removed by the cascade.
                            da.DataSetDirectSave(User.HostName, User.DataBaseName,
                                ds.GetChanges(), "UserGroup");
                            // Accepting only after a successful save means a failed save can be
                            // undone by RejectChanges below.
                            ds.AcceptChanges();
                            treeView.SelectedNode.Remove();
                        }
                        catch (Exception ex)
                        {
                            // RejectChanges undoes every pending change in the whole DataSet,
                            // which restores the deleted row and its permission rows.
                            ds.RejectChanges();
                            MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// 工具条按钮的单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Indexes follow the order buttons were added: 0, 1 and 6 are separators, 2 exit, 3
            // new, 4 edit, 5 delete, 7 expand all and 8 refresh.
            switch (tbMain.Buttons.IndexOf(e.Button))
            {
                case 2:
                    Close();
                    break;
                case 4:
                    edit();
                    break;
                case 5:
                    delete();
                    break;
                case 3:
                    Add();
                    break;
                case 7:
                    treeView.ExpandAll();
                    break;
                case 8:
                    // Refresh only repaints the control; the data and the nodes are not reloaded.
                    treeView.Refresh();
                    treeView.ExpandAll();                   
                    break;
            }
        }

        /// <summary>
        /// 增加新的操作员组
        /// </summary>
        private void Add()
        {
            // A new dialog per add is built from the shared DataSet, so handlers attached here go
            // away with it when it is disposed below.
            EditUserGroup me = new EditUserGroup (ds);
			me.OnMessage += new Business.Document.EditUserGroup.Message(txtMessage);            
            // Set before ShowDialog so that any OnMessage raised while the dialog is open takes
            // the add branch.
            IsAdd = true;
            me.ShowDialog();  
            me.Dispose();
        }



        /// <summary>
        /// 操作员组编辑窗体传过来的操作员组新增或更名的处理事件
        /// </summary>
        /// <param name="GroupID"></param>
        /// <param name="Name"></param>
        private void txtMessage(Guid GroupID, string Name)
        {
            //新增
            if (IsAdd)
            {
                // For a new group, one permission row is built per function from the catalog
                // defaults; for example, 3 Func rows give 3 GroupPermission rows, each with a
                // fresh GroupPermissionID and the new GroupID.
                DataTable dtGroupPermission = ds.Tables["GroupPermission"];                
                foreach (DataRow drFunc in ds.Tables["Func"].Rows)
                {
                    DataRow dr = dtGroupPermission.NewRow();
                    dr.BeginEdit();
                    dr["GroupPermissionID"] = Guid.NewGuid();
                    dr["GroupID"] = GroupID;
                    dr["FunctionID"] = drFunc["FunctionID"];
                    dr["Show"] = drFunc["IsShow"];
                    dr["Edit"] = drFunc["IsEdit"];
                    dr["Del"] = drFunc["IsDel"];
                    dr["Acc"] = drFunc["IsAcc"];
                    dr["Audit"] = drFunc["IsAudit"];
                    dr.EndEdit();
                    dtGroupPermission.Rows.Add(dr);
                }                
            }

            // If the dialog changed nothing, nothing is saved and the tree is left untouched.
            if (ds.HasChanges())
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    // All pending changes go in one save, including the new permission rows built
                    // above.
                    da.DataSetDirectSave(User.HostName, User.DataBaseName,
                        ds.GetChanges(), "UserGroup");                                            
                    ds.AcceptChanges();
                    // The node is added or renamed only after the save succeeds, so a failed
                    // save leaves the tree as it was.
                    if (IsAdd)
                    {
                        TreeNode node = new TreeNode();
                        node.Tag = GroupID;
                        node.Text = Name;
                        node.SelectedImageIndex = 1;
                        node.ImageIndex = 1;
                        treeView.Nodes[0].Nodes.Add(node);
                    }                    
                    //更名
                    else
                        treeView.SelectedNode.Text = Name;
                }
                catch (Exception ex)
                {
                    // On failure every pending change is rolled back, including the permission
                    // rows added in the add branch.
                    ds.RejectChanges();
                    MessageBox.Show(ex.Message, "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                Cursor = Cursors.Default;
            }
        }
    }
}
