using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using PelveVex.View;
using Sherpa.View;
using Sherpa.View.Research;
using Topos.SherpaExceptions;
using Xunit;
using static Tests.TestHost;

namespace Tests
{
	public class ViewTests
	{
		/// <summary>
		/// Depth-first; returns the first match at any depth, or null.
		/// </summary>
		private static T FindAll<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? FindAll<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Click(SherpaView view, string button)
		{
			ToolBar toolBar = FindAll<ToolBar>(view);
			// Exactly one button must have this text.
			ToolBarButton toolBarButton = toolBar.Buttons.Cast<ToolBarButton>().Single(b => b.Text == button);
			Assert.True(toolBarButton.Enabled);
			// ToolBarButton has no PerformClick, so the protected OnButtonClick is invoked; the
			// Enabled check stops the test from clicking a button the user could not press.
			typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(toolBar, new object[] {new ToolBarButtonClickEventArgs(toolBarButton)});
		}

		/// <summary>Answers the next dialog of type T the view shows: fill sets it, then its OK button is pressed.</summary>
		private static void AnswerNext<T>(Action<T> fill) where T : Form
		{
			// The click shows the dialog modally and blocks until it closes, so this must be
			// started before Click. A Forms timer ticks through the message loop the modal dialog
			// runs.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += (sender, e) =>
			{
				// Dialogs of type T that are created but not shown are skipped.
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Visible);
				if (dialog == null)
					return;
				// Stopping before fill keeps a later tick from answering the dialog again.
				timer.Stop();
				fill(dialog);
				((Button)dialog.AcceptButton).PerformClick();
			};
			timer.Start();
		}

		private static SherpaView OpenView(Host.HostSession session, StringWriter output)
		{
			// Output is set before the view opens, so the view's messages reach the writer.
			session.Output = output;
			SherpaView view = session.OpenView(null);
			view.Show();
			return view;
		}

		[Fact]
		public void SetInternalStdFillsResponseFactorsAndSemiQuantConcentrations()
		{
			StringWriter output = new StringWriter();
			Host.HostSession session = Open("SemiQuant File", Data("semi1.xls"), form => ChooseFiles(form, false, "semi1.xls"));
			SherpaView view = OpenView(session, output);
			// Node 3 is the compound that becomes the internal standard.
			UltraGridTree(view).SelectedNode = UltraGridTree(view).Nodes[0].Nodes[3];

			AnswerNext<SemiQuantConcDlg>(dialog => Find<TextBox>(dialog).Text = "10");
			Click(view, "Set Internal Std");

			DataRow sample = session.SessionData.Tables["Samples"].Rows[0];
			Assert.Equal("Toluene-d8", sample["InternalStdCompound"]);
			Assert.Equal(10.0, sample["InternalStdConc"]);
			DataRow[] compounds = sample.GetChildRows("SplComp");
			// ConcSemiQuant is ResponseFactor × InternalStdConc: 1.52 × 10 = 15.2. The internal
			// standard has factor 1 and gets its own 10.
			Assert.Equal(new object[] {1.52f, 0.98f, 0.45f, 1f}, compounds.Select(row => row["ResponseFactor"]));
			Assert.Equal(new object[] {15.2, 9.8, 4.5, 10.0}, compounds.Select(row => row["ConcSemiQuant"]));
			Assert.Contains("the view changed the session's data", output.ToString());

			// A concentration of 0 clears every ConcSemiQuant to DBNull but keeps the response
			// factors.
			AnswerNext<SemiQuantConcDlg>(dialog => Find<TextBox>(dialog).Text = "0");
			Click(view, "Set Internal Std");
			Assert.All(compounds, row => Assert.Equal(DBNull.Value, row["ConcSemiQuant"]));
			Assert.Equal(1.52f, compounds[0]["ResponseFactor"]);
			view.Close();
		}

		[Fact]
		public void SemiQuantConcDialogRefusesWhatIsNotANumber()
		{
			SemiQuantConcDlg dialog = new SemiQuantConcDlg("Toluene-d8", 0);
			Find<TextBox>(dialog).Text = "ten";
			Find<Button>(dialog, 0).PerformClick();
			// None means the dialog stays open with the text refused.
			Assert.Equal(DialogResult.None, dialog.DialogResult);
		}

		private static TreeView UltraGridTree(SherpaView view)
		{
			return ((ResearchView)view).Grid;
		}

		[Fact]
		public void SaveToDBAsksSampleInfoAndTheSampleShowsInASemiQuantDBSession()
		{
			NewDatabase(true);
			Host.HostSession session = Open("SemiQuant File", Data("semi1.xls"), form => ChooseFiles(form, false, "semi1.xls"));
			SherpaView view = OpenView(session, new StringWriter());

			AnswerNext<GetSampleInfoDlg>(dialog =>
			{
				dialog.SampleName = "Spiked water";
				dialog.Operator = "akim";
				dialog.Comment = "IS check, spiked at 10 ppm";
			});
			Click(view, "Save to DB...");
			Assert.False(FindAll<ToolBar>(view).Buttons[0].Enabled);
			view.Close();

			// The saved sample carries the name, operator and comment entered in the dialog.
			DataSet ds = Open("Semi Quant DB", Database, form => ChooseBrowsed(form, "akim")).SessionData;
			DataRow sample = ds.Tables["Samples"].Rows.Cast<DataRow>().Single();
			Assert.Equal("Spiked water", sample["SampleName"]);
			Assert.Equal("IS check, spiked at 10 ppm", sample["Comment"]);
			Assert.Equal(4, sample.GetChildRows("SplComp").Length);
			Assert.Contains("Benzene, 1,3-dimethyl-", sample.GetChildRows("SplComp").Select(row => row["Compound"]));
		}

		[Fact]
		public void SaveToDBOfAQuantSessionShowsTodayInAQuantDBSession()
		{
			NewDatabase(true);
			Host.HostSession session = Open("Quant File", Data("quant*.csv"), form => ChooseFiles(form, false, "quant1.csv", "quant2.csv"));
			SherpaView view = OpenView(session, new StringWriter());
			// No dialog is answered, so a Quant save must not show one, or the click would block.
			Click(view, "Save to DB...");
			view.Close();

			// An empty operator filter lists both saved samples.
			DataSet ds = Open("Quant DB", Database, form => ChooseBrowsed(form, "")).SessionData;
			Assert.Equal(new object[] {"Sample A", "Sample B"}, ds.Tables["Samples"].Rows.Cast<DataRow>().Select(row => row["SampleName"]));
			Assert.Equal(5, ds.Tables["Compounds"].Rows.Count);
			Assert.Contains("Benzene, 1,3-dimethyl-", ds.Tables["Compounds"].Rows.Cast<DataRow>().Select(row => row["Compound"]));
			// 3 + 2 = 5 compounds and 3 + 2 = 5 standards from the two files.
			Assert.Equal(5, ds.Tables["CalibStandards"].Rows.Count);
		}

		[Fact]
		public void TheViewIsListedOpenedReopenedFromSavedPropertiesAndUnknownTypesRefused()
		{
			ViewAddInMgr views = new ViewAddInMgr();
			Assert.Equal("Save to Database View", views.GetViewList("Quant")[0].ViewName);
			ViewInfo info = views.GetViewList("Method File")[0];
			Assert.Equal("SemiQuant Calculation View", info.ViewName);

			Host.HostSession session = Open("Method File", Data("method.csv"), form => { });
			SherpaView view = session.OpenView(null);
			Assert.StartsWith("CalcResearchView ", view.Prop.Name);
			Assert.False(FindAll<ToolBar>(view).Buttons[0].Enabled);

			MemoryStream props = new MemoryStream();
			ResearchProp saved = new ResearchProp();
			saved.Name = "My calculation view";
			new BinaryFormatter().Serialize(props, saved);
			props.Position = 0;
			// Saved properties replace the default name.
			Assert.Equal("My calculation view", views.GetView(props, info, session).Prop.Name);

			props = new MemoryStream();
			new BinaryFormatter().Serialize(props, new System.Text.StringBuilder("x"));
			props.Position = 0;
			// A foreign serialized object is refused with a ViewException wrapping a
			// SerializationException.
			ViewException refused = Assert.Throws<ViewException>(() => views.GetView(props, info, session));
			Assert.IsType<System.Runtime.Serialization.SerializationException>(refused.InnerException);

			// This changes the shared ViewInfo; an unknown view type raises AddInException, whose
			// message ends with a space.
			info.ViewTypeName = "ChartView";
			AddInException ex = Assert.Throws<AddInException>(() => views.GetView(null, info, session));
			Assert.Equal("View Type 'ChartView' could not be found in Add In 'LorleZa' ", ex.Message);
		}
	}
}
