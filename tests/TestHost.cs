using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Sherpa.SherpaBSTier;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Drives the host stand-in's steps as a user would, answering the add-in's dialogs.</summary>
	public static class TestHost
	{
		/// <summary>
		/// The Data Source path is resolved under JET_DRIVE_ROOT, and NewDatabase creates the
		/// matching folders.
		/// </summary>
		public const string Database = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\Welbeto Technologies\Data\DrariNia IST GC MS\ISTDeconv.mdb";

		/// <summary>Points the Jet stand-in's drive C: at a new folder holding the add-in's database (made from its schema, or empty).</summary>
		public static string NewDatabase(bool withSchema)
		{
			// Each call gets a folder of its own, so no two tests share a database file.
			string root = Path.Combine(Path.GetTempPath(), "jet-" + Guid.NewGuid().ToString("N"));
			// This mirrors the Data Source path in Database, with "C" standing for the drive.
			string dir = Path.Combine(root, "C", "Welbeto Technologies", "Data", "DrariNia IST GC MS");
			Directory.CreateDirectory(dir);
			string file = Path.Combine(dir, "ISTDeconv.mdb");
			// The file exists even without a schema; with one, SQLite fills the same file.
			File.WriteAllBytes(file, new byte[0]);
			if (withSchema)
			{
				using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
				{
					connection.Open();
					new SqliteCommand(File.ReadAllText(Data("../ISTDeconv.sql")), connection).ExecuteNonQuery();
				}
			}
			// Set last, once the file is in place.
			Environment.SetEnvironmentVariable("JET_DRIVE_ROOT", root);
			return file;
		}

		public static string Data(string name)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
		}

		/// <summary>Shows a dialog, lets fill set its controls once shown, then presses its OK (default) button.</summary>
		public static DialogResult Accept(object dialog, Action<Form> fill)
		{
			Form form = (Form)dialog;
			// ShowDialog does not return until the dialog closes, so the filling and the OK press
			// have to run from the dialog's Shown event. AcceptButton must be a Button.
			form.Shown += (sender, e) =>
			{
				fill(form);
				((Button)form.AcceptButton).PerformClick();
			};
			return form.ShowDialog();
		}

		public static T Find<T>(Form form, int index = 0) where T : Control
		{
			// The index counts only direct children of type T, in Controls order; ElementAt throws
			// when there are fewer.
			return form.Controls.OfType<T>().ElementAt(index);
		}

		public static void ChooseFiles(Form form, bool merge, params string[] names)
		{
			ListBox files = Find<ListBox>(form);
			// The default selection is cleared so that only the named files stay selected. A name
			// not in the list gives index -1, and SetSelected then throws.
			files.ClearSelected();
			foreach (string name in names)
				files.SetSelected(files.Items.IndexOf(name), true);
			Find<CheckBox>(form).Checked = merge;
		}

		/// <summary>Sets a database browser's operators, browses, and chooses every sample listed.</summary>
		public static void ChooseBrowsed(Form form, string operators)
		{
			Find<TextBox>(form, 0).Text = operators;
			Find<Button>(form, 0).PerformClick();
			ListBox samples = Find<ListBox>(form);
			for (int i = 0; i < samples.Items.Count; i++)
				samples.SetSelected(i, true);
		}

		public static Host.HostSession Open(string dataType, string connection, Action<Form> fill)
		{
			Host.HostSession session = new Host.HostSession(dataType, connection);
			// TestConnection runs first, so a missing file or database throws before any dialog is
			// shown.
			session.SessionBSTier.TestConnection();
			Assert.True(session.Setup(null, null, setup => Accept(setup, fill)));
			session.Acquire();
			return session;
		}
	}
}
