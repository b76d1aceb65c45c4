/*
 * Session-tier object that loads semi-quantitative results from a list of worksheet files, derives
 * area percentages per sample and can save the result to an Access database. EstablishProvider
 * creates both providers, and EstablishSetupParams() creates the SetupParams that
 * InvokeBSTierSetup fills from the provider's connection path. GetData then reads every listed
 * file into one DataSet. After loading, it adds derived columns, relations and key constraints,
 * and CalcPercentAreas fills the per-sample and per-compound values. Save writes Samples and
 * Compounds through ProviderISTAccess and sets the saved flag that GetData clears.
 * GetDepSessionObject returns the object itself so callers can reach Save and IsSaved.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Sherpa.SherpaBSTier;

using Topos.TPDBConnection;
using Topos.DatabaseTypes;
using Topos.ToposExceptions;
using Topos.TPDataTier;
using Topos.Utility;

using PelveVex.Intf;

namespace PelveVex.Data
{
	public class BSTIFDSemiQuantMulti : BSTier, IBSTierIST
	{
		private	ProviderIST							mProviderIST;
		private	ProviderISTAccess					mProviderISTAccess;
		private	IGetData							mIGetDataAnalyzer;
		private	ISetupParams						mISetupParams;
		/// <summary>
		/// False after each GetData, and true only after a Save whose writes all succeed.
		/// </summary>
		private	bool								mIsSaved;

		//Has to be defined in every Browser and Session window object 
		public	BSTIFDSemiQuantMulti()
		{
			mRequeryEnable = true;
			mAppendEnable = false;
			mIsNewAddInViews = true;
			mAddInViewAssem = "DrariNiaISTGCMSView";
		}

		protected	override	Topos.TPDataTier.Provider	ProviderRef
		{
			get
			{
				return (mProviderIST);
			}
		}

		/// <summary>
		/// Walks Samples from startingSamplesRow to the end and reaches each sample's compound rows
		/// through the SplComp relation. A first pass sums Area and keeps the largest value and its
		/// compound name; the compare is strict, so the first of equal areas wins. A second pass
		/// writes each compound's share of the total and of the highest area, passed through
		/// Utils.FormatDouble with 2 and parsed back. Example: areas 30 and 10 give a total of 40
		/// and a highest of 30, so 75 and 25 percent of total, and 100 and about 33.33 percent of
		/// highest.
		/// </summary>
		private	void	CalcPercentAreas(DataSet ds, SetupParams setupParam, int startingSamplesRow)
		{
			DataTable		tblSamples = ds.Tables["Samples"];
			DataTable		tblCompounds = ds.Tables["Compounds"];
			DataRelation	relSpLComp = ds.Relations["SplComp"];
			DataRow			rowSample;
			DataRow[]		compoundRows;
			double			area;
			double			totArea;
			double			highestArea;
			string			highestAreaCompound;

			int				areaCol = tblCompounds.Columns.IndexOf("Area");
			int				cmpNameCol = tblCompounds.Columns.IndexOf("Compound");


			for(int i = startingSamplesRow; i < tblSamples.Rows.Count; i++)
			{
				rowSample = tblSamples.Rows[i];
				totArea = 0.0;
				highestArea = 0.0;
				// A sample with no compounds keeps a highest area of zero and an empty compound
				// name.
				highestAreaCompound = "";
				compoundRows = rowSample.GetChildRows(relSpLComp);
				foreach(DataRow row in compoundRows)
				{
					area = Convert.ToDouble(row[areaCol].ToString());
					if(area > highestArea) 
					{
						highestArea = area;
						highestAreaCompound = (string)row[cmpNameCol];
					}
					totArea += area;
				}
				rowSample["HighestArea"] = highestArea;
				rowSample["HighestAreaCompound"] = highestAreaCompound;
				rowSample["CalibType"] = "SemiQuant";

				int		prcntTotAreaCol = tblCompounds.Columns.IndexOf("PercentOfTotalArea");
				int		prcntHighAreaCol = tblCompounds.Columns.IndexOf("PercentOfHighestArea");

				double	tempPrcntOfAreas;
				string	tempStr;

				foreach(DataRow row in compoundRows)
				{
					area = Convert.ToDouble(row[areaCol].ToString());
					tempPrcntOfAreas = (area / totArea) * 100.0;
					tempStr = Utils.FormatDouble(tempPrcntOfAreas, 2);
					row[prcntTotAreaCol] =  Convert.ToDouble(tempStr);

					tempPrcntOfAreas = (area / highestArea) * 100.0;
					tempStr = Utils.FormatDouble(tempPrcntOfAreas, 2);
					row[prcntHighAreaCol] =  Convert.ToDouble(tempStr);
				}
			}
		}

		protected	override	void	EstablishDataTiers()
		{
			mIGetDataAnalyzer = mProviderIST.GetIFDQuantFile();
		}

		protected	override	void	EstablishDepSessionObjects()
		{
		}
		
		/// <summary>
		/// Requires EstablishSetupParams() to have run first, because it casts mISetupParams to
		/// SetupParams. The provider's ISTConnection path is split into folder and file name: a
		/// connection of C:\Runs\a.csv gives RootPath C:\Runs and Filename a.csv, with wildcard
		/// mode turned on.
		/// </summary>
		protected	override	IBSTierSetup	InvokeBSTierSetup()
		{
			StartupFileBrowserDlg fileBrowser;

			string	file;
			FileInfo fileInfo;

			file = mProviderIST.ISTConnection;
			fileInfo = new FileInfo(file);

			//Get the path from FileInfo
			SetupParams		setupParam = (SetupParams)mISetupParams;
			setupParam.RootPath = fileInfo.DirectoryName;
			setupParam.Filename = fileInfo.Name;
			setupParam.WildCardMode = true;

			fileBrowser = new StartupFileBrowserDlg(mISetupParams);
			return (fileBrowser);
		}

		protected	override	ISetupParams EstablishSetupParams()
		{
			mISetupParams = new SetupParams();
			return (mISetupParams);
		}

		protected	override	ISetupParams EstablishSetupParams(Stream stream)
		{
			mISetupParams = null;
			return (mISetupParams);
		}

		protected	override	DataSet	GetData()
		{
			DataSet		dataSet;

			// Same acquisition rules as the single-file session: a new DataSet for AcquireNew or
			// Append, or reuse of mDataSet for Requery or Thaw.
			if(mAcquisitionType == AcquisitionType.AcquireNew ||
				mAcquisitionType == AcquisitionType.Append)
			{
				dataSet = new DataSet();
			}
			else if(
				(mAcquisitionType == AcquisitionType.Requery ||
				mAcquisitionType == AcquisitionType.Thaw) &&
				mDataSet != null)
			{
				dataSet = mDataSet;
			}
			else
			{
				throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
			}


			try
			{
				SetupParams		setupParam = (SetupParams)mISetupParams;
				// An empty FileList is rejected with a BSTierException; files that do not exist
				// are skipped without error.
				int				nFiles = setupParam.FileList.Count;
				if(nFiles > 0)
				{
					IFDQuantExcel		providerExcel = null;
					string				workSheetName;
					int					rowcnt;

					// MergeSamples is forced off until the first file that yields data has been
					// read, so that file always opens a new sample record. After that, the
					// caller's setting applies to the remaining files, and it is restored after
					// the loop.
					bool		keepMerge = setupParam.MergeSamples;
					setupParam.MergeSamples = false;
					foreach(string file in setupParam.FileList)
					{
						if(File.Exists(file)) // if file exists
						{
							// One reader is reused across files by changing its Filename.
							if(providerExcel == null)
							{
								providerExcel = new IFDQuantExcel(file);
							}
							else
								providerExcel.Filename = file;

							// The worksheet read is the one named after the file, without its
							// extension.
							workSheetName = Path.GetFileNameWithoutExtension(file);
							rowcnt = providerExcel.GetRowCount(workSheetName, "$B2:B400");

							// Only sheets with more than one counted row in B2:B400 are read. The
							// count is raised by one and three more rows are added at the end of
							// the range, so a count of 10 reads $A2:L14.
							if (rowcnt > 1)
							{
								rowcnt++;
								providerExcel.GetData(workSheetName,
									"$A2:L"+(rowcnt+3), null);
								providerExcel.GetSessionData(dataSet, mISetupParams);
								setupParam.MergeSamples = keepMerge;
							}
						}
					}
					setupParam.MergeSamples = keepMerge;
				}
				else
				{
					throw new BSTierException("No files selected, Please select files to view");
				}
				// Derived columns are added only after all files are loaded, so each appears once
				// in the merged tables.
				if(dataSet.Tables.Contains("Samples"))
				{
					DataTable		tableSamples = dataSet.Tables["Samples"];
					tableSamples.Columns.Add("HighestAreaCompound", typeof(string));
					tableSamples.Columns.Add("HighestArea", typeof(int));
					tableSamples.Columns.Add("InternalStdCompound", typeof(string));
					tableSamples.Columns.Add("InternalStdConc", typeof(double));
					tableSamples.Columns.Add("CalibType", typeof(string));

					// The SplCalib relation and a Samples-to-CalibStandards foreign key on SplID
					// are set only when some file produced calibration rows.
					if(dataSet.Tables.Contains("CalibStandards"))
					{
						DataTable		tableCalibStandards = dataSet.Tables["CalibStandards"];
						AddRelation(dataSet, "Samples", "SplID", 
							"CalibStandards", "SplID", 
							"SplCalib", false);
						DataColumn		col1 = tableSamples.Columns["SplID"];
						DataColumn		col2 = tableCalibStandards.Columns["SplID"];
						ForeignKeyConstraint calibrationKey = new ForeignKeyConstraint(col1, col2);
						tableCalibStandards.Constraints.Add(calibrationKey);
					}

					if(dataSet.Tables.Contains("Compounds"))
					{
						DataTable		tblCompounds = dataSet.Tables["Compounds"];
						tblCompounds.Columns.Add("PercentOfTotalArea", typeof(double));
						tblCompounds.Columns.Add("PercentOfHighestArea", typeof(double));
						tblCompounds.Columns.Add("ResponseFactor", typeof(float));
						tblCompounds.Columns.Add("ConcSemiQuant", typeof(double));

						// The SplComp relation and the Samples columns added above must exist
						// before CalcPercentAreas runs, because it reaches compounds through that
						// relation and writes those columns. Starting at row 0 covers every
						// sample, including merged ones.
						AddRelation(dataSet, "Samples", "SplID", 
							"Compounds", "SplID", 
							"SplComp", false);

						CalcPercentAreas(dataSet, setupParam, 0);
						DataColumn		col1 = tableSamples.Columns["SplID"];
						DataColumn		col2 = tblCompounds.Columns["SplID"];
						ForeignKeyConstraint compoundsKey = new ForeignKeyConstraint(col1, col2);
						tblCompounds.Constraints.Add(compoundsKey);
					}
				}
			}
			catch(DataTierException e)
			{
				throw new BSTierException("Failed getting Session Data", e);
			}
			// Freshly loaded data counts as unsaved until Save runs.
			mIsSaved = false;
			return (dataSet);
		}

		public override void EstablishProvider(DBConnection dbCon)
		{
			mProviderIST = new ProviderIST();
			mProviderISTAccess = new ProviderISTAccess();
			if (mProviderIST == null)
			{
				throw new BSTierException("Failed to get a valid file provider");
			}
		}

		public override DataSet GetBrowserData()
		{
			return (null);
		}

		public override ProviderType[] GetProviderList()
		{
			ProviderType []	retProvider;

			retProvider = new ProviderType[1];
			retProvider[0] = ProviderType.Db;

			return (retProvider);
		}

		public override bool HasAddinConnectionHandler()
		{
			return false;
		}

		public override void TestConnection()
		{
			IGenPurpose		iGenPurpose;

			iGenPurpose = mProviderIST.GetGenPurpose();
			try
			{
				iGenPurpose.TestConnection();
			}
			catch(DataTierException e)
			{
				throw new BSTierException("Unable to open file - " + mProviderIST.ISTConnection, e);
			}
		}

		public override	object	GetDepSessionObject()
		{
			// Returns the object itself so dependent views can call the IBSTierIST members Save
			// and IsSaved.
			return (this);
		}
		//End generic operations


		// IBSTierIST declarations

		public	void	Save()
		{
			// Sample rows are written before compound rows. AcceptChanges and the saved flag
			// follow only if both writes succeed, so after a failure the DataSet keeps its pending
			// changes and IsSaved stays false.
			try
			{
				IGetData		iDS;
				iDS = mProviderISTAccess.GetSampleSaveSemiQ();
				iDS.GetSessionData(mDataSet, null);
				iDS = mProviderISTAccess.GetCompoundSaveSemiQ();
				iDS.GetSessionData(mDataSet, null);

				mDataSet.AcceptChanges();

				mIsSaved = true;
			}
			catch(DataTierException e)
			{
				throw new BSTierException("Falure saving data to database", e);
			}
		}

		public	DataTable	FindDup(ArrayList Smpl, ArrayList dateTime)
		{
			return null;

		} // Dup
		public	bool	IsSaved()
		{
			return(mIsSaved);
		}
	}
}
