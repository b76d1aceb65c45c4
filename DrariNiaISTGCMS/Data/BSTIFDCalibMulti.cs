using System;
using System.Data;
using System.IO;

using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.TPDataTier;
using Topos.ToposExceptions;
using Topos.TPDBConnection;
using Topos.DatabaseTypes;


namespace PelveVex.Data
{
    /// <summary>
    /// BSTier concrete class
    /// Business Services Tier - GCMS IST calibration files (one or more)
    /// </summary>
    public class BSTIFDCalibMulti : BSTier
    {
        //
        // Member data
        //

        private ProviderIST mProviderIST = null;
        /// <summary>
        /// Replaced in GetData by a new reader for each selected file.
        /// </summary>
        private IGetData mIGetDataAnalyzer = null;
        private ISetupParams mISetupParams = null;

        public BSTIFDCalibMulti()
        {
            // Requery is allowed and append is not.
            mRequeryEnable = true;
            mAppendEnable = false;
            mIsNewAddInViews = true;
            mAddInViewAssem = "DrariNiaISTGCMSView";
        }

        #region BSTier overrides

        protected override Provider ProviderRef
        {
            get { return (mProviderIST); }
        }

        override protected void EstablishDataTiers()
        {
            mIGetDataAnalyzer = mProviderIST.GetIFDCalibFile();
        }

        protected override void EstablishDepSessionObjects()
        {
        }

        protected override IBSTierSetup InvokeBSTierSetup()
        {
            // ISTConnection is treated as a file path. It is split into directory and name to seed
            // the file browser dialog.
            FileInfo fileInfo = new FileInfo(mProviderIST.ISTConnection);

            // The cast needs the parameters created by EstablishSetupParams(). The stream overload
            // leaves them null.
            SetupParams setupParams = (SetupParams)mISetupParams;
            setupParams.RootPath = fileInfo.DirectoryName;
            setupParams.Filename = fileInfo.Name;

            return (new StartupFileBrowserDlg(mISetupParams));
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

            return (mISetupParams);
        }

        /// <summary>
        /// Reads every chosen calibration file into the Samples and Compounds tables
        /// </summary>
        protected override DataSet GetData()
        {
            DataSet dataSet = null;

            // New and Append start an empty DataSet. Requery and Thaw reuse mDataSet and need it
            // to be non-null. Any other case throws.
            if (mAcquisitionType == AcquisitionType.AcquireNew || mAcquisitionType == AcquisitionType.Append)
            {
                dataSet = new DataSet();
            }
            else if ((mAcquisitionType == AcquisitionType.Requery || mAcquisitionType == AcquisitionType.Thaw) && mDataSet != null)
            {
                dataSet = mDataSet;
            }
            else
            {
                throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
            }

            try
            {
                SetupParams setupParams = (SetupParams)mISetupParams;

                // An empty selection is reported before any file is opened.
                if (setupParams.FileList.Count == 0)
                {
                    throw new BSTierException("No files selected, Please select files to view");
                }

                foreach (string file in setupParams.FileList)
                {
                    // Every file gets its own reader, and all of them load into the same dataSet.
                    mIGetDataAnalyzer = mProviderIST.GetIFDCalibFile(file);
                    mIGetDataAnalyzer.GetSessionData(dataSet, mISetupParams);
                }

                // SplComp links Samples to Compounds on SplID. It is added only when both tables
                // were loaded.
                if (dataSet.Tables.Contains("Samples") && dataSet.Tables.Contains("Compounds"))
                {
                    AddRelation(dataSet, "Samples", "SplID", "Compounds", "SplID", "SplComp", false);
                }
            }
            catch (DataTierException ex)
            {
                throw new BSTierException("Failed getting Session Data", ex);
            }

            return (dataSet);
        }

        public override void EstablishProvider(DBConnection dbCon)
        {
            mProviderIST = new ProviderIST();
        }

        public override DataSet GetBrowserData()
        {
            //  Not implemented
            return (null);
        }

        public override ProviderType[] GetProviderList()
        {
            ProviderType[] providerList = new ProviderType[1];
            providerList[0] = ProviderType.File;

            return (providerList);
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
                throw new BSTierException("Unable to open file - " + mProviderIST.ISTConnection, ex);
            }
        }

        #endregion BSTier overrides
    }
}
