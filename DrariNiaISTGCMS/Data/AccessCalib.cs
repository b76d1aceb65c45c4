/*
 * Reads calibration-standard rows over an OLE DB connection for a chosen set of sample IDs.
 * GetSessionData casts the setup parameters and, when they hold IDs, hands them to the private
 * builder. The builder selects every CalibStandards column for rows whose SplID is in the list,
 * orders them by SplID, and loads them into the caller's DataSet through the inherited
 * LoadDataSet.
 */
using System.Data;
using System.Data.OleDb;
using System.Text;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.TPDataTier;

namespace PelveVex.Data
{
    /// <summary>
    /// Used to save/retrieve Calibration Standard data from the MS Access database
    /// </summary>
    public class AccessCalib : MSAccessOLE, IGetData
    {
        /// <summary>
        /// Stores the table and key column names in the inherited members; the connection goes
        /// straight to the base class.
        /// </summary>
        public AccessCalib(OleDbConnection connection) :
            base(connection)
        {
            TableName = "CalibStandards";
            PrimaryKey = "CalibStdID";
        }


        #region Private Member Operations

        private void GetSessionDataManual(DataSet dataSet, SampleBrowserParam smplBrwParam)
        {
            int indx, sampIdCnt;
            StringBuilder whereClause = new StringBuilder();
            whereClause.Append("WHERE S.SplID IN (");

            sampIdCnt = smplBrwParam.SampleIDs.Count;
            // GetSessionData only calls this with one or more IDs, so the list always gets its
            // first placeholder; each further ID adds ",?", e.g. three IDs give IN (?,?,?).
            if (sampIdCnt > 0)
            {
                whereClause.Append("?");

                for (indx = 1; indx < sampIdCnt; indx++)
                {
                    whereClause.Append(",");
                    whereClause.Append("?");
                }
            }

            whereClause.Append(")");
            string myWhere = whereClause.ToString();

            StringBuilder qryComm;

            qryComm = new StringBuilder("SELECT * FROM CalibStandards S ");
            qryComm.Append(myWhere);
            qryComm.Append(" ORDER BY S.SplID");

            OleDbCommand queryComm = new OleDbCommand(
                qryComm.ToString(), Connection);
            // OLE DB binds ? placeholders by position, not by name, so values must be added in the
            // same order the placeholders were written.
            for (indx = 0; indx < sampIdCnt; indx++)
            {
                queryComm.Parameters.AddWithValue("?", smplBrwParam.SampleIDs[indx]);
            }

            try
            {
                LoadDataSet(dataSet, queryComm);
            }
            catch (DataTierException excpt)
            {
                throw new DataTierException(
                    "Failed Loading Sample Data", excpt);
            }
        }

        #endregion

        public void GetBrowserData(DataSet dataSet, ISetupParams brParam)
        {
        }

        public void GetSessionData(DataSet dataSet, ISetupParams brParam)
        {
            // The cast throws InvalidCastException unless the caller passes a SampleBrowserParam.
            SampleBrowserParam param = (SampleBrowserParam)brParam;
            if (param.SampleIDs.Count > 0)
            {
                GetSessionDataManual(dataSet, param);
            }
            else
            {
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
            bool bExists = false;

            return bExists;
        }
    }
}
