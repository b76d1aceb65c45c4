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
	public class AccessSampleSaveData : MSAccessOLE, IGetData
	{
		/// <summary>
		/// Writes to the Samples table, keyed by SplID.
		/// </summary>
		public AccessSampleSaveData(OleDbConnection connection):base(connection)
		{
			TableName = "Samples";
			PrimaryKey = "SplID";
		}

		////////////////////////////////////////////////////////////
		// Private Methods
		////////////////////////////////////////////////////////////

		#region Private Methods

		private void HandleRowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			// Only inserts that succeeded get their key read back.
			if (e.Status == UpdateStatus.Continue)
			{
				if(e.StatementType == StatementType.Insert)
				{
					// The unboxing cast needs an Int32 result; any other type throws
					// InvalidCastException.
					e.Row[PrimaryKey] = (Int32) mCmdRefresh.ExecuteScalar();
					// Marks the row Unchanged with its new SplID so it is not inserted again.
					e.Row.AcceptChanges();
				}
			}
		}

		#endregion

		public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
		}
	
		/// <summary>
		/// Inserts the Added rows of Samples with the quant columns and writes each new SplID back
		/// into its row. A null data set, no added rows or no Samples table does nothing.
		/// </summary>
		public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			StringBuilder strBuild;
			OleDbCommand insCmd;
			
			OleDbDataAdapter adapter = new OleDbDataAdapter();
			insCmd = new OleDbCommand();

			try
			{
				if(dataSet != null && dataSet.HasChanges(DataRowState.Added))
				{
					strBuild = new StringBuilder("INSERT INTO `Samples` ");
					strBuild.Append(" (`DataFile`, `Operator`, `DataDir`, `InletType`, `AcqDate`, `MethodName`, `VialNum`, `SampleName`, `Comment`, `Calibration`, `CalibDate`, `CalibType`) ");
					strBuild.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

					insCmd = new OleDbCommand(strBuild.ToString(), this.Connection);
					insCmd.CommandType = CommandType.Text;
					insCmd.UpdatedRowSource = UpdateRowSource.None;
								
					// Twelve positional parameters in the same order as the INSERT column list;
					// the names are not used for binding.
					insCmd.Parameters.Add(new OleDbParameter("@DataFileCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "DataFile", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@OperatorCurrent", OleDbType.VarWChar, 50, ParameterDirection.Input, true, 0, 0, "Operator", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@DataDirCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "DataDir", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@InletTypeCurrent", OleDbType.VarWChar, 50, ParameterDirection.Input, true, 0, 0, "InletType", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@AcqDateCurrent", OleDbType.Date, 8, ParameterDirection.Input, true, 0, 0, "AcqDate", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@MethodNameCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "MethodName", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@VialNumCurrent", OleDbType.VarWChar, 20, ParameterDirection.Input, true, 0, 0, "VialNum", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@SampleNameCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "SampleName", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@CommentCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "Comment", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@CalibrationCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "Calibration", DataRowVersion.Current, null));
					// CalibDate is sent as text, not as a date. CalibType comes from the row, and
					// AccessSample reads only rows where it is 'Quant'.
					insCmd.Parameters.Add(new OleDbParameter("@CalibDateCurrent", OleDbType.VarWChar, 50, ParameterDirection.Input, true, 0, 0, "CalibDate", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@CalibTypeCurrent", OleDbType.VarWChar, 20, ParameterDirection.Input, true, 0, 0, "CalibType", DataRowVersion.Current, null));

					adapter.InsertCommand = insCmd;

					if (dataSet.Tables.Contains(TableName))
					{	
						// Must exist before UpdateTableRows because the RowUpdated handler reads
						// it.
						mCmdRefresh = new OleDbCommand("SELECT @@IDENTITY", this.Connection);

						// The handler runs after each row is sent, so the new key is read before
						// the next insert changes @@IDENTITY.
						adapter.RowUpdated += new OleDbRowUpdatedEventHandler(HandleRowUpdated);

						UpdateTableRows(adapter, dataSet.Tables[TableName]);
						
						// Not reached if the update throws; the adapter is local, so the handler
						// goes with it.
						adapter.RowUpdated -= new OleDbRowUpdatedEventHandler(HandleRowUpdated);
					}
				}
			} 
			catch(DataTierConcurrencyException e)
			{
				// Caught before DataTierException so concurrency failures keep their own type.
				throw new DataTierConcurrencyException("Concurrency error saving Samples", e);
			}
			catch(DataTierException e)
			{
				throw new DataTierException("Failed Saving Samples", e);
			}
			catch(SystemException e)
			{
				// Other system errors, such as OLE DB errors, are wrapped so callers only ever see
				// DataTierException types.
				throw new DataTierException("Failed Saving Samples", e);
			}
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
		
			return ret;
		}

		private OleDbCommand mCmdRefresh;
	}
}
