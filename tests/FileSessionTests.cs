using System;
using System.Data;
using System.Linq;
using Topos.ToposExceptions;
using Xunit;
using static Tests.TestHost;

namespace Tests
{
	public class FileSessionTests
	{
		[Fact]
		public void MethodFileOpensItsSampleStandardsAndCompoundsUnderTheHeadersColumns()
		{
			// A method file asks for no choices, so fill does nothing.
			DataSet ds = Open("Method File", Data("method.csv"), form => { }).SessionData;

			DataRow sample = ds.Tables["Samples"].Rows[0];
			Assert.Equal("D:\\GCMS\\Methods", sample["DataDir"]);
			Assert.Equal("Volatiles.m", sample["MethodName"]);
			Assert.Equal("2026-11-28", sample["MethodDate"]);

			DataRow[] standards = sample.GetChildRows("SplCalib");
			// File sessions keep values as the strings read from the file, so "5" is compared, not
			// a number.
			Assert.Equal(new object[] {"5", "10", "20"}, Array.ConvertAll(standards, row => row["CalibRepConc"]));
			Assert.Equal("cal20.d", standards[2]["CalibFile"]);

			DataTable compounds = ds.Tables["Compounds"];
			// The column order is checked exactly, not just the set of columns.
			Assert.Equal(new[] {"SplID", "Compound", "RetTime", "TargetIon", "Qualifier", "Area"},
				compounds.Columns.Cast<DataColumn>().Select(col => col.ColumnName));
			Assert.Equal(3, sample.GetChildRows("SplComp").Length);
			// A compound name that contains commas must stay one field.
			Assert.Equal("Benzene, 1,3-dimethyl-", compounds.Rows[1]["Compound"]);
			Assert.Equal("106", compounds.Rows[1]["TargetIon"]);
		}

		[Fact]
		public void CalibrationFilesOpenAsOneSampleEachWithTheirCompounds()
		{
			DataSet ds = Open("Calibration File", Data("calib*.csv"),
				form => ChooseFiles(form, false, "calib05.csv", "calib10.csv")).SessionData;

			DataTable samples = ds.Tables["Samples"];
			Assert.Equal(2, samples.Rows.Count);
			Assert.Equal("Calib 10 ppm", samples.Rows[1]["SampleName"]);
			Assert.Equal("10", samples.Rows[1]["CalibRepConc"]);

			DataRow[] compounds = samples.Rows[1].GetChildRows("SplComp");
			Assert.Equal(3, compounds.Length);
			Assert.Equal("9.7", compounds[1]["RepConc"]);
			Assert.Equal("27000", compounds[2]["Area"]);
			// The first file has 2 compounds and the second 3; neither sample takes the other's.
			Assert.Equal(2, samples.Rows[0].GetChildRows("SplComp").Length);
		}

		[Fact]
		public void EachFileTypeReportsAMissingFile()
		{
			foreach (string dataType in new[] {"Quant File", "SemiQuant File", "Method File", "Calibration File"})
			{
				Host.HostSession session = new Host.HostSession(dataType, Data("missing.csv"));
				// TestConnection reports the full missing path before any dialog is shown.
				BSTierException ex = Assert.Throws<BSTierException>(() => session.SessionBSTier.TestConnection());
				Assert.Equal("Unable to open file - " + Data("missing.csv"), ex.Message);
			}
		}
	}
}
