//*****************************************************
//
//   ExcelDataTier - Excel management class
//
//*****************************************************


// Standard
using System;
using System.Data;
using System.Data.OleDb;

namespace PelveVex.Data
{
    /// <summary>
    /// Reads worksheet ranges from an Excel workbook through the Jet OLE DB provider, opening the
    /// one shared connection per read and closing it in finally; opening an already-open connection
    /// throws, so calls on one instance must run one at a time.
    /// </summary>
    public class ExcelDataTier
    {
        //
        // Member data
        //

        //  MS Excel specifics
        private OleDbConnection mConnection = null;

        //  Error handling
        private bool mRestrictConnErrorMsg = false;

        //
        //  Denotes properties of the following tables
        //
        //    mfile = primary, controls setting of these

        protected string mfile = null;
        protected string mWorksheet = null;
        /// <summary>
        /// Filled by GetData only when no target table is passed; exposed through ExcelTbl.
        /// </summary>
        protected DataTable mExcelTbl = null;
        protected string mProvider = "Microsoft.Jet.OLEDB.4.0";
        protected string mDataSource = "Data Source=";
        protected string mExtendedPropExcel = "Excel 8.0";
        /// <summary>
        /// HDR=YES makes Jet read the first row of a range as column names, and IMEX=1 makes it
        /// read mixed-type columns as text.
        /// </summary>
        protected string mExtendedPropHDR = "YES";
        protected string mExtendedPropImex = "1";

        #region public methods

        //
        // Public member methods
        //

        public ExcelDataTier()
        {
        }

        /// <summary>
        /// Builds the connection from the fields above; the parameterless constructor builds none,
        /// so Filename must be set before any read.
        /// </summary>
        public ExcelDataTier(string file)
        {
            mfile = file;

            string strArgs =
                        "Provider={0};Data Source={1};" +
                        "Extended Properties=\"{2};HDR={3};Imex={4}\"";

            // For book.xls this yields Provider=Microsoft.Jet.OLEDB.4.0;Data
            // Source=book.xls;Extended Properties="Excel 8.0;HDR=YES;Imex=1".
            string connString = String.Format(strArgs, mProvider, mfile, mExtendedPropExcel, mExtendedPropHDR, mExtendedPropImex);

            mConnection = new OleDbConnection(connString);
        }

        //
        // Public Member properties
        //

        public bool RestrictConnectionErrorMsg
        {
            get { return ( mRestrictConnErrorMsg); }
            set { mRestrictConnErrorMsg = value; }
        }



        public DataTable ExcelTbl
        {
            get { return (mExcelTbl); }
        }

        public string Filename
        {
            get { return (mfile); }
            // Setting a name replaces the connection with a new one built for that file.
            set
            {
                mfile = value;

                string strArgs =
                            "Provider={0};Data Source={1};" +
                            "Extended Properties=\"{2};HDR={3};Imex={4}\"";

                string connString = String.Format(strArgs, mProvider, mfile, mExtendedPropExcel, mExtendedPropHDR, mExtendedPropImex);

                mConnection = new OleDbConnection(connString);
            }
        }

        public int GetRowCount(string worksheet, string range)
        {
            int iCount = 0;

            try
            {
                mConnection.Open();

                // Worksheet and range are joined inside one pair of brackets, so "Sheet1$" and
                // "A1:D50" give [Sheet1$A1:D50]; only rows whose Type column is not null are
                // counted, which needs a header named Type.
                string strSQLGetData = "SELECT COUNT(*) FROM [" + worksheet + range + "] Where Type IS NOT NULL";
                OleDbCommand cmd = new OleDbCommand(strSQLGetData, mConnection);

                // Jet returns the COUNT as a 32-bit integer, which the cast unboxes.
                iCount = (int)cmd.ExecuteScalar();
            }
            catch (OleDbException e)
            {
                throw new Topos.TPDataTier.DataTierException("Unable to read Excel Data for Filename - " + mfile, e);
            }
            catch (SystemException e)
            {
                throw new Topos.TPDataTier.DataTierException("Unable to read Excel Data for Filename - " + mfile, e);
            }
            finally
            {
                // Runs on success and on failure; closing a connection that never opened does
                // nothing.
                mConnection.Close();
            }

            return iCount;
        }

        public void GetData(string worksheet, string range, DataTable dt)
        {
            mWorksheet = worksheet;
            try
            {
                mConnection.Open();

                string strSQLGetData = "SELECT * FROM [" + worksheet + range + "]";

                OleDbDataAdapter da = new OleDbDataAdapter(strSQLGetData, mConnection);

                // Without a caller table, rows go into a new table named Excel kept in mExcelTbl;
                // otherwise they are added to dt, and mExcelTbl is left as it was.
                if (dt == null)
                {
                    mExcelTbl = new DataTable("Excel");

                    // FillSchema runs before Fill so the table takes its column types and key
                    // information from the source before rows arrive.
                    da.FillSchema(mExcelTbl, SchemaType.Source);

                    da.Fill(mExcelTbl);
                }
                else
                {
                    da.FillSchema(dt, SchemaType.Source);

                    da.Fill(dt);
                }

            }
            catch (OleDbException e)
            {
                throw new Topos.TPDataTier.DataTierException("Unable to read Excel Data for Filename - " + mfile, e);
            }
            catch (SystemException e)
            {
                throw new Topos.TPDataTier.DataTierException("Unable to read Excel Data for Filename - " + mfile, e);
            }
            finally
            {
                mConnection.Close();
            }
        }

        #endregion public methods
    }
}
