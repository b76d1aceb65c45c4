/*
 * Writes newly added semi-quant compound rows from a DataSet's Compounds table into the Access
 * Compounds table. GetSessionData builds an eight-column positional INSERT and sets up mCmdRefresh
 * to fetch the generated key. It then passes the adapter to the base class's UpdateTableRows,
 * which writes the Added rows. HandleRowUpdated copies each new CompID back into its row using
 * mCmdRefresh, so that command must exist before any insert completes. The remaining interface
 * members return nothing or false.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	/// <summary>
	/// Saves semi-quant compound rows.
	/// </summary>
	public class AccessCompoundSaveDataSemiQ : MSAccessOLE, IGetData
	{
		private OleDbCommand mCmdRefresh;

		//
		// Constructors
		//

		public AccessCompoundSaveDataSemiQ(OleDbConnection connection) : base(connection)
		{
			base.TableName = "Compounds";
			base.PrimaryKey = "CompID";
		}

		//
		// Private/protected methods
		//

		private void HandleRowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			// Only successful inserts are handled; any other statement type or status leaves the
			// row untouched.
			if ((e.Status == UpdateStatus.Continue) && (e.StatementType == StatementType.Insert))
			{
				// The identity is read right after the insert, on the same connection, and stored
				// as the row's CompID.
				e.Row[base.PrimaryKey] = (int)mCmdRefresh.ExecuteScalar();
				// Clears the row's pending state so the key just written is not treated as a
				// further change.
				e.Row.AcceptChanges();
			}
		}

        //
        //  Compound data operations
        //

        public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
        }

        public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			// Setup insert command to save compound data
            StringBuilder sqlSelect = new StringBuilder("INSERT INTO `Compounds` (`SplID`, `Compound`, `Area`, `RetTime`, `PercentOfTotalArea`, `PercentOfHighestArea`, `ResponseFactor`, `ConcSemiQuant`) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");

			OleDbCommand insertCmd = new OleDbCommand(sqlSelect.ToString(), base.Connection);

            insertCmd.CommandType = System.Data.CommandType.Text;
            // None stops the adapter from copying any output of the INSERT back into the row; the
            // key arrives through HandleRowUpdated instead.
            insertCmd.UpdatedRowSource = System.Data.UpdateRowSource.None;
            // The ? markers are bound by position, so these eight parameters must keep the column
            // order of the INSERT: SplID, Compound, Area, RetTime, then the two percentages,
            // ResponseFactor and ConcSemiQuant.
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@SplIDCurrent", System.Data.OleDb.OleDbType.Integer, 4, System.Data.ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), "SplID", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@CompoundCurrent", System.Data.OleDb.OleDbType.VarWChar, 255, System.Data.ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), "Compound", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@AreaCurrent", System.Data.OleDb.OleDbType.Integer, 4, System.Data.ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), "Area", System.Data.DataRowVersion.Current, null));
            // RetTime and the four values after it are sent as single-precision floats, while
            // SplID and Area go as 4-byte integers.
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@RetTimeCurrent", System.Data.OleDb.OleDbType.Single, 4, System.Data.ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), "RetTime", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@PercentOfTotalAreaCurrent", System.Data.OleDb.OleDbType.Single, 4, System.Data.ParameterDirection.Input, true, ((byte)(7)), ((byte)(0)), "PercentOfTotalArea", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@PercentOfHighestAreaCurrent", System.Data.OleDb.OleDbType.Single, 4, System.Data.ParameterDirection.Input, true, ((byte)(7)), ((byte)(0)), "PercentOfHighestArea", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@ResponseFactorCurrent", System.Data.OleDb.OleDbType.Single, 4, System.Data.ParameterDirection.Input, true, ((byte)(7)), ((byte)(0)), "ResponseFactor", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@ConcSemiQuantCurrent", System.Data.OleDb.OleDbType.Single, 4, System.Data.ParameterDirection.Input, true, ((byte)(7)), ((byte)(0)), "ConcSemiQuant", System.Data.DataRowVersion.Current, null));

			OleDbDataAdapter da = new OleDbDataAdapter();

			// Assign commands to adapter
			da.InsertCommand = insertCmd;

			try
			{
				// The method writes nothing when the DataSet is null, has no Added rows, or has no
				// Compounds table.
				if ((dataSet != null) && (dataSet.HasChanges(DataRowState.Added)))
				{
					if (dataSet.Tables.Contains(base.TableName))
					{
						// Do inserts
						mCmdRefresh = new OleDbCommand("SELECT @@IDENTITY", base.Connection);
						// The base class drives the adapter's inserts over the Compounds table;
						// rows in other states are not sent, because only an InsertCommand is set.
						base.UpdateTableRows(da, dataSet.Tables[base.TableName]);

					}
				}
			}
			catch (DataTierConcurrencyException ex)
			{
				throw new DataTierConcurrencyException("Concurrency error saving Samples", ex);
			}
			catch (DataTierException ex)
			{
				throw new DataTierException("Failed Saving Samples", ex);
			}
		}

        public void DeleteBrowser(DataSet dataSet, ISetupParams brParam)
        {
        }

        public void DeleteData(DataSet dataSet, ISetupParams brParam)
		{
        }

        /// <summary>
        /// Returns false for every RecordId.
        /// </summary>
        public bool ValidateData(int RecordId)
        {
            bool valid = false;

            return(valid);
        }
    }
}
