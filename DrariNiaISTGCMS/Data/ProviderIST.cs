using Topos.TPDataTier;
using Sherpa.DataTierInterface;

namespace PelveVex.Data
{
	/// <summary>
	/// Provides factory methods to instantiate different types of 
	/// Data access classes.
	/// </summary>
	public class ProviderIST : ProviderFileTxt
	{
		public ProviderIST()
		{
			//	Do nothing
		}
		
		public string ISTConnection
		{ 
			get {return Connection;}
		}

		/// <summary>
		/// Constructs an Ion Fragment Detection Quant File Data Accessor
		/// object.
		/// </summary>
		/// <returns>
		/// IGetData object giving access to the data access methods implementing
		/// the IGetData interface.
		/// </returns>
		public IGetData GetIFDQuantFile()
		{
			// With no connection, no accessor is built and null is returned, so callers must check
			// for null.
			if (Connection != null)
			{
				iGetData = new IFDQuantFile(Connection);
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return iGetData;
			}
			else
				return null;
		}

		/// <summary>
		/// Uses the given file path instead of Connection and leaves RestrictConnectionErrorMsg
		/// unset, unlike the overload without parameters.
		/// </summary>
		public IGetData GetIFDQuantFile(string file)
		{
			if (file != null)
			{
				iGetData = new IFDQuantFile(file);
				return iGetData;
			}
			else
				return null;
		}

		public IGetData GetIFDCmpdFile()
		{
			if (Connection != null)
			{
				iGetData = new IFDCmpdFile(Connection);
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return iGetData;
			}
			else
				return null;
		}		

		public IGetData GetIFDCalibFile()
		{
			if (Connection != null)
			{
				iGetData = new IFDCalibFile(Connection);
				iGetData.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return iGetData;
			}
			else
				return null;
		}		
		
		public IGetData GetIFDCalibFile(string file)
		{
			if (file != null)
			{
				iGetData = new IFDCalibFile(file);
				return iGetData;
			}
			else
				return null;
		}

		/// <summary>
		/// Constructs an Add On's factory object for miscellaneous operations 
		/// on a File Provider.
		/// </summary>
		/// <returns>
		/// IGenPurpose object, or null when no connection is set
		/// </returns>
		public IGenPurpose GetGenPurpose()
		{
			if (Connection != null)
			{
				IGenPurpose _genPurpose = new GenPurposeTxtFile(Connection);
				_genPurpose.RestrictConnectionErrorMsg = IsCriticalEncryption;
				return _genPurpose;
			}
			else
				return null;
		}

		/// <summary>
		/// Holds the accessor made most recently. Every factory call replaces it.
		/// </summary>
		private IGetData iGetData;
	}

}
