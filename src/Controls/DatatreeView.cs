/*
 * Shows the classes of a data table as a tree and edits them. Each level of a class code adds
 * Digit characters, so a class's parent code is its code minus the last Digit characters.
 * DatatreeViewPaint must run first, because it builds the root at Nodes[0], which Add, Edit and
 * Delete all use. Add, renaming and Delete change the table row and the tree node together, so no
 * repaint is needed. OnAfterSelect caches the selected code, and GetClassCode returns that cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Business.Controls
{
	/// <summary>
	/// 类树。按类代码分级显示数据表中的类，每级 Digit 位，最多 Level 级；根结点代码为"%"。
	/// </summary>
	public class DatatreeView : System.Windows.Forms.TreeView
	{
		#region 属性

		/// <summary>
		/// 最后选中的类代码：对话框关闭后 Mono 不再保留所选结点
		/// </summary>
		private string selectedCode;

		/// <summary>
		/// 数据源
		/// </summary>
		public System.Data.DataSet DataSource { get; set; }

		/// <summary>
		/// 表名
		/// </summary>
		public string TableName { get; set; }

		/// <summary>
		/// 类代码列名
		/// </summary>
		public string Class { get; set; }

		/// <summary>
		/// 类名列名
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// 根结点名称
		/// </summary>
		public string RootName { get; set; }

		/// <summary>
		/// 每级代码位数
		/// </summary>
		public int Digit { get; set; } = 4;

		/// <summary>
		/// 最多级数
		/// </summary>
		public int Level { get; set; } = 4;

		#endregion

		#region 公共方法

		/// <summary>
		/// 按数据表重画类树
		/// </summary>
		public void DatatreeViewPaint()
		{
			this.Nodes.Clear();

			TreeNode root = new TreeNode(RootName);
			root.Tag = "%";
			this.Nodes.Add(root);

			Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
			DataView view = new DataView(DataSource.Tables[TableName]);
			// Sorting by code puts each parent before its children: "0001" sorts before
			// "00010001", so the parent is already in the dictionary when the child arrives.
			view.Sort = Class;
			foreach (DataRowView row in view)
			{
				string code = Convert.ToString(row[Class]);
				// DBNull becomes "" through Convert.ToString, so rows with no code are skipped,
				// and so is the root's own code.
				if (code == "" || code == "%") continue;

				// With Digit 4, "00010002" gives parent "0001". A code of four characters or fewer
				// gives "" and goes under the root. A code whose parent row is missing is also
				// attached to the root rather than dropped.
				string parentCode = code.Length > Digit ? code.Substring(0, code.Length - Digit) : "";
				TreeNode parent;
				if (parentCode == "" || !nodes.TryGetValue(parentCode, out parent))
					parent = root;

				TreeNode node = new TreeNode(Convert.ToString(row[Caption]));
				node.Tag = code;
				parent.Nodes.Add(node);
				nodes[code] = node;
			}

			this.ExpandAll();
		}

		/// <summary>
		/// 取得所选类代码，根结点为"%"，未选择为 null
		/// </summary>
		public string GetClassCode()
		{
			return selectedCode;
		}

		/// <summary>
		/// 在所选类（未选择时为根）下增加一个类
		/// </summary>
		public void Add()
		{
			TreeNode root = this.Nodes[0];
			TreeNode parent = this.SelectedNode == null ? root : this.SelectedNode;
			string parentCode = parent == root ? "" : (string)parent.Tag;

			// Depth is the code length divided by Digit. With Digit 4 and Level 4, a 16-character
			// parent is already at level 4, so it cannot take a child.
			if (parentCode.Length / Digit >= Level)
			{
				MessageBox.Show("已到最末级，不能再增加下级类",
					"提示",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
				return;
			}

			// The new number is one past the highest numeric last segment among the existing
			// children, so gaps are not reused. Children ending 0001 and 0003 give 0004, appended
			// to the parent code.
			int max = 0;
			foreach (TreeNode child in parent.Nodes)
			{
				string childCode = (string)child.Tag;
				int number;
				if (childCode.Length >= Digit
					&& int.TryParse(childCode.Substring(childCode.Length - Digit), out number)
					&& number > max)
					max = number;
			}
			string code = parentCode + (max + 1).ToString().PadLeft(Digit, '0');

			DataTable table = DataSource.Tables[TableName];
			DataRow newRow = table.NewRow();
			newRow[Class] = code;
			newRow[Caption] = "新类";
			table.Rows.Add(newRow);

			TreeNode node = new TreeNode("新类");
			node.Tag = code;
			parent.Nodes.Add(node);
			parent.Expand();
			this.SelectedNode = node;

			this.LabelEdit = true;
			node.BeginEdit();
		}

		/// <summary>
		/// 修改所选类的类名（根结点除外）
		/// </summary>
		public void Edit()
		{
			TreeNode node = this.SelectedNode;
			if (node == null || node == this.Nodes[0]) return;

			this.LabelEdit = true;
			node.BeginEdit();
		}

		/// <summary>
		/// 删除所选类及其下级类（根结点除外）
		/// </summary>
		public void Delete()
		{
			TreeNode node = this.SelectedNode;
			if (node == null || node == this.Nodes[0]) return;

			string code = (string)node.Tag;
			// LIKE with the code as a prefix matches the class and all its descendants. Single
			// quotes are doubled to keep the filter expression valid.
			DataRow[] rows = DataSource.Tables[TableName].Select(
				Class + " LIKE '" + code.Replace("'", "''") + "%'");
			foreach (DataRow row in rows)
				row.Delete();

			selectedCode = null;
			node.Remove();
		}

		#endregion

		#region 重载

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			selectedCode = (string)e.Node.Tag;
			base.OnAfterSelect(e);
		}

		/// <summary>
		/// 编辑完成，类名写回数据表
		/// </summary>
		protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
		{
			this.LabelEdit = false;

			if (e.Label == null)
			{
				base.OnAfterLabelEdit(e);
				return;
			}

			string text = e.Label.Trim();
			// CancelEdit puts back the old label, so the tree keeps matching the unchanged table
			// caption.
			if (text == "")
			{
				e.CancelEdit = true;
				MessageBox.Show("类名不能为空",
					"提示",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
			else
			{
				string code = (string)e.Node.Tag;
				DataRow[] rows = DataSource.Tables[TableName].Select(
					Class + " = '" + code.Replace("'", "''") + "'");
				foreach (DataRow row in rows)
					row[Caption] = text;
			}

			base.OnAfterLabelEdit(e);
		}

		#endregion
	}
}
