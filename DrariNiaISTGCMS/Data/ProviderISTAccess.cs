/*
 * Factory for the Access data-tier objects used by this module. The save, create and
 * duplicate-check getters each open a new OleDbConnection on a fixed Jet 4.0 database file. The
 * read getters and GetGenPurpose reuse the inherited Connection and return null when it is not
 * set. Every returned object gets RestrictConnectionErrorMsg copied from the inherited
 * IsCriticalEncryption flag.
 */
using System;
using System.Data.OleDb;
using Sherpa.DataTierInterface;
using Topos.TPDataTier;
using Topos.ToposExceptions;
namespace PelveVex.Data
{
    public class ProviderISTAccess : ProviderAccess
    {
		/// <summary>
		/// Overwritten by each getter, so it holds only the most recently created object; callers
		/// rely on the return value.
		/// </summary>
		private IGetData	iGetData;

        public	ProviderISTAccess()
		{
		}
 
		/// <summary>
		/// Returns a MakeDatabaseAccess, whose GetSessionData issues one CREATE TABLE per DataTable
		/// of the DataSet it is given.
		/// </summary>
		public	IGetData	GetMakeDatabase()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			// Each call builds its own connection object, so objects from separate calls share no
			// connection state.
			newConnection.ConnectionString = 
						  "Provider=Microsoft.Jet.OLEDB.4.0;"
						+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
						+ ";Jet OLEDB:Database Password=";
			iGetData = new MakeDatabaseAccess(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}
		
		public	IGetData	GetSampleCheckDup()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessSample(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		public	IGetData	GetSampleSave()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessSampleSaveData(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		/// <summary>
		/// Called by BSTIFDSemiQuantMulti.Save for the first of its two writes, the sample rows.
		/// </summary>
		public	IGetData	GetSampleSaveSemiQ()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessSampleSaveSemiQData(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		public	IGetData	GetCompoundSave()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessCompoundSaveData(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		/// <summary>
		/// The compound writer called second in that Save, after the sample rows are written.
		/// </summary>
		public	IGetData	GetCompoundSaveSemiQ()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessCompoundSaveDataSemiQ(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		public	IGetData	GetCalibStandardSave()
		{
			OleDbConnection		newConnection;

			newConnection = new OleDbConnection();
			newConnection.ConnectionString = 
				"Provider=Microsoft.Jet.OLEDB.4.0;"
				+ "Data Source=C:\\Welbeto Technologies\\Data\\DrariNia IST GC MS\\ISTDeconv.mdb"
				+ ";Jet OLEDB:Database Password=";
			iGetData = new AccessCalibSaveData(newConnection);
			iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
			return(iGetData);
		}

		/// <summary>
		/// Unlike the save getters, this shares the inherited Connection and returns null when it
		/// is not set.
		/// </summary>
		public	IGetData	GetSample()
		{
			if(Connection != null)
			{
				iGetData = new AccessSample(Connection); 
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return(iGetData);
			}
			else
			 return(null); 
		}

		public	IGetData	GetSampleSemiQ()
		{
			if(Connection != null)
			{
				iGetData = new AccessSampleSemiQ(Connection); 
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return(iGetData);
			}
			else
				return(null); 
		}

		public	IGetData	GetCompound()
		{
			if(Connection != null)
			{
				iGetData = new AccessCompound(Connection);
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return(iGetData);
			}
			else
				return(null);
		}

		public	IGetData	GetCalibStandard()
		{
			if(Connection != null)
			{
				iGetData = new AccessCalib(Connection);
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return(iGetData);
			}
			else
				return(null);
		}

		/// <summary>
		/// Follows the same null rule as the read getters, wrapping the shared Connection for
		/// connection-level operations.
		/// </summary>
		public	IGenPurpose	GetGenPurpose()
		{
			if(Connection != null)
			{
				IGenPurpose iGenPurpose = new GenPurposeAccess(Connection);
				iGenPurpose.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return(iGenPurpose);
			}
			else
				return(null);
		}

	}
}
//End namespace PelveVex.Data
