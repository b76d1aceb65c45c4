/*
 * Creates empty Access tables that mirror a DataSet's schema, issuing one CREATE TABLE per
 * DataTable over the OleDb connection it is given. Each column name is checked before use, and
 * each column's CLR type is mapped to an Access type.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.ToposExceptions;
using Topos.TPDataTier;
using System.Text;

namespace PelveVex.Data
{
	public class MakeDatabaseAccess : MSAccessOLE, IGetData
	{	
		/// <summary>
		/// Names that CheckColName refuses as column names; only the keys matter, and the Hashtable
		/// lookup is case-sensitive.
		/// </summary>
		Hashtable	mReservedNames;
		
		public	MakeDatabaseAccess(OleDbConnection connection) : base(connection)
		{
			TableName = "Samples";
			PrimaryKey = "SplID";
			mReservedNames = new Hashtable();
			mReservedNames.Add("Time", "void");
			mReservedNames.Add("Type", "void");
			mReservedNames.Add("NOTE", "void");
		}

		/// <summary>
		/// Throws for a name that contains a space or matches a reserved key; otherwise returns the
		/// name unchanged.
		/// </summary>
		private	string	CheckColName(string colName)
		{
			if(colName.IndexOf(" ") != -1)
			{
				throw new DataTierException("Space was found in field name - " + colName);
			}
			string	reserved = (string)mReservedNames[colName];
			if(reserved != null)
			{
				throw new DataTierException("Reserved Access field name - " + colName);
			}
			return (colName);
		}

		/// <summary>
		/// Maps Int32 to Integer, Double to Single, String to TEXT(255) and DateTime to DATETIME.
		/// Any other type yields an empty string, which leaves that column without a type. nulInfo
		/// is reset to empty before use, so no NULL clause is emitted.
		/// </summary>
		private	string	GetColInfo(DataColumn col)
		{
			string		colDesc = "";
			string		nulInfo = "NOT NULL";
			if (col.AllowDBNull == true)
				nulInfo = "NULL";

			nulInfo = "";

			if(col.DataType == System.Type.GetType("System.Int32"))
			{
				colDesc = " Integer " + nulInfo;
			}
			else if(col.DataType == System.Type.GetType("System.Double"))
			{
				colDesc = " Single " + nulInfo;
			}
			else if(col.DataType == System.Type.GetType("System.String"))
			{
				colDesc = " TEXT(255) " + nulInfo;
			}
			else if(col.DataType == System.Type.GetType("System.DateTime"))
			{
				colDesc = " DATETIME " + nulInfo;
			}
			return(colDesc);
		}

		private	void	GetSessionDataManual(DataSet dataSet, SampleBrowserParam smplBrwParam)
		{
		}

		public	void	GetBrowserData(DataSet dataSet, ISetupParams brParam)
		{
		}

		public	void	GetSessionData(DataSet dataSet, ISetupParams brParam)
		{
			OleDbCommand		oleDbCmd;
			string				tableName = "";
			string				comma;
			StringBuilder		strBuild = new StringBuilder();
			int					TotFldCnt = 0;

			try
			{
				OpenConnection();
				
				foreach (DataTable tbl in dataSet.Tables)
				{
					tableName = tbl.TableName;
					// The builder is reused, so it is cleared before each table.
					if (strBuild.Length > 0)
						strBuild.Remove(0,strBuild.Length);
					strBuild.Append("CREATE TABLE ");
					strBuild.Append(tableName);
					strBuild.Append(" (");
					comma = "";
					TotFldCnt = 0;

					// Example: a Samples table with SplID (Int32) and SampleName (String) builds
					// CREATE TABLE Samples (SplID Integer , SampleName TEXT(255) ).
					foreach(DataColumn col in tbl.Columns)
					{
						TotFldCnt++;
						strBuild.Append(comma);
						strBuild.Append(CheckColName(col.ColumnName));
						strBuild.Append(GetColInfo(col));
						comma = ", ";
					}
					strBuild.Append(")");
					oleDbCmd = new OleDbCommand(strBuild.ToString(), Connection);
					oleDbCmd.ExecuteNonQuery();

				}
			}
			catch(OleDbException e)
			{
				// A failure stops at the current table, whose name goes into the message. Tables
				// created before it remain in the database.
				throw new DataTierException("Failed Creating Database Table - " + tableName, e);
			}
			catch(DataTierException e)
			{
				throw new DataTierException("Failed Creating Database Table - " + tableName, e);
			}
			catch(Exception e)
			{
				throw new DataTierException("Failed Creating Database Table - " + tableName, e);

			}
			finally
			{
				// The connection is closed on every exit, success or failure.
				Connection.Close();
			}
		}

		public	void	DeleteBrowser(DataSet dataSet, ISetupParams brParam)
		{
		}

		public	void	DeleteData(DataSet dataSet, ISetupParams brParam)
		{
		}
	}

}
