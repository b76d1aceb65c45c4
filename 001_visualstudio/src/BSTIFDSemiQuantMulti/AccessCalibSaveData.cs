using System.Data;
using System.Data.OleDb;
using Welbeto.TPDataTier;

namespace PelveVex.Data
{
	public class AccessCalibSaveData : MSAccessOLE, Sherpa.DataTierInterface.IGetData
	{
		public	AccessCalibSaveData(OleDbConnection connection):base(connection)
		{
			TableName = "CalibStandards";
			PrimaryKey = "CalibStdID";
		}

		private	void	SaveData(DataSet dataSet, Sherpa.BSTierInterface.ISetupParams brParam)
		{
			DataTable tbl;
			DataView vw;

			tbl = dataSet.Tables[TableName];
			vw = new DataView(tbl);
			vw.RowStateFilter = DataViewRowState.Added;
			Save(vw);
		}

		public			void	GetBrowserData(DataSet dataSet, Sherpa.BSTierInterface.ISetupParams brParam)
		{
		}

		public			void	GetSessionData(DataSet dataSet, Sherpa.BSTierInterface.ISetupParams brParam)
		{
			SaveData(dataSet, brParam);
		}
	}
}
