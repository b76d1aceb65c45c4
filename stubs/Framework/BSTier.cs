// Stand-in for the host framework's business tier (Sherpa.SherpaBSTier of the Sherpa/Topos browser host).
// Only the members the add-in and the host stand-in call; the lifecycle is the host's order of calls.
using System;
using System.Collections;
using System.Data;
using System.IO;
using Sherpa.BSTierInterface;
using Topos.DatabaseTypes;
using Topos.TPDataTier;
using Topos.TPDBConnection;

namespace Sherpa.SherpaBSTier
{
	public class BSTierInfo
	{
		public BSTierInfo(string dataTypeName) { DataTypeName = dataTypeName; }
		public string DataTypeName { get; private set; }
	}

	/// <summary>A setup tool shown by the host before acquiring data (an add-in dialog).</summary>
	public interface IBSTierSetup
	{
		System.Windows.Forms.DialogResult ShowDialog();
	}

	public interface IAddInMgr
	{
		BSTier GetBSTier(BSTierInfo bsTierInfo);
		ArrayList GetDataTypeList();
		byte[] GetWhat();
	}

	public abstract class BSTier
	{
		protected bool mRequeryEnable;
		protected bool mAppendEnable;
		protected bool mDeleteEnabled;
		protected bool mIsNewAddInViews;
		protected string mAddInViewAssem;
		protected AcquisitionType mAcquisitionType;
		protected DataSet mDataSet;
		private ISetupParams mSetupParams;

		protected abstract Provider ProviderRef { get; }
		protected abstract void EstablishDataTiers();
		protected abstract void EstablishDepSessionObjects();
		protected virtual IBSTierSetup InvokeBSTierSetup() { return null; }
		protected abstract ISetupParams EstablishSetupParams();
		protected abstract ISetupParams EstablishSetupParams(Stream stream);
		protected abstract DataSet GetData();

		public abstract void EstablishProvider(DBConnection dbCon);
		public abstract DataSet GetBrowserData();
		public abstract ProviderType[] GetProviderList();
		public virtual bool HasAddinConnectionHandler() { return false; }
		public abstract void TestConnection();
		public virtual object GetDepSessionObject() { return null; }

		// The host's side of the lifecycle
		public void Connect(DBConnection dbCon)
		{
			EstablishProvider(dbCon);
			ProviderRef.ConnectionString = dbCon.ConnectionString;
			EstablishDataTiers();
		}

		public ISetupParams SetupParams { get { return mSetupParams; } }

		public ISetupParams NewSetupParams() { return mSetupParams = EstablishSetupParams(); }

		public ISetupParams ReadSetupParams(Stream stream) { return mSetupParams = EstablishSetupParams(stream); }

		public IBSTierSetup GetSetupTool() { return InvokeBSTierSetup(); }

		public DataSet Acquire(AcquisitionType acquisitionType)
		{
			mAcquisitionType = acquisitionType;
			mDataSet = GetData();
			EstablishDepSessionObjects();
			return mDataSet;
		}

		public DataSet SessionData { get { return mDataSet; } }

		public string AddInViewAssembly { get { return mAddInViewAssem; } }

		protected void AddRelation(DataSet dataSet, string parentTable, string parentCol,
			string childTable, string childCol, string relationName, bool createConstraints)
		{
			dataSet.Relations.Add(relationName, dataSet.Tables[parentTable].Columns[parentCol],
				dataSet.Tables[childTable].Columns[childCol], createConstraints);
		}
	}
}
