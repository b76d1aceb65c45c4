using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Topos.ToposExceptions;
using Topos.Utility;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	/// <summary>
	/// Data access class for Ion Fragment Detection excel files.
	/// </summary>
	public class IFDQuantExcel : ExcelDataTier, IGetData
	{
		public IFDQuantExcel(string connection):base(connection)
		{
			mCompAreaHash = new Hashtable();
		}

		public string SetFilePathName
		{
			set {this.Filename = value;}
		}
		
		public void GetBrowserData(DataSet dataSet, ISetupParams setupParam)
		{
			/* place holder */
		}
		
		/// <summary>
		/// GetData must first have filled ExcelTbl (called with a null table), or this throws at
		/// once.
		/// </summary>
		public void GetSessionData(DataSet dataSet, ISetupParams setupParam)
		{
			// setupParam must be a SetupParams. With MergeSamples set, no new sample row is added,
			// and compounds attach to the last existing sample.
			bool append = ((SetupParams) setupParam).MergeSamples;
			int splId = 0;

			MakeDataTbl smplStdTbl = null;
			MakeDataTbl compStdTbl = null;
			System.Data.DataTable smplTbl = null;
			System.Data.DataTable compTbl = null;
			
			if (this.mExcelTbl == null || mExcelTbl.Rows.Count == 0)
			{
				throw new DataTierException("No Excel Data Acquired for Filename - " + mfile);
			}
			
			try
			{
				if (!dataSet.Tables.Contains("Samples"))
				{
					smplTbl = new System.Data.DataTable("Samples");
					dataSet.Tables.Add(smplTbl);
				}
				else
				{				
					smplTbl = dataSet.Tables["Samples"];
				}

				if (smplStdTbl == null)
				{		
					smplStdTbl = new MakeDataTbl(smplTbl);
		
					smplStdTbl.AddCol("SplID", "System.Int32",false);
					smplStdTbl.AddCol("SampleName", "System.String",true);
					smplStdTbl.AddCol("AcqDate", "System.DateTime",true);
					smplStdTbl.AddCol("Operator", "System.String",true);
					smplStdTbl.AddCol("Comment", "System.String",true);
					
					if (smplTbl != null)
					{
						DataColumn col;
						col = smplTbl.Columns["SplID"];

						// SplID counts down from -1 (-1, -2, ...). SkipCol below leaves it to the
						// auto-increment.
						col.AutoIncrement = true;
						col.AutoIncrementStep = -1;
						col.AutoIncrementSeed = -1;
					}
				}
			
				if (!dataSet.Tables.Contains("Compounds"))
				{
					compTbl = new System.Data.DataTable("Compounds");
					dataSet.Tables.Add(compTbl);
				}
				else
				{				
					compTbl = dataSet.Tables["Compounds"];
				}


				if (compStdTbl == null)
				{		
					compStdTbl = new MakeDataTbl(compTbl);
		
					compStdTbl.AddCol("SplID", "System.Int32",false);
					compStdTbl.AddCol("Compound", "System.String",false);
					compStdTbl.AddCol("Area", "System.Double",true);
					compStdTbl.AddCol("RetTime", "System.Double",true);
					compStdTbl.AddCol("Concentration", "System.Double",true);
				}


				if (!append) //Sample information not shared between merged files
				{
					// The sample row gets the worksheet name and the current time. Operator and
					// Comment stay empty.
					smplStdTbl.NewRecord();
					smplStdTbl.SkipCol();
					smplStdTbl.AddData(mWorksheet);
					smplStdTbl.AddData(DateTime.Now.ToString());
					smplStdTbl.NewRecordEnd();
				}
			
				// Get Last Row of table
				int tableRows = smplTbl.Rows.Count;

				// After two unmerged files the last SplID is -2, so compounds get -2. When merging
				// into an empty Samples table, splId stays 0.
				if(tableRows > 0)
				{
					splId = (int) smplTbl.Rows[tableRows - 1]["SplID"];
				}
					

				int numRows = this.mExcelTbl.Rows.Count;
				int compCol = mExcelTbl.Columns.IndexOf("Compound");
				int areaCol = mExcelTbl.Columns.IndexOf("Area");
				// The retention time column is optional. Without it, RetTime is left unset.
				int retTimeCol = mExcelTbl.Columns.IndexOf("R#Time");

				// The Compound and Area columns are required to read any compound rows.
				if (compCol == -1 || areaCol == -1)
					throw new DataTierException("No Excel Data Acquired for Filename - " + mfile, @"Possible cause: incorrect File selected");

				// Get raw Excel data, transfer to compound table
				for (int idxRow = 2; idxRow < numRows; idxRow++)
				{
					DataRow row = mExcelTbl.Rows[idxRow];					
					string compound = row[compCol].ToString();
					string area = row[areaCol].ToString();
					string retTime = retTimeCol == -1 ? "" : row[retTimeCol].ToString();

					if (Utils.IsNumeric(retTime))
					{
						double retTimeDouble = Convert.ToDouble(retTime);
						retTime = Utils.FormatDouble(retTimeDouble, 2);
					}

					//Avoid duplicate entries for Compounds
					if (!mCompAreaHash.Contains(compound + area))
					{
						mCompAreaHash.Add(compound + area, null);

						compStdTbl.NewRecord();
						compStdTbl.AddData(splId.ToString());
						compStdTbl.AddData(compound);
						compStdTbl.AddData(area);
						// Concentration is never written by this reader. RetTime is written only
						// when non-empty.
						if (retTime != "")
							compStdTbl.AddData(retTime);
						compStdTbl.NewRecordEnd();
					}
				}
			}
			catch(DataTierEndOfFile e)
			{
				throw new DataTierException("File parsing error", @"Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(DataTierEndOfLine e)
			{
				throw new DataTierException("File parsing error", @"Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(DataTierException e)
			{
				throw new DataTierException("File parsing error", @"Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
			catch(System.Exception e)
			{
				throw new DataTierException("File parsing error", @"Possible Cause: File doesn't exist, Attempt to parse incorrect file or file format has been modified ", e);
			}
		}

		private Hashtable mCompAreaHash;
	}
}
