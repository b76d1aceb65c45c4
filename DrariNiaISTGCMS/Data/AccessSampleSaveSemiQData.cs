using System;
using System.Text;
using System.Data;
using System.Data.OleDb;

using Topos.Utility;
using Topos.TPDataTier;

using Sherpa.DataTierInterface;							//For DataTier components
using Sherpa.BSTierInterface;							//For BSTier components

namespace PelveVex.Data
{
	/// <summary>
	/// Summary description for AccessSample.
	/// </summary>
	public class AccessSampleSaveSemiQData : MSAccessOLE, IGetData
	{
		/// <summary>
		/// Writes semi-quant samples to the same Samples table that the quant saver uses.
		/// </summary>
		public AccessSampleSaveSemiQData(OleDbConnection connection):base(connection)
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
			// Only successful inserts are handled.
			if (e.Status == UpdateStatus.Continue)
			{
				if(e.StatementType == StatementType.Insert)
				{
					// The unboxing cast needs an Int32 result from @@IDENTITY; any other type
					// throws.
					e.Row[PrimaryKey] = (Int32) mCmdRefresh.ExecuteScalar();
					// Marks the row Unchanged with its new SplID so it is not sent again.
					e.Row.AcceptChanges();
				}
			}
		}

		#endregion
		
		#region Public Methods
		
		public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
			//'Place holder

		}

		/// <summary>
		/// Inserts semi-quant sample rows. It writes no data file, method or calibration columns,
		/// and adds highest-area and internal-standard columns. A null data set, no added rows or
		/// no Samples table does nothing.
		/// </summary>
		public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			StringBuilder accessString;
			OleDbCommand insCmd;
			
			OleDbDataAdapter adapter = new OleDbDataAdapter();
			insCmd = new OleDbCommand();

			try
			{
				if(dataSet != null && dataSet.HasChanges(DataRowState.Added))
				{					
					accessString = new StringBuilder("INSERT INTO `Samples` ");
					accessString.Append(" (`AcqDate`, `SampleName`, `Operator`, `Comment`, `HighestAreaCompound`, `HighestArea`, `InternalStdCompound`, `InternalStdConc`, `CalibType`) ");
					accessString.Append(" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)");
					
					insCmd = new OleDbCommand(accessString.ToString(), this.Connection);
					insCmd.CommandType = CommandType.Text;
					insCmd.UpdatedRowSource = UpdateRowSource.None;
					
					// Nine positional parameters; the order must match the INSERT column list
					// exactly.
					insCmd.Parameters.Add(new OleDbParameter("@AcqDateCurrent", OleDbType.Date, 8, ParameterDirection.Input, true, 0, 0, "AcqDate", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@SampleNameCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "SampleName", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@OperatorCurrent", OleDbType.VarWChar, 50, ParameterDirection.Input, true, 0, 0, "Operator", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@CommentCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "Comment", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@HighestAreaCompoundCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "HighestAreaCompound", DataRowVersion.Current, null));
					// HighestArea is sent as an Integer and InternalStdConc as a Single.
					insCmd.Parameters.Add(new OleDbParameter("@HighestAreaCurrent", OleDbType.Integer, 4, ParameterDirection.Input, true, 10, 0, "HighestArea", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@InternalStdCompoundCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, 0, 0, "InternalStdCompound", DataRowVersion.Current, null));
					insCmd.Parameters.Add(new OleDbParameter("@InternalStdConcCurrent", OleDbType.Single, 4, ParameterDirection.Input, true, 7, 0, "InternalStdConc", DataRowVersion.Current, null));
					// CalibType is taken from the row. AccessSample lists only rows where it is
					// 'Quant'.
					insCmd.Parameters.Add(new OleDbParameter("@CalibTypeCurrent", OleDbType.VarWChar, 20, ParameterDirection.Input, true, 0, 0, "CalibType", DataRowVersion.Current, null));
					
					adapter.InsertCommand = insCmd;
					
					if (dataSet.Tables.Contains(TableName))
					{
						// Created before the update because the handler reads it for each inserted
						// row.
						mCmdRefresh = new OleDbCommand("SELECT @@IDENTITY", this.Connection);
						
						// Reading the key inside the handler gets each row's identity before the
						// next insert replaces it.
						adapter.RowUpdated += new OleDbRowUpdatedEventHandler(HandleRowUpdated);
						
						UpdateTableRows(adapter, dataSet.Tables[TableName]);
						
						// Not reached if the update throws; the adapter is local to this call.
						adapter.RowUpdated -= new OleDbRowUpdatedEventHandler(HandleRowUpdated);
					}
				}
			} 
			catch(DataTierConcurrencyException e)
			{
				// Caught first so concurrency failures keep their own type.
				throw new DataTierConcurrencyException("Concurrency error saving Samples", e);
			}
			catch(DataTierException e)
			{
				throw new DataTierException("Failed Saving Samples", e);
			}
			catch(SystemException e)
			{
				// Wraps other system errors, such as OLE DB errors, so callers only see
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
		
			// Always returns false.
			return ret;
		}
	
		#endregion

		private OleDbCommand mCmdRefresh;
	}
}
