/*
 * Business tier that loads quantitation results from one or more selected files into a single
 * DataSet and saves that DataSet to the Access database. The setup dialog records the chosen
 * directory and file name in a SetupParams object. GetData then asks the file provider for a
 * reader per file in FileList, tags every sample as Quant, and links Samples to CalibStandards and
 * Compounds. Save writes samples, compounds and calibration standards through the Access provider
 * in that order and records whether the current data has been saved. EstablishProvider must run
 * first, since the other calls use the providers it creates.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;


using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.TPDataTier;
using Topos.ToposExceptions;
using Topos.TPDBConnection;
using Topos.DatabaseTypes;
using PelveVex.Intf;


namespace PelveVex.Data
{
    /// <summary>
    /// IBSTierIST concrete class
    /// Business Services Tier - GCMS IST (Instrument Setup Tool)
    /// </summary>
    public class BSTIFDQuantMulti : BSTier, IBSTierIST

    {
        //
        // Member data
        //

        private ProviderIST mProviderIST = null;
        /// <summary>
        /// Used only by Save; reads go through the file provider mProviderIST.
        /// </summary>
        private ProviderISTAccess mProviderISTAccess = null;
        /// <summary>
        /// Replaced with a per-file reader for each entry in GetData.
        /// </summary>
        private IGetData mIGetDataAnalyzer = null;
        /// <summary>
        /// InvokeBSTierSetup and GetData cast this to SetupParams, so it must hold one when they
        /// run.
        /// </summary>
        private ISetupParams mISetupParams = null;
        /// <summary>
        /// False after each GetData and true after a successful Save; IsSaved reports it.
        /// </summary>
        private bool mIsSaved = false;

        public BSTIFDQuantMulti()
        {
            mRequeryEnable = true;
            mAppendEnable = false;
            mIsNewAddInViews = true;
            mAddInViewAssem = "DrariNiaISTGCMSView";
        }

        #region overriden functions

        //
        //  Overrides
        //

        //
        // Required Overrides
        //

        #region BSTier overrides

        protected override Provider ProviderRef
        {
            get { return (mProviderIST); }
        }

        override protected void EstablishDataTiers()
        {
            // Gets a reader with no file argument; GetData replaces it for each listed file.
            mIGetDataAnalyzer = mProviderIST.GetIFDQuantFile();
        }

        protected override void EstablishDepSessionObjects()
        {
        }

        protected override IBSTierSetup InvokeBSTierSetup()
        {
            IBSTierSetup istSetUp;

            // Setup parameters saved also in the dataSet - istSetUp.SetUpParams
            string file = mProviderIST.ISTConnection;   // from setup tool item added using file browser dlg 
            // FileInfo.DirectoryName gives the full directory path and Name the file name with its
            // extension.
            FileInfo fileInfo = new FileInfo(file);      //  get file info (directy, etc...

            // Throws if EstablishSetupParams() has not stored a SetupParams first; the stream
            // overload leaves mISetupParams null.
            SetupParams setupParams = (SetupParams)mISetupParams;   // save this istup for later query access      
            setupParams.RootPath = fileInfo.DirectoryName;
            setupParams.Filename = fileInfo.Name;

            istSetUp = new StartupFileBrowserDlg(mISetupParams);

            return (istSetUp);
        }

        protected override ISetupParams EstablishSetupParams()
        {
            mISetupParams = new SetupParams();

            return (mISetupParams);
        }

        protected override ISetupParams EstablishSetupParams(Stream stream)
        {
            // setup parameters are not read from the stream

            mISetupParams = null;


            // Always returns null.
            return (mISetupParams);
        }

        /// <summary>
        /// IBSTierIST GetData method.
        /// Gets the file tables using a concrete IGetDatarequested via the provider
        /// and places the data in a dataset
        /// </summary>
        protected override DataSet GetData()
        {
            DataSet dataSet = null;
            DataTable tableSample = null;

            // New and Append start an empty DataSet; Requery and Thaw reuse the session's mDataSet
            // and fail if there is none; any other type is rejected.
            if (mAcquisitionType == AcquisitionType.AcquireNew || mAcquisitionType == AcquisitionType.Append)
            {
                dataSet = new DataSet();
            }
            else if (mAcquisitionType == AcquisitionType.Requery || mAcquisitionType == AcquisitionType.Thaw)
            {
                if (mDataSet != null)
                {
                    dataSet = mDataSet;
                }
                else
                {
                    throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
                }
            }
            else
            {
                throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
            }

            try
            {
                SetupParams setupParams = (SetupParams)mISetupParams;

                //  Restore sample Merge flag so  we don't add sample to sample table from
                //  different studies
                int iCnt = setupParams.FileList.Count;
                // Take MergeSamples true and three files: the first file loads with false, the
                // second and third with true, and the original value is restored even for a single
                // file. An empty list throws.
                if (iCnt > 0)
                {
                    bool mergeSamples = setupParams.MergeSamples;
                    setupParams.MergeSamples = false;
                    foreach (string file in setupParams.FileList)
                    {
                        // Each file gets its own reader, and all the readers fill the same
                        // DataSet.
                        mIGetDataAnalyzer = mProviderIST.GetIFDQuantFile(file);

                        mIGetDataAnalyzer.GetSessionData(dataSet, mISetupParams);

                        setupParams.MergeSamples = mergeSamples;
                    }
                }
                else
                {
                    throw new BSTierException("No files selected, Please select files to view");
                }


                if (dataSet.Tables.Contains("Samples"))
                {
                    tableSample = dataSet.Tables["Samples"];
                    // The column is added if the files did not supply it, then every sample row,
                    // including rows already in a reused DataSet, is set to Quant.
                    if (!tableSample.Columns.Contains("CalibType"))
                        tableSample.Columns.Add("CalibType", typeof(string));
                    int iColCalibType = tableSample.Columns.IndexOf("CalibType");
                    if (iColCalibType != -1)
                    {
                        foreach (DataRow drowSampleHit in tableSample.Rows)
                        {
                            drowSampleHit[iColCalibType] = "Quant";
                        }
                    }

                    // being more flexable here, if tables are missing better not to add relations
                    if (dataSet.Tables.Contains("CalibStandards") && !dataSet.Relations.Contains("SplCalib"))
                    {
                        // The relation and constraint are added only when the relation is absent,
                        // so a Requery or Thaw on the same DataSet does not add them twice; the
                        // constraint's default rules cascade SplID changes to calibration rows.
                        DataTable tableCalibStandards = dataSet.Tables["CalibStandards"];
                        AddRelation(dataSet, "Samples", "SplID", "CalibStandards", "SplID", "SplCalib", false);
                        DataColumn dcol1 = tableSample.Columns["SplID"];
                        DataColumn dcol2 = tableCalibStandards.Columns["SplID"];
                        ForeignKeyConstraint fKey = new ForeignKeyConstraint(dcol1, dcol2);
                        tableCalibStandards.Constraints.Add(fKey);
                    }

                    // being more flexable here, if tables are missing better not to add relations
                    if (dataSet.Tables.Contains("Compounds") && !dataSet.Relations.Contains("SplComp"))
                    {
                        DataTable tableCompounds = dataSet.Tables["Compounds"];
                        // Compounds get the same treatment: one SplComp relation plus a foreign
                        // key from Samples.SplID.
                        AddRelation(dataSet, "Samples", "SplID", "Compounds", "SplID", "SplComp", false);
                        DataColumn dcol1 = tableSample.Columns["SplID"];
                        DataColumn dcol2 = tableCompounds.Columns["SplID"];
                        ForeignKeyConstraint fKey = new ForeignKeyConstraint(dcol1, dcol2);
                        tableCompounds.Constraints.Add(fKey);
                    }
                }
            }
            catch (DataTierException ex)
            {
                // Only DataTierException is wrapped; other exceptions pass through unchanged.
                throw new BSTierException("Failed getting Session Data", ex);
            }

            // changes intended to track unsaved status
            mIsSaved = false;

            return (dataSet);
        }

        #endregion BSTier overrides

        #region IBSTierIST overrides

        public override void EstablishProvider(DBConnection dbCon)
        {
            // Creates the file provider used for reads and the Access provider used by Save.
            mProviderIST = new ProviderIST();
            mProviderISTAccess = new ProviderISTAccess();

            if (mProviderIST == null)
            {
                throw new BSTierException("Failed to get a valid file provider");
            }
        }

        /// <summary>
        /// Returns null.
        /// </summary>
        public override DataSet GetBrowserData()
        {
            //  Not implemented

            return (null);
        }

        /// <summary>
        /// IBSTierIST GetProviderList method.
        /// List of datasource providers suppporte
        /// currently just a file provider
        /// </summary>
        public override ProviderType[] GetProviderList()
        {
            // A single entry: this tier works only with the file provider type.
            ProviderType[] providerList = new ProviderType[1];
            providerList[0] = ProviderType.File;

            return (providerList);
        }

        public override bool HasAddinConnectionHandler()
        {
            // no connection handler for IST addin
            return (false);
        }

        public override void TestConnection()
        {
            IGenPurpose genPurpose = mProviderIST.GetGenPurpose();

            try
            {
                genPurpose.TestConnection();
            }
            catch (DataTierException ex)
            {
                // The message includes the path being tested.
                throw new BSTierException("Unable to open file - " + mProviderIST.ISTConnection, ex);
            }
        }

        public override object GetDepSessionObject()
        {
            return (this);
        }

        #endregion IBSTierIST overrides

        #endregion Override

        #region Client Methods

        public void Save()
        {
            try
            {
                IGetData iGetData;

                // Samples are saved first, then compounds and calibration standards, which point
                // at samples through SplID; each save object gets the whole session DataSet and
                // null parameters.
                iGetData = mProviderISTAccess.GetSampleSave();
                iGetData.GetSessionData(mDataSet, null);

                iGetData = mProviderISTAccess.GetCompoundSave();
                iGetData.GetSessionData(mDataSet, null);

                iGetData = mProviderISTAccess.GetCalibStandardSave();
                iGetData.GetSessionData(mDataSet, null);

                // Reached only when all three saves succeed; it marks every row Unchanged, so a
                // repeated Save finds no Added rows.
                mDataSet.AcceptChanges();

                mIsSaved = true;
            }

            catch (DataTierException ex)
            {
                // On failure mIsSaved keeps its previous value.
                throw new BSTierException("Failure saving data to database", ex);
            }
        }

        public DataTable FindDup(ArrayList Smpl, ArrayList dateTime)
        {
            // Returns null for any input.
            return null;
        }

        public bool IsSaved()
        {

            return mIsSaved;
        }

        #endregion Client Methods

    }
}
