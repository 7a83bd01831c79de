using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using drarono.data;
using drarono.standin;
using Environment = drarono.data.Environment;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSMLink.Tests
{
	/// <summary>The program's settings, as Form1 loads them at start, and a scratch folder.</summary>
	static class Setup
	{
		public static void Settings()
		{
			Environment.loadProps();
			CalcProps.loadUserProps();
		}

		public static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "dsmlink-tests");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}
	}

	/// <summary>An ECU stand-in on a loopback port, which the program's port setting points at.</summary>
	public class StandIn : IDisposable
	{
		public ECUStandIn Ecu = new ECUStandIn(false, true);

		public StandIn()
		{
			Setup.Settings();
			Ecu.start(0);
			Environment.set_PortID(Ecu.getPort().ToString());
			Dataset.getInstance();
		}

		public void Dispose()
		{
			Environment.getECU().setOnline(false);
			Ecu.stop();
		}
	}

	/// <summary>A UI thread, as the program's own, for the screens and their command threads.</summary>
	public static class UI
	{
		private static Form host;

		/// <summary>The UI thread's form, made on first use.</summary>
		public static Form Host
		{
			get
			{
				lock (typeof(UI))
				{
					if (host == null)
					{
						Form made = null;
						ManualResetEvent ready = new ManualResetEvent(false);
						Thread ui = new Thread(() =>
						{
							made = new Form();
							made.Show();
							ready.Set();
							Application.Run();
						});
						ui.IsBackground = true;
						ui.SetApartmentState(ApartmentState.STA);
						ui.Start();
						ready.WaitOne();
						host = made;
					}
					return host;
				}
			}
		}

		public static T Do<T>(Func<T> f)
		{
			return (T)Host.Invoke(f);
		}

		public static void Do(Action a)
		{
			Host.Invoke(a);
		}

		/// <summary>Polls cond on the UI thread until it holds; false after 15 s.</summary>
		public static bool WaitFor(Func<bool> cond)
		{
			for (int i = 0; i < 300; i++)
			{
				if (Do(cond))
					return true;
				Thread.Sleep(50);
			}
			return false;
		}

		/// <summary>Starts a command thread as Form1 does.</summary>
		public static Thread Start(drarono.CommandThread command)
		{
			Thread t = new Thread(new ThreadStart(command.Run));
			t.IsBackground = true;
			t.Start();
			return t;
		}

		/// <summary>The open form of type T, once it shows.</summary>
		public static T Open<T>() where T : Form
		{
			T found = null;
			WaitFor(() =>
			{
				foreach (Form f in Application.OpenForms)
					if (f is T && f.Visible)
						found = (T)f;
				return found != null;
			});
			return found;
		}

		public static Control Find(Control parent, string name)
		{
			return parent.Controls.Find(name, true)[0];
		}

		public static void Click(Control parent, string name)
		{
			((Button)Find(parent, name)).PerformClick();
		}

		/// <summary>Opens a menu of the main window and clicks one of its items, as a user does.</summary>
		public static void Menu(Form form, string top, string item)
		{
			Do(() =>
			{
				MenuItem menu = Item(form.Menu.MenuItems, top);
				typeof(MenuItem).GetMethod("OnPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
				MenuItem chosen = Item(menu.MenuItems, item);
				if (!chosen.Enabled)
					throw new InvalidOperationException(top + " > " + item + " is disabled");
				form.BeginInvoke(new Action(chosen.PerformClick));
			});
		}

		static MenuItem Item(Menu.MenuItemCollection items, string text)
		{
			foreach (MenuItem m in items)
				if (m.Text.Trim() == text)
					return m;
			throw new ArgumentException("no menu item " + text);
		}

		/// <summary>Answers the open file dialog with a path.</summary>
		public static void AnswerFileDialog(string path)
		{
			Form dialog = null;
			Assert.True(WaitFor(() =>
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == "DialogForm" && f.Visible)
						dialog = f;
				return dialog != null;
			}));
			Do(() =>
			{
				foreach (Control c in dialog.Controls)
					if (c is ComboBox && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList)
						c.Text = path;
				foreach (Control c in dialog.Controls)
					if (c is Button && (c.Text == "Save" || c.Text == "Open"))
						((Button)c).PerformClick();
			});
		}
	}
}
