/*
 * Modal dialog that asks for a two-character domain code of letters or digits and keeps it in the
 * static DomainName, which SetInit reads after the dialog closes. The constructor resets
 * DomainName to "", so closing without a valid entry leaves it empty. WriteDomainName reads the
 * first line of Version.txt as "name,version", defaulting to Standard and 1.0, and inserts a
 * Version row with ID 1.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using XmlForm;

namespace Business.Document
{
	/// <summary>
	/// InputDomainName 的摘要说明。
	/// </summary>
	public partial class InputDomainName : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Static, so SetInit can read it after the dialog closes.
		/// </summary>
		public static string DomainName;	//域名
        private Button btOK;
        private TextBox tbDomainName;
        private GroupBox groupBox1;
        private Label label2;
        private PictureBox pictureBox1;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;

		public InputDomainName()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
            InitializeComponent();
			DomainName = "";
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
		private void btOK_Click(object sender, System.EventArgs e)
		{
			Ok();
		}
		/// <summary>
		/// Backspace passes and Enter submits; any other character that is not a letter or digit is
		/// discarded.
		/// </summary>
		private void tbDomainName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Back)
				return;
			if (e.KeyChar == (char)Keys.Enter)
			{
				Ok();
				return;
			}
			if (!Char.IsLetterOrDigit(e.KeyChar))
				e.Handled = true;
			
		}
		private void Ok()
		{
			// Exactly two characters are required after trimming.
			if (this.tbDomainName.Text.Trim().Length != 2)
			{
                MessageBox.Show("域名只能是２位数字或字母，请重新输入", "商务之星.NET",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			DomainName = this.tbDomainName.Text.Trim();
			this.Close();
		}
		public bool WriteDomainName(string DatabaseName, string DomainName)
		{
			try
			{
				// OpenOrCreate makes an empty Version.txt if none exists, so ReadLine returns null
				// and the defaults apply.
				System.IO.StreamReader sr = new System.IO.StreamReader(new System.IO.FileStream("Version.txt", System.IO.FileMode.OpenOrCreate));
                string line = sr.ReadLine();
				sr.Close();

				string VersionName = "";
				string Version = "";
				if (line == null)
				{
					VersionName = "Standard";
					Version = "1.0";
				}
				else
				{
					// For example, "Pro, 2.0" gives name Pro and version 2.0; a line without a
					// comma keeps version 1.0.
					string[] arr = line.Split(new char[]{','});
					if (arr.Length > 1)
					{
						VersionName = arr[0].Trim();
						Version = arr[1].Trim();
					}
					else
					{
						VersionName = arr[0].Trim();
						Version = "1.0";
					}
				}

				// Single quotes are doubled in each value before it goes into the SQL text.
				string sql = "Insert into Version (VersionID, Version, VersionName, DomainName) values (1, '"
					+ Version.Replace("'", "''") + "','" + VersionName.Replace("'", "''") + "','"
					+ (DomainName == null ? null : DomainName.Replace("'", "''")) + "')";
                XmlForm.DataAccessProxy.DataAccess DataAccess = new XmlForm.DataAccessProxy.DataAccess();
                DataAccess.ExecSQL(DatabaseName, sql);
			}
            catch (Exception err)
			{
                MessageBox.Show(err.Message, "警告", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}
		
    }
}
