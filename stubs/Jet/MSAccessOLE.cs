// Stand-in for the host framework's MS Access data-tier classes (Topos.TPDataTier: MSAccessOLE,
// ProviderAccess, GenPurposeAccess). Their signatures carry OleDb types, so this file is compiled into
// the add-in's assembly beside the OLE DB stand-in.
using System;
using System.Data;
using System.Data.OleDb;
using Sherpa.DataTierInterface;

namespace Topos.TPDataTier
{
	/// <summary>Base of the add-in's Access tables: loads and saves one table over a connection.</summary>
	public class MSAccessOLE
	{
		private OleDbConnection mConnection;

		public MSAccessOLE(OleDbConnection connection) { mConnection = connection; }

		public string TableName { get; set; }
		public string PrimaryKey { get; set; }
		public bool RestrictConnectionErrorMsg { get; set; }
		public OleDbConnection Connection { get { return mConnection; } }

		public void OpenConnection()
		{
			if (mConnection.State != ConnectionState.Open)
				mConnection.Open();
		}

		protected void LoadDataSet(DataSet dataSet, OleDbCommand command)
		{
			try
			{
				OpenConnection();
				new OleDbDataAdapter(command).Fill(dataSet, TableName);
			}
			catch (OleDbException e)
			{
				throw new DataTierException("Failed loading " + TableName, e);
			}
			finally
			{
				mConnection.Close();
			}
		}

		protected void UpdateTableRows(OleDbDataAdapter adapter, DataTable table)
		{
			try
			{
				OpenConnection();
				adapter.Update(table);
			}
			catch (DBConcurrencyException e)
			{
				throw new DataTierConcurrencyException("Concurrency error updating " + TableName, e);
			}
			catch (OleDbException e)
			{
				throw new DataTierException("Failed updating " + TableName, e);
			}
			finally
			{
				mConnection.Close();
			}
		}
	}

	/// <summary>A provider whose connection is an Access database, made from the host's connection string.</summary>
	public class ProviderAccess : Provider
	{
		private OleDbConnection mConnection;

		public OleDbConnection Connection
		{
			get
			{
				if (mConnection == null && ConnectionString != null)
					mConnection = new OleDbConnection(ConnectionString);
				return mConnection;
			}
		}
	}

	public class GenPurposeAccess : IGenPurpose
	{
		private OleDbConnection mConnection;

		public GenPurposeAccess(OleDbConnection connection) { mConnection = connection; }

		public bool RestrictConnectionErrorMsg { get; set; }

		public void TestConnection()
		{
			try
			{
				mConnection.Open();
			}
			catch (OleDbException e)
			{
				throw new DataTierException("Unable to open database - " + mConnection.DataSource, e);
			}
			finally
			{
				mConnection.Close();
			}
		}
	}
}
