using System;
using System.Data;
using Welbeto.TPDataTier;
using Welbeto.WelbetoExceptions;

using Sherpa.DataTierInterface;
namespace PelveVex.Data
{
    public partial class ProviderIST : Provider
    {

		public	string		ISTConnection
		{
			get
			{
				return((string)AppSettingsReader.GetValue("ISTFilename", typeof(String)));
			}
			set
			{
				HelperAppSettingsWriter appSettings = new HelperAppSettingsWriter();
				appSettings.SetValue("ISTFilename", typeof(String), value);
			}
		}

		public	IGetData	GetIFDCmpdFile()
		{
			string				connection;

			connection = ISTConnection;
			if(connection != null)
			{
				IGetData		iGetData = new IFDCmpdFile(connection);
				return(iGetData);
			}
			else
				return (null);
		}

		public	IGetData	GetIFDQuantFile()
		{
			string				connection;

			connection = ISTConnection;
			if(connection != null)
			{
				IGetData		iGetData = new IFDQuantFile(connection);
				return(iGetData);
			}
			else
				return (null);
		}

	}
    // End ProviderIST

}
//End namespace PelveVex.Data
