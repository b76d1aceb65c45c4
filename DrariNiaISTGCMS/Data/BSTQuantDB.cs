using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Runtime.Serialization.Formatters.Binary;
using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Topos.DatabaseTypes;
using Topos.ToposExceptions;
using Topos.TPDataTier;
using Topos.TPDBConnection;
using Topos.Utility;


namespace PelveVex.Data
{
	/// <summary>
	/// BSTQuantDB - 
	/// </summary>
	public class BSTQuantDB : BSTier
	{
		/// <summary>
		/// Records cannot be deleted from the browser. Requery and Append acquisitions are allowed.
		/// </summary>
		public BSTQuantDB()
		{	
			//Temporarily setting values for customization between Sessions
			mDeleteEnabled = false;
			mRequeryEnable = true;
			mAppendEnable = true;
		}

		////////////////////////////////////////////////////////////
		// Protected Methods
		////////////////////////////////////////////////////////////

		#region Protected Methods

		protected override Provider ProviderRef
		{
			get	{return mProviderAccess;}
		}

		/// <summary>
		/// Tiers are created only when a provider exists. EstablishProvider must run first, or the
		/// three IGetData fields stay null and GetData fails on them.
		/// </summary>
		protected override void EstablishDataTiers()
		{
			if (mProviderAccess != null)
			{
				mIGetDataSample = mProviderAccess.GetSample();
				mIGetDataCompound = mProviderAccess.GetCompound();
				mIGetDataCalib = mProviderAccess.GetCalibStandard();
			}
		}

		protected override Sherpa.SherpaBSTier.IBSTierSetup InvokeBSTierSetup()
		{
			SampleBrowserDlg	browser;

			browser = new SampleBrowserDlg(this, mISetupParams);		
			return browser;
		}

		protected override Sherpa.BSTierInterface.ISetupParams EstablishSetupParams()
		{
			mISetupParams = new SampleBrowserParam();
			return mISetupParams;
		}

		protected override Sherpa.BSTierInterface.ISetupParams EstablishSetupParams(Stream stream)
		{
			SampleBrowserParam smpBrwParam = null;

			try
			{
				// The binder limits which types the stream may name. Its SerializationException is
				// caught below and rethrown as BSTierException.
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new QueryParamsBinder();
				smpBrwParam = (SampleBrowserParam) formatter.Deserialize(stream);
		
				if (smpBrwParam != null)
				{
					mISetupParams = smpBrwParam;
				}
				else 
					throw new BSTierException("Failed reading Query Parameters");
			}
			catch(System.Runtime.Serialization.SerializationException e)
			{
				throw new BSTierException("Failed reading Query Parameters", e);
			}
			catch(System.Reflection.TargetInvocationException e)
			{
				throw new BSTierException("Failed reading Query Parameters", e);
			}
			catch(System.SystemException e)
			{
				throw new BSTierException("Failed reading Query Parameters", e);
			}

			return mISetupParams;
		}

		protected override void EstablishDepSessionObjects()
		{
		}

		protected override DataSet GetData()
		{	
			DataSet dataSet;

			// AcquireNew and Append start from an empty DataSet. Thaw and Requery refill the
			// session's existing mDataSet and throw if there is none. Any other acquisition type
			// throws.
			if (mAcquisitionType == AcquisitionType.AcquireNew ||
				mAcquisitionType == AcquisitionType.Append )
			{
				dataSet = new DataSet();
			}
			else if(mAcquisitionType == AcquisitionType.Thaw ||
					mAcquisitionType == AcquisitionType.Requery)
			{
				if (mDataSet != null)
				{
					dataSet = mDataSet;
				}
				else
					throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
			}
			else
				throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");


			try
			{
				// Assumes the setup params are a SampleBrowserParam. A failed cast is not a
				// DataTierException, so it is not wrapped below.
				SampleBrowserParam smplBrwParam = (SampleBrowserParam) mISetupParams;

				mIGetDataSample.GetSessionData(dataSet, mISetupParams);

				if (smplBrwParam.GetCompoundData)
					mIGetDataCompound.GetSessionData(dataSet, mISetupParams);

				if (smplBrwParam.GetCalibData)
					mIGetDataCalib.GetSessionData(dataSet, mISetupParams);
					
				// Relations are added only when the parent table and that child table were both
				// loaded. The child tables are loaded only when their flags are set.
				if (dataSet.Tables.Contains("Samples"))
				{
					if (dataSet.Tables.Contains("CalibStandards"))
						AddRelation(dataSet, "Samples", "SplID", "CalibStandards", "SplID", "SplCalib", false);

					if (dataSet.Tables.Contains("Compounds"))
						AddRelation(dataSet, "Samples", "SplID", "Compounds", "SplID", "SplComp", false);
				}
			}
			catch(DataTierException e)
			{
				throw new BSTierException("Failed getting Session Data", e);
			}

			return dataSet;
		}

		#endregion

		////////////////////////////////////////////////////////////
		// Public Methods
		////////////////////////////////////////////////////////////
		
		#region Public Methods
		
		public override DataSet GetBrowserData()
		{
			DataSet dataSet = new DataSet();

			try
			{
				mIGetDataSample.GetBrowserData(dataSet, mISetupParams);
			}
			catch(DataTierException e)
			{
				throw new BSTierException("Failed getting Browser Data", e);
			}

			return dataSet;
		}

		public override void EstablishProvider(DBConnection dbCon)
		{
			mProviderAccess = new ProviderISTAccess();

			if (mProviderAccess == null)
				throw new Topos.ToposExceptions.BSTierException("Failed to get a valid file provider");
		}
		
		public override ProviderType[] GetProviderList()
		{
			// Only the File provider type is offered.
			ProviderType [] arrProviderList = new ProviderType [1];
			
			arrProviderList[0] = ProviderType.File;
			
			return arrProviderList;
		}

		public override void TestConnection()
		{
			IGenPurpose genPurpose;
			genPurpose = mProviderAccess.GetGenPurpose();

			try
			{
				genPurpose.TestConnection();
			}
			catch (DataTierException e)
			{
				// Only the message is passed on; the DataTierException is not kept as the inner
				// exception.
				throw new BSTierException(e.Message);
			}
		}

		#endregion

		/// <summary>
		/// Restricts stored query parameters to this program's own types and basic framework types.
		/// </summary>
		internal sealed class QueryParamsBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Types from this assembly, or from the one defining SampleBrowserParam, resolve by
			/// simple name, so version differences do not matter. Any other type must be a plain
			/// mscorlib type, or deserialization stops with SerializationException.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				string simpleName = new System.Reflection.AssemblyName(assemblyName).Name;

				System.Reflection.Assembly[] ownAssemblies = new System.Reflection.Assembly[] 
					{typeof(BSTQuantDB).Assembly, typeof(SampleBrowserParam).Assembly};

				foreach (System.Reflection.Assembly ownAssembly in ownAssemblies)
				{
					if (ownAssembly.GetName().Name == simpleName)
						return ownAssembly.GetType(typeName, true);
				}

				// "System." is 7 characters, so a dot found from index 7 on means a nested
				// namespace. "System.String" passes, "System.IO.FileInfo" fails, and
				// "System.Collections.Hashtable" passes through its prefix. Names with a backtick
				// (generics) or containing "Delegate" always fail.
				bool coreType = simpleName == "mscorlib" && typeName.IndexOf("Delegate") < 0 && typeName.IndexOf('`') < 0 &&
					(typeName.StartsWith("System.Collections.") || 
					(typeName.StartsWith("System.") && typeName.IndexOf('.', 7) < 0));

				if (!coreType)
					throw new System.Runtime.Serialization.SerializationException("Unexpected type in Query Parameters: " + typeName);

				return Type.GetType(typeName + ", " + assemblyName);
			}
		}

		private ProviderISTAccess mProviderAccess;
		private IGetData mIGetDataSample;
		private IGetData mIGetDataCompound;
		private IGetData mIGetDataCalib;
		private Sherpa.BSTierInterface.ISetupParams mISetupParams;
	}
}
