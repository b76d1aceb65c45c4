/*
 * Saves newly added compound rows from a DataSet into the Compounds table of an Access database
 * over OLE DB. GetSessionData builds a positional INSERT command and the identity query, then
 * hands the adapter and the Compounds table to UpdateTableRows. HandleRowUpdated copies the key
 * that the database generated back into each inserted row. Nothing is sent unless the DataSet
 * holds added rows, and the browse and delete entry points do nothing.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;

using Sherpa.BSTierInterface;

using Topos.TPDataTier;

namespace PelveVex.Data
{
	/// <summary>
	/// Implements data access functions for compounds stored on a Microsoft Access database.
	/// </summary>
	public class AccessCompoundSaveData : MSAccessOLE, Sherpa.DataTierInterface.IGetData
	{
		/// <summary>
		/// Query for the last identity value generated on the connection; GetSessionData creates it
		/// before the table update, and HandleRowUpdated needs it to exist by the time any insert
		/// completes.
		/// </summary>
		private OleDbCommand mCmdRefresh;
		
		public AccessCompoundSaveData(OleDbConnection connection): base(connection)
		{
			// TableName picks which DataSet table GetSessionData saves, and PrimaryKey names the
			// column that receives the generated key.
			TableName = "Compounds";
			PrimaryKey = "CompID";
		}

		#region OleDbDataAdapter update handling ----------------------------

		private void HandleRowUpdated(object sender, OleDbRowUpdatedEventArgs e)
		{
			// Only successful inserts are handled; failed rows and other statement types are left
			// as they are.
			if (e.Status == UpdateStatus.Continue  &&  e.StatementType == StatementType.Insert)
			{
				// SELECT @@IDENTITY returns the key generated on this connection, so it has to run
				// right after the insert and on the same connection.
				e.Row [PrimaryKey] = (int)mCmdRefresh.ExecuteScalar();
				// Accepting the change marks the row Unchanged, so the key written here is not
				// treated as a pending edit.
				e.Row.AcceptChanges();
			}
		}

		#endregion	// OleDbDataAdapter update handling

		#region Standard BST data interface methods ------------------------
		
		public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
		}
		
		public void GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			#region local variables

			StringBuilder	sb;
			OleDbCommand	cmd;
			OleDbDataAdapter	da = new OleDbDataAdapter ();

			cmd = new OleDbCommand();

			#endregion local variables

            try
            {
				/* Process pending additions */
				if (dataSet != null  &&  dataSet.HasChanges(DataRowState.Added))
				{
					#region create INSERT command

					// OLE DB binds ? placeholders by position, so the parameters below must be
					// added in exactly this column order.
					sb = new StringBuilder("INSERT INTO `Compounds` (`SplID`, `Compound`, `Area`, `RetTime`, `Concentration`) VALUES (?, ?, ?, ?, ?)");

					cmd = new OleDbCommand(sb.ToString(), Connection);
				
					cmd.CommandType = CommandType.Text;
					// The insert maps nothing back into the row; the new key is fetched separately
					// by HandleRowUpdated.
					cmd.UpdatedRowSource = UpdateRowSource.None;

					// Each parameter takes the Current version of its named source column from the
					// row being inserted.
					cmd.Parameters.Add (new OleDbParameter("@SplIDCurrent", OleDbType.Integer, 4, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), "SplID", DataRowVersion.Current, null));
					cmd.Parameters.Add (new OleDbParameter("@CompoundCurrent", OleDbType.VarWChar, 255, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), "Compound", DataRowVersion.Current, null));
					cmd.Parameters.Add (new OleDbParameter("@AreaCurrent", OleDbType.Integer, 4, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), "Area", DataRowVersion.Current, null));
					cmd.Parameters.Add (new OleDbParameter("@RetTimeCurrent", OleDbType.Single, 4, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), "RetTime", DataRowVersion.Current, null));
					cmd.Parameters.Add (new OleDbParameter("@ConcentrationCurrent", OleDbType.Single, 4, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), "Concentration", DataRowVersion.Current, null));

					da.InsertCommand = cmd;

					#endregion create INSERT command

					#region update table

					// If the DataSet has no Compounds table, nothing is written and no error is
					// raised.
					if (dataSet.Tables.Contains(TableName))
					{
						mCmdRefresh = new OleDbCommand ("SELECT @@IDENTITY", Connection);

						UpdateTableRows (da, dataSet.Tables[TableName]);
					}

					#endregion	// update table
				}
			}
			catch (DataTierConcurrencyException ex)
			{
				// Both handlers rewrap the error in the same exception type with a save-failure
				// message and keep the original as the inner exception.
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
		
		#endregion Standard BST data interface methods
		#region Miscellaneous functions

		public bool ValidateData(int RecordId)
		{
			bool OK = false;
			
			/* No Constraints */

			return OK;
		}
		
		#endregion Miscellaneous functions
	}			// class AccessCompoundSaveData

}	// namespace PelveVex.Data
