using System;
using System.Data;
using System.Linq;
using PelveVex.Data;
using Topos.DatabaseTypes;
using Topos.TPDataTier;
using Xunit;
using static Tests.TestHost;

namespace Tests
{
	public class QuantFileTests
	{
		[Fact]
		public void TwoQuantFilesOpenAsTwoSamplesWithCompoundsAndStandards()
		{
			Host.HostSession session = Open("Quant File", Data("quant*.csv"),
				form => ChooseFiles(form, false, "quant1.csv", "quant2.csv"));
			DataSet ds = session.SessionData;

			DataTable samples = ds.Tables["Samples"];
			Assert.Equal(2, samples.Rows.Count);
			Assert.Equal("Sample A", samples.Rows[0]["SampleName"]);
			Assert.Equal(new DateTime(2026, 12, 2, 14, 40, 0), samples.Rows[1]["AcqDate"]);
			Assert.Equal("Quant", samples.Rows[1]["CalibType"]);

			DataRow[] compounds = samples.Rows[0].GetChildRows("SplComp");
			Assert.Equal(3, compounds.Length);
			Assert.Equal("Benzene, 1,3-dimethyl-", compounds[1]["Compound"]);
			// From a file, Area and RetTime are doubles.
			Assert.Equal(98400.0, compounds[1]["Area"]);
			Assert.Equal(7.12, compounds[1]["RetTime"]);
			Assert.Equal(2, samples.Rows[1].GetChildRows("SplComp").Length);

			DataRow[] standards = samples.Rows[1].GetChildRows("SplCalib");
			Assert.Equal(2, standards.Length);
			Assert.Equal("10", standards[1]["CalibRepConc"]);
			Assert.Equal("cal10.d", standards[1]["CalibFile"]);

			// A requery must leave CalibType as "Quant" on every row.
			session.SessionBSTier.Acquire(AcquisitionType.Requery);
			Assert.All(samples.Rows.Cast<DataRow>(), row => Assert.Equal("Quant", row["CalibType"]));
		}

		[Fact]
		public void MergedFilesGiveOneSampleWithAllCompoundsAndTheFirstFilesStandards()
		{
			DataSet ds = Open("Quant File", Data("quant*.csv"),
				form => ChooseFiles(form, true, "quant1.csv", "quant2.csv")).SessionData;

			// Merging gives one sample: 3 + 2 = 5 compounds, and only the first file's 3
			// standards, not the second file's 2.
			Assert.Equal(1, ds.Tables["Samples"].Rows.Count);
			Assert.Equal(5, ds.Tables["Samples"].Rows[0].GetChildRows("SplComp").Length);
			Assert.Equal(3, ds.Tables["CalibStandards"].Rows.Count);
		}

		[Fact]
		public void AFileWithoutResultsIsAParsingError()
		{
			// The method file has no results to parse; the class is built directly, with no host
			// and empty SetupParams.
			IFDQuantFile file = new IFDQuantFile(Data("method.csv"));
			DataTierException ex = Assert.Throws<DataTierException>(() => file.GetSessionData(new DataSet(), new SetupParams()));
			Assert.Equal("File parsing error", ex.Message);
		}
	}
}
