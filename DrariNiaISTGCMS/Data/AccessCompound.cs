/*
 * Reads compound result rows over an OLE DB connection for a chosen set of sample IDs.
 * GetSessionData casts the setup parameters and, when they hold IDs, passes them to the private
 * builder; with no IDs it goes to GetBrowserData instead. The builder picks the columns from the
 * calibration type and filters Compounds by SplID with one positional placeholder per ID. It then
 * appends an ORDER BY from the sort choice and loads the rows into the caller's DataSet.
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
    /// Used to save/retrieve compound data from the MS Access database
    /// </summary>
    public class AccessCompound : MSAccessOLE, IGetData
    {
        /// <summary>
        /// Stores Compounds and CompID in the inherited table and key members; the connection goes
        /// to the base class.
        /// </summary>
        public AccessCompound(OleDbConnection connection) :
            base(connection)
        {
            TableName = "Compounds";
            PrimaryKey = "CompID";
        }

        #region Private Member Operations

        private void GetSessionDataManual(DataSet dataSet,
            SampleBrowserParam smplBrwParam)
        {
            int indx, sampIdCnt;
            StringBuilder whereClause = new StringBuilder();
            whereClause.Append("WHERE S.SplID IN (");

            sampIdCnt = smplBrwParam.SampleIDs.Count;
            // Only reached with one or more IDs; e.g. two IDs build WHERE S.SplID IN (?,?).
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
            // SemiQuant results read nine columns, including the percentage, response-factor and
            // semi-quantitative concentration fields; every other calibration type reads six, with
            // Concentration in their place.
            if (smplBrwParam.CalibType == SampleBrowserParam.CalibrationType.SemiQuant)
            {
                qryComm = new StringBuilder("SELECT " +
                    "Compound, Area, RetTime, PercentOfTotalArea, " +
                    "PercentOfHighestArea, ResponseFactor, ConcSemiQuant, " +
                    "SplID, CompID");
            }
            else
            {
                qryComm = new StringBuilder("SELECT " +
                    "Compound, Area, RetTime, Concentration, " +
                    "SplID, CompID");
            }
            qryComm.Append(" FROM Compounds S ");
            qryComm.Append(myWhere);
            
            // Order by selections
            switch (smplBrwParam.CompoundSort)
            {
                // Area sorts largest first; Compound and RetTime sort ascending.
                case SampleBrowserParam.CompoundSortType.Area:
                    qryComm.Append(" ORDER BY S.Area DESC");
                    break;
                case SampleBrowserParam.CompoundSortType.Compound:
                    qryComm.Append(" ORDER BY S.Compound");
                    break;
                case SampleBrowserParam.CompoundSortType.RetentionTime:
                    qryComm.Append(" ORDER BY S.RetTime");
                    break;
                case SampleBrowserParam.CompoundSortType.NoSort:
                default:
                    // NoSort and any unlisted value fall back to CompID order, so the result order
                    // is always defined.
                    qryComm.Append(" ORDER BY S.CompID");
                    break;                    
            }

            OleDbCommand queryComm = new OleDbCommand(
                qryComm.ToString(), Connection);
            // Values are bound in list order because OLE DB matches ? placeholders by position.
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
                // Only DataTierException is wrapped with the loading message; other exceptions
                // from LoadDataSet pass up unchanged.
                throw new DataTierException(
                    "Failed Loading Sample Data", excpt);
            }
        }
        #endregion

        #region Public Member Operations
        // --------------Gets the browser Session
        public void GetBrowserData(DataSet dataSet,
            ISetupParams brParam)
        {
        }

        public void GetSessionData(DataSet dataSet,
            ISetupParams brParam)
        {
            // Throws InvalidCastException for any parameter object that is not a
            // SampleBrowserParam.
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

        #endregion
    }
}
