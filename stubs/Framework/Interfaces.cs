// Stand-in for the host framework's data-tier contracts (Sherpa.BSTierInterface, Sherpa.DataTierInterface).
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization;

namespace Sherpa.BSTierInterface
{
	public interface ISetupParams
	{
		bool ParamsSave { get; }
		void Save(Stream stream);
	}

	public enum ParamSource { Browser, Manual }
}

namespace Sherpa.DataTierInterface
{
	using Sherpa.BSTierInterface;

	public interface IGetData
	{
		bool RestrictConnectionErrorMsg { get; set; }
		void GetBrowserData(DataSet dataSet, ISetupParams setupParam);
		void GetSessionData(DataSet dataSet, ISetupParams setupParam);
	}

	public interface IGenPurpose
	{
		bool RestrictConnectionErrorMsg { get; set; }
		void TestConnection();
	}

	/// <summary>Query parameters of a browser session; serialized with core types only.</summary>
	[Serializable]
	public abstract class BrowserParam : ISetupParams, ISerializable
	{
		protected ParamSource mSource;

		protected BrowserParam()
		{
			SampleIDs = new ArrayList();
			StartDate = DateTime.Today;
			EndDate = DateTime.Now;
		}

		protected BrowserParam(SerializationInfo info, StreamingContext ctxt)
		{
			StartDate = info.GetDateTime("StartDate");
			EndDate = info.GetDateTime("EndDate");
			SampleIDs = (ArrayList)info.GetValue("SampleIDs", typeof(ArrayList));
			mSource = (ParamSource)info.GetInt32("Source");
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("StartDate", StartDate);
			info.AddValue("EndDate", EndDate);
			info.AddValue("SampleIDs", SampleIDs);
			info.AddValue("Source", (int)mSource);
		}

		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public ArrayList SampleIDs { get; set; }
		public virtual bool ParamsSave { get { return true; } }

		public virtual object GetParam() { return mSource; }
		public virtual void SetParam(object param) { mSource = (ParamSource)param; }
		public abstract void Save(Stream stream);
	}
}
