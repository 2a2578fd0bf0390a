using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Business.Tests
{
	// Drives the dialogs that a call opens, as a person would: a timer that ticks inside the modal loops runs
	// the next step on the form that comes up on top. A step that fails, or a dialog left waiting, closes
	// every open form so that the call returns, and the test fails.
	static class Ui
	{
		public static void Run(Action body, params Action<Form>[] steps)
		{
			Run(() => { body(); return 0; }, steps);
		}

		public static T Run<T>(Func<T> body, params Action<Form>[] steps)
		{
			T result;
			int next = 0, idle = 0;
			Form last = null;
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 20;
			timer.Tick += delegate
			{
				Form top = null;
				foreach (Form f in Application.OpenForms)
					if (f.Visible)
						top = f;
				if (failure == null && (top == null || top == last))
				{
					if (++idle < 400)
						return;
					failure = new Exception("waited on " + Describe(top));
				}
				idle = 0;
				last = top;
				if (failure != null || next == steps.Length)
				{
					failure = failure ?? new Exception("no step left for " + Describe(top));
					Form[] open = new Form[Application.OpenForms.Count];
					((System.Collections.ICollection)Application.OpenForms).CopyTo(open, 0);
					foreach (Form f in open)
						f.Close();
					return;
				}
				// Run outside the tick: Mono's timer does not tick again until its handler returns.
				Action<Form> step = steps[next++];
				top.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						step(top);
					}
					catch (Exception e)
					{
						failure = failure ?? e;
					}
				});
			};
			timer.Start();
			try
			{
				result = body();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			if (failure != null)
				throw new Exception("dialog step " + next + " failed", failure);
			Assert.Equal(steps.Length, next);
			return result;
		}

		static string Describe(Form f)
		{
			return f == null ? "no form" : f.GetType().Name + " " + f.Text + " " + Text(f);
		}

		// The text of Mono's message box.
		public static string Text(Form f)
		{
			FieldInfo field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			return field == null ? "" : (string)field.GetValue(f);
		}

		public static T Get<T>(Form f, string name) where T : Control
		{
			Control[] found = f.Controls.Find(name, true);
			Assert.True(found.Length > 0, name + " not on " + Describe(f));
			return (T)found[0];
		}

		// Types into the named boxes ("name", "text" pairs) and clicks the button.
		public static Action<Form> Fill(string button, params string[] boxes)
		{
			return f =>
			{
				for (int i = 0; i < boxes.Length; i += 2)
					Get<Control>(f, boxes[i]).Text = boxes[i + 1];
				Get<Button>(f, button).PerformClick();
			};
		}

		// A message box that must say the given text; answered with the button (OK, Yes, No).
		public static Action<Form> Box(string text, string button = "OK")
		{
			return f =>
			{
				Assert.Contains(text, Text(f));
				foreach (Control c in f.Controls)
					if (c is Button && c.Text == button)
					{
						((Button)c).PerformClick();
						return;
					}
				throw new Exception("no button " + button + " on " + Describe(f));
			};
		}

		// Clicks a button of the form's toolbar tbMain by its position.
		public static void Tool(Form f, int index)
		{
			ToolBar bar = Get<ToolBar>(f, "tbMain");
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(bar, new object[] { new ToolBarButtonClickEventArgs(bar.Buttons[index]) });
		}

		public static TreeNode Node(TreeView tree, string text)
		{
			foreach (TreeNode n in All(tree.Nodes))
				if (n.Text == text)
					return n;
			return null;
		}

		public static List<TreeNode> All(TreeNodeCollection nodes)
		{
			List<TreeNode> list = new List<TreeNode>();
			foreach (TreeNode n in nodes)
			{
				list.Add(n);
				list.AddRange(All(n.Nodes));
			}
			return list;
		}
	}
}
