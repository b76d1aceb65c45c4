/*
 * Session-tier object that reads compound data through a ProviderIST and returns it as a DataSet.
 * EstablishProvider must run first, because EstablishDataTiers, GetData and TestConnection all
 * call into mProviderIST. GetData picks a fresh DataSet or the existing one by acquisition type
 * and has the IFDCmpd analyzer fill it. It then links Samples to Compounds and, when present, to
 * CalibStandards by SplID. Both EstablishSetupParams overloads leave mISetupParams null, and that
 * null is what the analyzer and GetDepSessionObject receive.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Sherpa.BSTierInterface;
using Sherpa.DataTierInterface;
using Sherpa.SherpaBSTier;

using Topos.TPDBConnection;
using Topos.DatabaseTypes;
using Topos.ToposExceptions;
using Topos.TPDataTier;

namespace PelveVex.Data
{
	public class BSTIFDCmpdl : BSTier
	{
		private	ProviderIST							mProviderIST;
		private	IGetData							mIGetDataAnalyzer;
		private	ISetupParams						mISetupParams;

		//Has to be defined in every Browser and Session window object 
		public	BSTIFDCmpdl()
		{
			mRequeryEnable = true;
		}

		protected	override	Topos.TPDataTier.Provider	ProviderRef
		{
			get
			{
				return (mProviderIST);
			}
		}

		protected	override	void	EstablishDataTiers()
		{
			mIGetDataAnalyzer = mProviderIST.GetIFDCmpdFile();
		}

		protected	override	void	EstablishDepSessionObjects()
		{
		}

		protected	override	ISetupParams EstablishSetupParams()
		{
			mISetupParams = null;
			return (mISetupParams);
		}

		protected	override	ISetupParams EstablishSetupParams(Stream stream)
		{
			mISetupParams = null;
			return (mISetupParams);
		}

		protected	override	DataSet	GetData()
		{
			DataSet		dataSet;

			// AcquireNew and Append start from an empty DataSet. Requery and Thaw refill the held
			// mDataSet, but only when one exists. Any other case, including Requery or Thaw with
			// no DataSet, throws.
			if(mAcquisitionType == AcquisitionType.AcquireNew || 
				mAcquisitionType == AcquisitionType.Append)
			{
				dataSet = new DataSet();
				mIGetDataAnalyzer = mProviderIST.GetIFDCmpdFile();
			}
			else if(
				(mAcquisitionType == AcquisitionType.Requery ||
				mAcquisitionType == AcquisitionType.Thaw) &&
				mDataSet != null)
			{
				dataSet = mDataSet;
				mIGetDataAnalyzer = mProviderIST.GetIFDCmpdFile();
			}
			else
			{
				throw new BSTierException("Invalid or unsupported Data acquisition request for current Session");
			}			
			try
			{
				mIGetDataAnalyzer.GetSessionData(dataSet, mISetupParams);

				// CalibStandards is optional in the analyzer's output, so its relation is added
				// only when the table exists. The Compounds relation below is added
				// unconditionally and needs both Samples and Compounds with an SplID column.
				if(dataSet.Tables.Contains("CalibStandards"))
				{
					AddRelation(dataSet, "Samples", "SplID", 
					 			"CalibStandards", "SplID", 
					 			"SplCalib", false);
				}
				AddRelation(dataSet, "Samples", "SplID", 
					"Compounds", "SplID", 
					"SplComp", false);
			}
			catch(DataTierException e)
			{
				// Only data-tier failures are rewrapped as BSTierException; other exception types
				// pass through unchanged.
				throw new BSTierException("Failed getting Session Data", e);
			}

			return (dataSet);
		}

		public override void EstablishProvider(DBConnection dbCon)
		{
			mProviderIST = new ProviderIST();
			if (mProviderIST == null)
			{
				throw new BSTierException("Failed to get a valid file provider");
			}
		}

		public override DataSet GetBrowserData()
		{
			return (null);
		}

		public override ProviderType[] GetProviderList()
		{
			ProviderType []	retProvider;

			retProvider = new ProviderType[1];
			retProvider[0] = ProviderType.Db;

			return (retProvider);
		}

		public override bool HasAddinConnectionHandler()
		{
			return false;
		}

		public override void TestConnection()
		{
			IGenPurpose		iGenPurpose;

			iGenPurpose = mProviderIST.GetGenPurpose();
			try
			{
				iGenPurpose.TestConnection();
			}
			catch(DataTierException e)
			{
				// The message carries the provider's ISTConnection so the failing file is named.
				throw new BSTierException("Unable to open file - " + mProviderIST.ISTConnection, e);
			}
		}

		/// <summary>
		/// Returns mISetupParams, which this class only ever sets to null.
		/// </summary>
		public override	object	GetDepSessionObject()
		{
			return (mISetupParams);
		}
		//End generic operations

	}
}
