using System;
using System.Data;
using System.IO;
using System.Linq;
using Topos.ToposExceptions;
using Xunit;
using static Tests.TestHost;

namespace Tests
{
	public class SemiQuantFileTests
	{
		[Fact]
		public void TwoWorkbooksOpenAsSamplesWithHighestAreaAndAreaPercentages()
		{
			DataSet ds = Open("SemiQuant File", Data("semi1.xls"),
				form => ChooseFiles(form, false, "semi1.xls", "semi2.xls")).SessionData;

			DataTable samples = ds.Tables["Samples"];
			Assert.Equal(new object[] {"semi1", "semi2"}, samples.Rows.Cast<DataRow>().Select(row => row["SampleName"]));
			Assert.Equal("Toluene", samples.Rows[1]["HighestAreaCompound"]);
			// HighestArea is an int, while the percentages below are doubles.
			Assert.Equal(120000, samples.Rows[1]["HighestArea"]);
			Assert.Equal("SemiQuant", samples.Rows[1]["CalibType"]);

			DataRow[] compounds = samples.Rows[1].GetChildRows("SplComp");
			Assert.Equal(new object[] {"Toluene", "Styrene", "Toluene-d8"}, compounds.Select(row => row["Compound"]));
			Assert.Equal(8.02, compounds[1]["RetTime"]);
			// Values are rounded to two places. With Toluene as the highest area, 120000, it gets
			// 100.0 of the highest area.
			Assert.Equal(new object[] {46.1, 23.17, 30.73}, compounds.Select(row => row["PercentOfTotalArea"]));
			// For example, Styrene at 50.25 of the highest area has an area of 0.5025 × 120000 =
			// 60300.
			Assert.Equal(new object[] {100.0, 50.25, 66.67}, compounds.Select(row => row["PercentOfHighestArea"]));
			Assert.Equal(4, samples.Rows[0].GetChildRows("SplComp").Length);
		}

		[Fact]
		public void MergedWorkbooksShareOneSampleAndOneHighestArea()
		{
			DataSet ds = Open("SemiQuant File", Data("semi1.xls"),
				form => ChooseFiles(form, true, "semi1.xls", "semi2.xls")).SessionData;

			DataRow sample = ds.Tables["Samples"].Rows.Cast<DataRow>().Single();
			// After merging, the highest area is taken across both workbooks, so it exceeds
			// semi2's own 120000.
			Assert.Equal(152340, sample["HighestArea"]);
			DataRow[] compounds = sample.GetChildRows("SplComp");
			Assert.Equal(7, compounds.Length);
			// Precision 1 allows for the rounding of each of the 7 percentages.
			Assert.Equal(100.0, compounds.Sum(row => (double)row["PercentOfTotalArea"]), 1);
			Assert.Equal(78.77, compounds[4]["PercentOfHighestArea"]);
		}

		[Fact]
		public void AWorkbookThatIsNotAnIFDReportIsReported()
		{
			BSTierException ex = Assert.Throws<BSTierException>(() => Open("SemiQuant File", Data("other.xls"),
				form => ChooseFiles(form, false, "other.xls")));
			Assert.Equal("Failed getting Session Data", ex.Message);
			Assert.Equal("File parsing error", ex.InnerException.Message);
			// The failure is nested three deep: session, parsing, then the Excel read.
			Assert.StartsWith("No Excel Data Acquired for Filename", ex.InnerException.InnerException.Message);

			// The same workbook contents fail under another file name, so reading depends on the
			// name, not only on the contents.
			string renamed = Path.Combine(Path.GetTempPath(), "report.xls");
			File.Copy(Data("semi1.xls"), renamed, true);
			ex = Assert.Throws<BSTierException>(() => Open("SemiQuant File", renamed, form => ChooseFiles(form, false, "report.xls")));
			Assert.Equal("Failed getting Session Data", ex.Message);
			Assert.Equal("Unable to read Excel Data for Filename - " + renamed, ex.InnerException.Message);
		}

		[Fact]
		public void AWorkbookWithoutRetentionTimesGivesItsCompoundsAndNotTheTotalBelowThem()
		{
			DataSet ds = Open("SemiQuant File", Data("semi3.xls"), form => ChooseFiles(form, false, "semi3.xls")).SessionData;

			DataRow[] compounds = ds.Tables["Samples"].Rows[0].GetChildRows("SplComp");
			Assert.Equal(new object[] {"Toluene", "Ethylbenzene", "Toluene-d8"}, compounds.Select(row => row["Compound"]));
			// A missing retention time is DBNull, and the total row under the compounds is not
			// read as a compound.
			Assert.Equal(DBNull.Value, compounds[0]["RetTime"]);
		}
	}
}
