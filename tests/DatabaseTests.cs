using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using PelveVex.Data;
using PelveVex.Intf;
using Topos.ToposExceptions;
using Topos.TPDataTier;
using Xunit;
using static Tests.TestHost;

namespace Tests
{
	/// <summary>
	/// Each database test calls NewDatabase first because JET_DRIVE_ROOT is process-wide and tests
	/// run one at a time, so a test must not rely on another test's database folder.
	/// </summary>
	public class DatabaseTests
	{
		/// <summary>
		/// This is the step that writes a file session to the database; it throws BSTierException
		/// when the database cannot be opened.
		/// </summary>
		private static void SaveFileSession(Host.HostSession session)
		{
			((IBSTierIST)session.SessionBSTier.GetDepSessionObject()).Save();
		}

		/// <summary>Sets the Quant browser to 1-2 Dec 2026, method Volatiles.m, operator mlee, sorted by compound, and browses.</summary>
		private static void BrowseQuant(Form form)
		{
			// Controls are picked by their position among controls of the same type, so reordering
			// the form's controls changes what each of these lines sets.
			Find<RadioButton>(form, 3).Checked = true;
			Find<DateTimePicker>(form, 0).Value = new DateTime(2026, 12, 1);
			Find<DateTimePicker>(form, 1).Value = new DateTime(2026, 12, 2);
			Find<TextBox>(form, 0).Text = "mlee";
			Find<TextBox>(form, 1).Text = "Volatiles.m";
			Find<ComboBox>(form, 0).SelectedItem = SampleBrowserParam.CompoundSortType.Compound;
			Find<Button>(form, 0).PerformClick();
			ListBox samples = Find<ListBox>(form);
			// Only one of the saved samples matches these filters, and it is the one selected.
			Assert.Single(samples.Items);
			samples.SetSelected(0, true);
		}

		[Fact]
		public void SavedQuantSamplesOpenInAQuantDBSessionAsChosen()
		{
			// The schema is needed because saving writes into existing tables.
			NewDatabase(true);
			SaveFileSession(Open("Quant File", Data("quant*.csv"), form => ChooseFiles(form, false, "quant1.csv", "quant2.csv")));

			// Two samples were saved but the browse selects one, so Samples must hold exactly that
			// row.
			DataSet ds = Open("Quant DB", Database, BrowseQuant).SessionData;

			DataRow sample = ds.Tables["Samples"].Rows.Cast<DataRow>().Single();
			Assert.Equal("Sample B", sample["SampleName"]);
			Assert.Equal(new DateTime(2026, 12, 2, 14, 40, 0), sample["AcqDate"]);
			Assert.Equal(2, sample["SplID"]);
			Assert.Equal(@"D:\GCMS\Data\Volatiles 2026", sample["DataDir"]);
			DataRow[] compounds = sample.GetChildRows("SplComp");
			// Compounds come back in name order because the browse sorted by compound.
			Assert.Equal(new object[] {"Styrene", "Toluene"}, compounds.Select(row => row["Compound"]));
			// Assert.Equal compares boxed values here, so the types matter: read from the
			// database, Area is an int and Concentration a float, whereas a file session gives
			// Area as a double.
			Assert.Equal(60300, compounds[0]["Area"]);
			Assert.Equal(0.51f, compounds[0]["Concentration"]);
			Assert.Equal(new object[] {"cal05.d", "cal10.d"}, sample.GetChildRows("SplCalib").Select(row => row["CalibFile"]));
		}

		[Fact]
		public void SavedSemiQuantSampleOpensInASemiQuantDBSessionForItsOperator()
		{
			NewDatabase(true);
			Host.HostSession file = Open("SemiQuant File", Data("semi1.xls"), form => ChooseFiles(form, false, "semi1.xls", "semi2.xls"));
			DataTable fileSamples = file.SessionData.Tables["Samples"];
			// Row 1 is semi2; changing its operator before saving makes it the only sample the
			// later browse for that operator finds. The double written here reads back as a float.
			fileSamples.Rows[1]["Operator"] = "akim";
			fileSamples.Rows[1]["InternalStdCompound"] = "Toluene-d8";
			fileSamples.Rows[1]["InternalStdConc"] = 10.0;
			SaveFileSession(file);

			DataSet ds = Open("Semi Quant DB", Database, form => ChooseBrowsed(form, "akim")).SessionData;

			DataRow sample = ds.Tables["Samples"].Rows.Cast<DataRow>().Single();
			Assert.Equal("semi2", sample["SampleName"]);
			Assert.Equal(120000, sample["HighestArea"]);
			Assert.Equal(10f, sample["InternalStdConc"]);
			DataRow[] compounds = sample.GetChildRows("SplComp");
			Assert.Equal(new object[] {"Toluene", "Toluene-d8", "Styrene"}, compounds.Select(row => row["Compound"]));
			Assert.Equal(30.73f, compounds[1]["PercentOfTotalArea"]);
			// Unlike the Quant database's Compounds table, the semi-quant one has no Concentration
			// column.
			Assert.False(ds.Tables["Compounds"].Columns.Contains("Concentration"));
		}

		[Fact]
		public void ASavedQueryReopensWithTheSameChoicesAndForeignTypesAreRefused()
		{
			NewDatabase(true);
			SaveFileSession(Open("Quant File", Data("quant*.csv"), form => ChooseFiles(form, false, "quant1.csv", "quant2.csv")));
			string query = Path.GetTempFileName();
			// Passing the file as the second argument saves the choices to it; the reopen below
			// passes it as the first to read them back.
			Assert.True(new Host.HostSession("Quant DB", Database).Setup(null, query, setup => Accept(setup, BrowseQuant)));

			Host.HostSession reopened = new Host.HostSession("Quant DB", Database);
			// Nothing is filled in, so every choice checked below must come from the saved file.
			Assert.True(reopened.Setup(query, null, setup => Accept(setup, form => { })));
			SampleBrowserParam param = (SampleBrowserParam)reopened.SessionBSTier.SetupParams;
			Assert.Equal("RangeSelect", param.DateSelectType);
			Assert.Equal(new DateTime(2026, 12, 1), param.StartDate);
			Assert.Equal(new object[] {"mlee"}, param.UserList.ToArray());
			// 2 is the SplID of the browsed sample.
			Assert.Equal(new object[] {2}, param.SampleIDs.ToArray());
			Assert.Equal(SampleBrowserParam.CompoundSortType.Compound, param.CompoundSort);
			Assert.Equal("Styrene", reopened.Acquire().Tables["Compounds"].Rows[0]["Compound"]);

			// Any serialized object other than the setup parameters must be refused: 2 foreign
			// objects × 2 database types gives 4 cases, each a BSTierException wrapping a
			// SerializationException.
			foreach (object foreign in new object[] {new System.Text.StringBuilder("x"), System.Collections.Generic.EqualityComparer<System.Text.StringBuilder>.Default})
			foreach (string dataType in new[] {"Quant DB", "Semi Quant DB"})
			{
				MemoryStream stream = new MemoryStream();
				new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, foreign);
				// Rewind, or the reader starts at the end of the stream.
				stream.Position = 0;
				BSTierException ex = Assert.Throws<BSTierException>(() => new Host.HostSession(dataType, Database).SessionBSTier.ReadSetupParams(stream));
				Assert.Equal("Failed reading Query Parameters", ex.Message);
				Assert.IsType<System.Runtime.Serialization.SerializationException>(ex.InnerException);
			}
		}

		[Fact]
		public void MakeDatabaseCreatesTheSessionsTablesAndRefusesBadColumnNames()
		{
			// Without the schema the file is empty, so MakeDatabase has to create the tables
			// itself.
			string file = NewDatabase(false);
			DataSet ds = Open("Quant File", Data("quant*.csv"), form => ChooseFiles(form, false, "quant1.csv")).SessionData;

			new ProviderISTAccess().GetMakeDatabase().GetSessionData(ds, null);

			using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
			{
				connection.Open();
				SqliteDataReader reader = new SqliteCommand("SELECT * FROM Compounds", connection).ExecuteReader();
				// Columns are created in the order of the session's Compounds table.
				Assert.Equal(new[] {"SplID", "Compound", "Area", "RetTime", "Concentration"},
					Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
				reader.Close();
			}

			// The outer message names the table and the inner one gives the reason for the column.
			foreach (string name in new[] {"Peak Area", "Type"})
			{
				DataSet bad = new DataSet();
				bad.Tables.Add("Peaks").Columns.Add(name, typeof(double));
				DataTierException ex = Assert.Throws<DataTierException>(() => new ProviderISTAccess().GetMakeDatabase().GetSessionData(bad, null));
				Assert.Equal("Failed Creating Database Table - Peaks", ex.Message);
				Assert.Equal(name == "Type" ? "Reserved Access field name - Type" : "Space was found in field name - Peak Area",
					ex.InnerException.Message);
			}
		}

		[Fact]
		public void EachDatabaseTypeReportsADatabaseThatCannotBeOpened()
		{
			// This folder is never created, so every database open fails; later tests reset the
			// variable through NewDatabase.
			Environment.SetEnvironmentVariable("JET_DRIVE_ROOT", Path.Combine(Path.GetTempPath(), "jet-none"));
			foreach (string dataType in new[] {"Quant DB", "Semi Quant DB"})
			{
				BSTierException ex = Assert.Throws<BSTierException>(() => new Host.HostSession(dataType, Database).SessionBSTier.TestConnection());
				Assert.StartsWith("Unable to open database - C:\\Welbeto Technologies", ex.Message);
			}

			Host.HostSession quant = Open("Quant File", Data("quant*.csv"), form => ChooseFiles(form, false, "quant1.csv"));
			// A file session opens without the database, so only saving it fails.
			Assert.Equal("Failure saving data to database", Assert.Throws<BSTierException>(() => SaveFileSession(quant)).Message);
		}
	}
}
