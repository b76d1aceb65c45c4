using System;
using System.Data;
using System.Reflection;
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
	/// Business Services Tier - GCMS semi-quant database browser
	/// </summary>
	public class BSTSemiQuantDB : BSTier
	{
		//
		// Member data
		//

		private ProviderISTAccess mProviderAccess = null;
		private IGetData mIGetDataSample = null;
		private IGetData mIGetDataCompound = null;
		private ISetupParams mISetupParams = null;

		/// <summary>
		/// Records cannot be deleted. Requery and Append acquisitions are allowed.
		/// </summary>
		public BSTSemiQuantDB()
		{
			mDeleteEnabled = false;
			mRequeryEnable = true;
			mAppendEnable = true;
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
			get	{ return(mProviderAccess); }
		}

		/// <summary>
		/// The semi-quant sample reader is used, and there is no calibration tier. A relation is
		/// therefore only ever made to Compounds.
		/// </summary>
		override protected void EstablishDataTiers()
		{
			if (mProviderAccess != null)
			{
				mIGetDataSample = mProviderAccess.GetSampleSemiQ();
				mIGetDataCompound = mProviderAccess.GetCompound();
			}
		}


		protected override IBSTierSetup InvokeBSTierSetup()
		{
			IBSTierSetup browserSelector = new SampleSemiQBrowserDlg(this, mISetupParams);

			return(browserSelector);
		}

		protected override ISetupParams EstablishSetupParams()
		{
			mISetupParams = new SampleBrowserParam();

			return(mISetupParams);
		}

		/// <summary>
		/// IBSTier EstablishSetupParams
		/// Get persisted query parameters
		/// </summary>
		protected override ISetupParams EstablishSetupParams(System.IO.Stream stream)
		{
			SampleBrowserParam smplBrws = null;

			try
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// Reuses the quant binder, so persisted parameters for both browsers accept the
				// same set of types.
				formatter.Binder = new BSTQuantDB.QueryParamsBinder();

                smplBrws = (SampleBrowserParam)formatter.Deserialize(stream);
				if (smplBrws != null)
				{
					mISetupParams = smplBrws;
				}
				else
				{
					// Exception Setup tool params are not available
					throw new BSTierException("Failed reading Query Parameters");
				}
			}
			catch (System.Runtime.Serialization.SerializationException ex)
			{
				throw new BSTierException("Failed reading Query Parameters", ex);
			}
			catch (System.Reflection.TargetInvocationException ex)
			{
				throw new BSTierException("Failed reading Query Parameters", ex);
			}
			catch (SystemException ex)
			{
				throw new BSTierException("Failed reading Query Parameters", ex);
			}

			return(mISetupParams);
		}

        protected override void EstablishDepSessionObjects()
        {
        }

        /// <summary>
        /// BSTier GetData method.
        /// Gets the Samples and Compounds tables using concrete IGetData
        /// requested via the provider and places the data in a dataset
        /// </summary>
        protected override DataSet GetData()
		{
			DataSet dataSet;

			// AcquireNew and Append start from an empty DataSet. Requery and Thaw reuse mDataSet
			// and throw if it is null. Any other acquisition type throws.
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

            try {
                // Assumes the setup params are a SampleBrowserParam. A failed cast propagates
                // unwrapped, since only DataTierException is caught.
                SampleBrowserParam smplBrParm = (SampleBrowserParam)mISetupParams;

                // Read Sample table
                mIGetDataSample.GetSessionData(dataSet, mISetupParams);

                if (smplBrParm.GetCompoundData)
                {
                    mIGetDataCompound.GetSessionData(dataSet, mISetupParams);
                }

                // being more flexable here, if tables are missing better not to add relations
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

        /// <summary>
        /// BSTier GetBrowserData method.
        /// Gets the Samples table using a concrete IGetData
        /// requested via the provider and places the data in a dataset
        /// </summary>
        public override DataSet GetBrowserData()
		{
			DataSet dataSet = new DataSet();


			try
			{
				// get main browser data
				mIGetDataSample.GetBrowserData(dataSet, mISetupParams);

                // in semi-quant there is no browsing 'compond' data. The Sample table was modifie to
                // include the tghree per analysis compounds.
			}
			catch (DataTierException ex)
			{
				throw new BSTierException("Failed getting Browser Data", ex);
			}

			return(dataSet);
		}

		#endregion BSTier overrides

		#region ILCBrComponent overrides
		
		public override void EstablishProvider(DBConnection dbCon)
		{
			mProviderAccess = new ProviderISTAccess();

			if (mProviderAccess == null)
			{
				throw new BSTierException("Failed to get a valid file provider");
			}
		}

		/// <summary>
		/// BSTier GetProviderList method.
		/// List of datasource providers suppporte
		/// </summary>
		public override ProviderType[] GetProviderList()
		{
			ProviderType[] providerList = new ProviderType[1];
			// Only the Db provider type is reported.
			providerList[0] = ProviderType.Db;

			return(providerList);
		}

		public override void TestConnection()
		{
			IGenPurpose genPurpose = mProviderAccess.GetGenPurpose();

			try
			{
				genPurpose.TestConnection();
			}
			catch (DataTierException ex)
			{
                // Only the message is passed on; the inner exception is not kept.
                throw new BSTierException(ex.Message);
			}
		}

		#endregion ILCBrComponent overrides

		#endregion Override
	}
}
