using System;
using System.Data;
using System.Data.OleDb;
using System.Text;

using Sherpa.DataTierInterface;							//For DataTier components
using Sherpa.BSTierInterface;							//For BSTier components

using Topos.TPDataTier;

namespace PelveVex.Data
{
	/// <summary>
	/// Summary description for AccessSample.
	/// </summary>
	public class AccessSample : MSAccessOLE, IGetData
	{
		public AccessSample(OleDbConnection connection):base(connection)
		{
			TableName = "Samples";
			PrimaryKey = "SplID";
		}

		////////////////////////////////////////////////////////////
		// Private Methods
		////////////////////////////////////////////////////////////

		#region Private Methods
		
		private void GetSessionDataManual(DataSet dataSet, SampleBrowserParam smplBrwParam)
		{
			// Loads the Quant samples whose SplID is in the list, ordered by SplID. It is only
			// called with at least one ID.
			int cnt;
			
			StringBuilder strBuild;
			OleDbCommand  selCmd;

			StringBuilder whereStrBld = new StringBuilder();

			//Making use of the sampleIDs provided to construct Where clause
			whereStrBld.Append("WHERE S.SplID IN (");

			cnt = smplBrwParam.SampleIDs.Count;

			if (cnt > 0)
			{
				whereStrBld.Append(smplBrwParam.SampleIDs[0]); //Initializing first entry.
				for (int index = 1;index<cnt;index++) 
				{
					whereStrBld.Append(",");
					whereStrBld.Append(smplBrwParam.SampleIDs[index]); 
				}
			}
			whereStrBld.Append(")");

			String  whereString = whereStrBld.ToString();

			strBuild = new StringBuilder("SELECT SampleName, AcqDate, Operator, Comment, MethodName, InletType, VialNum, Calibration, CalibDate, DataFile, DataDir, SplID");
			strBuild.Append(" FROM Samples S ");
			strBuild.Append(whereString);
			// Returns only rows saved with CalibType 'Quant'; semi-quant samples in the same table
			// are left out.
			strBuild.Append(" AND S.CalibType = 'Quant'");
			strBuild.Append(" ORDER BY S.SplID");

			selCmd = new OleDbCommand(strBuild.ToString(), Connection);

			try
			{
				LoadDataSet(dataSet, selCmd);
			} 
			catch(DataTierException e)
			{
				throw new DataTierException("Failed Loading Sample Data", e);
			}
		}

		#endregion
		
		/// <summary>
		/// Loads Quant samples acquired between StartDate and EndDate, both ends included. They can
		/// be limited to listed methods and operators and are ordered by SplID. Throws
		/// InvalidCastException for anything other than a SampleBrowserParam.
		/// </summary>
		public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
			//Create connectiong string, run the sql statement, fill the relative data set.

			StringBuilder strBuild;
			OleDbCommand  selCmd;

			SampleBrowserParam smplBrwParam = (SampleBrowserParam) brParam;

			strBuild = new StringBuilder("SELECT SampleName, AcqDate, Operator, Comment, MethodName, InletType, VialNum, Calibration, CalibDate, DataFile, DataDir, SplID");
			strBuild.Append(" FROM Samples");
			strBuild.Append(" WHERE Samples.AcqDate >= @StartDate and Samples.AcqDate <= @EndDate");
			strBuild.Append(" AND Samples.CalibType = 'Quant'");
	
			// A null or empty list means no method filter. Two methods give "AND (MethodName =
			// @Method0 OR MethodName = @Method1)".
			if (smplBrwParam.MethodList != null && smplBrwParam.MethodList.Count > 0)
			{
				strBuild.Append(" AND (");
				strBuild.Append("MethodName = @Method0");
				for (int index=1; index<smplBrwParam.MethodList.Count; index++)
				{
					strBuild.Append(" OR MethodName = @Method");
					strBuild.Append(index);
				}
				strBuild.Append(")");
			}

			// Operators are ORed within the group, and the group is ANDed with the date and method
			// filters.
			if (smplBrwParam.UserList != null && smplBrwParam.UserList.Count > 0)
			{
				strBuild.Append(" AND (");
				strBuild.Append("Operator = @User0");
				for (int index=1; index<smplBrwParam.UserList.Count; index++)
				{
					strBuild.Append(" OR Operator = @User");
					strBuild.Append(index);
				}
				strBuild.Append(")");
			}

			strBuild.Append(" ORDER BY SplID");

			// OLE DB binds these by position, not by name, so the parameters must be added in the
			// order they appear: dates, then methods, then users.
			selCmd = new OleDbCommand(strBuild.ToString(), Connection);

			selCmd.Parameters.Add("@StartDate", OleDbType.Date, 8).Value = smplBrwParam.StartDate;
			selCmd.Parameters.Add("@EndDate", OleDbType.Date, 8).Value = smplBrwParam.EndDate;

			if (smplBrwParam.MethodList != null)
			{
				// Convert.ToString makes each list entry bind as text.
				for (int index=0; index<smplBrwParam.MethodList.Count; index++)
					selCmd.Parameters.Add("@Method" + index, OleDbType.VarWChar).Value = Convert.ToString(smplBrwParam.MethodList[index]);
			}

			if (smplBrwParam.UserList != null)
			{
				for (int index=0; index<smplBrwParam.UserList.Count; index++)
					selCmd.Parameters.Add("@User" + index, OleDbType.VarWChar).Value = Convert.ToString(smplBrwParam.UserList[index]);
			}

			try
			{
				LoadDataSet(dataSet, selCmd);
			} 
			catch(DataTierException e)
			{
				throw new DataTierException("Failed Loading Sample Data", e);
			}
		}
	
		public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{			
			SampleBrowserParam smplBrwParam = (SampleBrowserParam) brParam;

			// Explicit IDs take precedence over the date, method and user filters.
			if (smplBrwParam.SampleIDs.Count > 0)
				GetSessionDataManual(dataSet, smplBrwParam);
			else
				GetBrowserData(dataSet, brParam);
		}

		/// <summary>
		/// Function to delete all the Browser Data. 
		/// </summary>
		/// <param name="dataSet">Dataset from where the browser information is to be deleted.</param>
		/// <param name="brParam">Parameters including the Index of the table, LoadId and the current folder opened in the browser</param>
		public void DeleteBrowser(DataSet dataSet, ISetupParams brParam)
		{
			/* place holder */
		}
		
		/// <summary>
		/// Function to delete all the Maintenance Data. 
		/// </summary>
		/// <param name="dataSet">Dataset to delete from data base</param>
		/// <param name="brParam">Contains the IDs of the Entry</param>
		public void DeleteData(DataSet dataSet, ISetupParams brParam)
		{
			/* place holder */
		}

		/// <summary>
		/// Function to validate Maintenance Entries. 
		/// </summary>
		/// <param name="RecordId">Id of the record to be validated</param>
		/// <returns>Succeeds of Fails indication</returns>
		public bool ValidateData(int RecordId)
		{	
			
			/* Placeholder - data validation will be the responsibility of the 
			the Reader, this DataTier should solely hold new data */

			bool ret = false;    //fails
		
			// Always returns false.
			return ret;
		}
	}
}
