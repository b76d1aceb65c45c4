/*
 * Inserts newly added calibration-standard rows from a DataSet's CalibStandards table into the
 * Access table of the same name, using an OleDb data adapter. GetSessionData builds a positional
 * INSERT and creates the SELECT @@IDENTITY command kept in mCmdRefresh. It then hands the adapter
 * to the base class's UpdateTableRows. HandleRowUpdated reads that command to copy each new key
 * into its row, so it relies on mCmdRefresh being set first. The browse, delete and validate
 * members do no work.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;
using Sherpa.DataTierInterface;
using Sherpa.BSTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	/// <summary>
	/// Saves calibration standard rows.
	/// </summary>
	public class AccessCalibSaveData : MSAccessOLE, IGetData
	{
		/// <summary>
		/// Created in GetSessionData just before rows are written; it returns the last identity
		/// value generated on this connection.
		/// </summary>
		private OleDbCommand mCmdRefresh;

		//
		// Constructors
		//

		public AccessCalibSaveData(OleDbConnection connection) : base(connection)
		{
			base.TableName = "CalibStandards";
			base.PrimaryKey = "CalibStdID";
		}

		//
		// Private/protected methods
		//

		private void HandleRowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			// Acts only on inserts the adapter reports as successful; rows from updates, deletes
			// or failed statements are left as they are.
			if ((e.Status == UpdateStatus.Continue) && (e.StatementType == StatementType.Insert))
			{
				e.Row[base.PrimaryKey] = (int)mCmdRefresh.ExecuteScalar();
				// Marks the row Unchanged so the newly written key is not itself seen as a pending
				// change.
				e.Row.AcceptChanges();
			}
		}

        //
        //  Calibration standard data operations
        //

        public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
        }

        public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			// Setup insert command to save calibration standard data
            StringBuilder sqlSelect = new StringBuilder("INSERT INTO `CalibStandards` (`SplID`, `CalibRepConc`, `CalibFile`) VALUES (?, ?, ?)");

			OleDbCommand insertCmd = new OleDbCommand(sqlSelect.ToString(), base.Connection);

            insertCmd.CommandType = System.Data.CommandType.Text;
            insertCmd.UpdatedRowSource = System.Data.UpdateRowSource.None;
            // OleDb binds the ? markers by position, so these three parameters must stay in the
            // same order as the columns in the INSERT; each takes the Current value of the named
            // DataRow column.
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@SplIDCurrent", System.Data.OleDb.OleDbType.Integer, 4, System.Data.ParameterDirection.Input, true, ((byte)(10)), ((byte)(0)), "SplID", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@CalibRepConcCurrent", System.Data.OleDb.OleDbType.VarWChar, 50, System.Data.ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), "CalibRepConc", System.Data.DataRowVersion.Current, null));
            insertCmd.Parameters.Add(new System.Data.OleDb.OleDbParameter("@CalibFileCurrent", System.Data.OleDb.OleDbType.VarWChar, 255, System.Data.ParameterDirection.Input, true, ((byte)(0)), ((byte)(0)), "CalibFile", System.Data.DataRowVersion.Current, null));

			OleDbDataAdapter da = new OleDbDataAdapter();

			// Assign commands to adapter
			da.InsertCommand = insertCmd;

			try
			{
				// Nothing is written when the DataSet is null, holds no Added rows, or lacks a
				// CalibStandards table.
				if ((dataSet != null) && (dataSet.HasChanges(DataRowState.Added)))
				{
					if (dataSet.Tables.Contains(base.TableName))
					{
						// Do inserts
						mCmdRefresh = new OleDbCommand("SELECT @@IDENTITY", base.Connection);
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
