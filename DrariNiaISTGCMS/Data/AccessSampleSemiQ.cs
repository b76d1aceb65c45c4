/*
 * Loads rows from the Access Samples table into a DataSet for semi-quant browsing and sessions.
 * GetSessionData picks one of two queries from the SampleBrowserParam it receives. When sample IDs
 * are listed it selects exactly those rows. Otherwise it runs the browser query by
 * acquisition-date range, the SemiQuant calibration type and an optional operator list. Both
 * queries return the same columns, with AcqDate renamed StorageDate, and both load through the
 * base class's LoadDataSet. The delete and validate members do no work.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	public class AccessSampleSemiQ : MSAccessOLE, IGetData
	{
		//
		// Constructors
		//

		public AccessSampleSemiQ(OleDbConnection connection) : base(connection)
		{
			base.TableName  = "Samples";
			base.PrimaryKey = "SplID";
		}

        //
        //  Sample data operations
        //

		private void GetSessionDataManual(DataSet dataSet, SampleBrowserParam smplBrwParam)
		{
			int count;

			#region Construct SQL string

			//  where clause to get currently specified injections
			StringBuilder sqlWhereClause = new StringBuilder();
			// For three IDs this builds "WHERE S.SplID IN (@SplID0,@SplID1,@SplID2)".
			sqlWhereClause.Append("WHERE S.SplID IN (");
			count = smplBrwParam.SampleIDs.Count;
			// An empty ID list would leave "IN ()"; GetSessionData only calls this method when the
			// list has entries.
			if (count > 0)
			{
				sqlWhereClause.Append("@SplID0");
				for (int i = 1; i < count; i++)
				{
					sqlWhereClause.Append(",");
					sqlWhereClause.Append("@SplID" + i);
				}
			}
			sqlWhereClause.Append(")");

			string sqlWhere = sqlWhereClause.ToString();

			// Setup select command to get sample data
            StringBuilder sqlSelect = new StringBuilder("SELECT `SplID`, `AcqDate` AS [StorageDate], `SampleName`, `Operator`, `Comment`, `HighestAreaCompound`, `HighestArea`, `InternalStdCompound`, `InternalStdConc` FROM Samples S ");
			sqlSelect.Append(sqlWhere);
			sqlSelect.Append(" ORDER BY S.SplID");

			#endregion Construct SQL string

			OleDbCommand selectCommand = new OleDbCommand(sqlSelect.ToString(), base.Connection);
			// Parameters are added in the same order as their placeholders appear, each ID
			// converted to Int32; a non-numeric ID makes Convert throw before any query runs.
			for (int i = 0; i < count; i++)
			{
				selectCommand.Parameters.Add("@SplID" + i, OleDbType.Integer).Value = Convert.ToInt32(smplBrwParam.SampleIDs[i]);
			}
			try
			{
				base.LoadDataSet(dataSet, selectCommand);
			}
			catch (DataTierException ex)
			{
				throw new DataTierException("Failed Loading Sample Data", ex);
			}
		}

        public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
			// Setup select command to get sample data
            StringBuilder sqlSelect = new StringBuilder("SELECT `SplID`, `AcqDate` AS [StorageDate], `SampleName`, `Operator`, `Comment`, `HighestAreaCompound`, `HighestArea`, `InternalStdCompound`, `InternalStdConc` FROM Samples");
            // Both date bounds are inclusive.
            sqlSelect.Append(" WHERE Samples.AcqDate >= @StartDate and Samples.AcqDate <= @EndDate");
            sqlSelect.Append(" AND Samples.CalibType = 'SemiQuant'");
            // The cast throws InvalidCastException for any other ISetupParams type.
            SampleBrowserParam smplBrParam = (SampleBrowserParam)brParam;
            // With two users this appends " AND (Operator = @Operator0 OR Operator = @Operator1)";
            // a null or empty list adds no operator filter.
            if (smplBrParam.UserList != null && smplBrParam.UserList.Count > 0)
            {
                sqlSelect.Append(" AND (");
                sqlSelect.Append("Operator = @Operator0");

                for (int i = 1; i < smplBrParam.UserList.Count; i++)
                {
                    sqlSelect.Append(" OR Operator = @Operator" + i);
                }

                sqlSelect.Append(")");
            }
			sqlSelect.Append(" ORDER BY SplID");

			OleDbCommand selectCommand = new OleDbCommand(sqlSelect.ToString(), base.Connection);
            selectCommand.Parameters.Add("@StartDate", OleDbType.Date, 8).Value = smplBrParam.StartDate;
            selectCommand.Parameters.Add("@EndDate", OleDbType.Date, 8).Value = smplBrParam.EndDate;
            // Operator values are bound after the two dates, matching where their placeholders sit
            // in the SQL text.
            if (smplBrParam.UserList != null)
            {
                for (int i = 0; i < smplBrParam.UserList.Count; i++)
                {
                    selectCommand.Parameters.AddWithValue("@Operator" + i, Convert.ToString(smplBrParam.UserList[i]));
                }
            }
			try
			{
				base.LoadDataSet(dataSet, selectCommand);
			}
			catch (DataTierException ex)
			{
				throw new DataTierException("Failed Loading Sample Data", ex);
			}
		}

		public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
            // Setup for Inclusive or Manual selection
			SampleBrowserParam smplBrwParam = (SampleBrowserParam)brParam;

			// The manual branch filters by ID alone, with no date or CalibType condition.
			if (smplBrwParam.SampleIDs.Count > 0)
			{
				// Manual
				GetSessionDataManual(dataSet, smplBrwParam);
			}
			else
			{
				// Inclusive
				GetBrowserData(dataSet, brParam);
			}
		}

        public void DeleteBrowser(DataSet dataSet, ISetupParams brParam)
        {
        }

        public void DeleteData(DataSet dataSet, ISetupParams brParam)
		{
        }

        public bool ValidateData(int RecordId)
        {
            // Returns false for every RecordId.
            bool valid = false;

            return(valid);
        }
        
    }
}
