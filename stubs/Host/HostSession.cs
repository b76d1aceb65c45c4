// Stand-in for the Sherpa browser host: it does the host's part for one session and no more. It loads
// the add-in, makes the BSTier for the data type asked, hands it the connection, tests the connection,
// shows the add-in's setup tool, acquires the data, prints the session's tables, saves or reopens query
// parameters, and opens the add-in's view from the assembly the BSTier names.
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sherpa.BSTierInterface;
using Sherpa.SherpaBSTier;
using Sherpa.View;
using Topos.DatabaseTypes;
using Topos.SessionTypes;
using Topos.TPDBConnection;

namespace Host
{
	public class HostSession : ISession
	{
		public const string AddInAssembly = "DrariNiaISTGCMS";

		private IAddInMgr mAddIn;
		private string mDataType;
		private BSTier mBSTier;

		public HostSession(string dataType, string connection)
		{
			mAddIn = (IAddInMgr)CreateImplementation(AddInAssembly, typeof(IAddInMgr));
			if (!mAddIn.GetDataTypeList().Contains(dataType))
				throw new ArgumentException("The add-in offers no data type '" + dataType + "'");
			mDataType = dataType;
			mBSTier = mAddIn.GetBSTier(new BSTierInfo(dataType));
			mBSTier.Connect(new DBConnection(connection));
		}

		public BSTier SessionBSTier { get { return mBSTier; } }
		public DataSet SessionData { get { return mBSTier.SessionData; } }
		public TextWriter Output = Console.Out;

		public ArrayList DataTypes { get { return mAddIn.GetDataTypeList(); } }

		/// <summary>Loads an add-in assembly from the host's folder and makes its implementation of a host interface.</summary>
		public static object CreateImplementation(string assemblyName, Type contract)
		{
			foreach (Type type in Assembly.Load(assemblyName).GetExportedTypes())
			{
				if (contract.IsAssignableFrom(type) && !type.IsAbstract)
					return Activator.CreateInstance(type);
			}
			throw new InvalidOperationException(assemblyName + " has no " + contract.Name);
		}

		/// <summary>
		/// Makes the setup parameters (read from a saved query when one is given) and shows the
		/// add-in's setup tool through showSetup; false when the user cancels it.
		/// </summary>
		public bool Setup(string queryIn, string queryOut, Func<IBSTierSetup, DialogResult> showSetup)
		{
			ISetupParams setupParams;
			if (queryIn != null)
			{
				using (Stream stream = File.OpenRead(queryIn))
					setupParams = mBSTier.ReadSetupParams(stream);
			}
			else
				setupParams = mBSTier.NewSetupParams();

			IBSTierSetup setupTool = mBSTier.GetSetupTool();
			if (setupTool != null && showSetup(setupTool) != DialogResult.OK)
				return false;

			if (queryOut != null && setupParams != null && setupParams.ParamsSave)
			{
				using (Stream stream = File.Create(queryOut))
					setupParams.Save(stream);
			}
			return true;
		}

		public DataSet Acquire()
		{
			return mBSTier.Acquire(AcquisitionType.AcquireNew);
		}

		/// <summary>Opens the add-in's first view for the data type, initialised with the session's data.</summary>
		public SherpaView OpenView(Stream viewProps)
		{
			string viewAssembly = mBSTier.AddInViewAssembly;
			foreach (string dataType in mAddIn.GetDataTypeList())
			{
				// a BSTier naming no view assembly shows the views of its add-in
				if (viewAssembly == null)
					viewAssembly = mAddIn.GetBSTier(new BSTierInfo(dataType)).AddInViewAssembly;
			}
			object viewAddIn = CreateImplementation(viewAssembly, typeof(IViewAddInMgr));
			ViewInfo viewInfo = ((IViewAddInViewList)viewAddIn).GetViewList(mDataType)[0];
			SherpaView view = ((IViewAddInMgr)viewAddIn).GetView(viewProps, viewInfo, this);
			view.InitializeView(mBSTier.SessionData, ViewDataState.InitData);
			return view;
		}

		public void SessionDataChanged()
		{
			Output.WriteLine("-- the view changed the session's data --");
			PrintTables();
		}

		public void PrintTables()
		{
			foreach (DataTable table in mBSTier.SessionData.Tables)
			{
				Output.WriteLine("== {0} ({1} rows) ==", table.TableName, table.Rows.Count);
				string[] cells = new string[table.Columns.Count];
				for (int i = 0; i < cells.Length; i++)
					cells[i] = table.Columns[i].ColumnName;
				Output.WriteLine(String.Join(" | ", cells));
				foreach (DataRow row in table.Rows)
				{
					for (int i = 0; i < cells.Length; i++)
						cells[i] = row[i].ToString();
					Output.WriteLine(String.Join(" | ", cells));
				}
			}
			foreach (DataRelation relation in mBSTier.SessionData.Relations)
				Output.WriteLine("relation {0}: {1}.{2} -> {3}.{4}", relation.RelationName, relation.ParentTable.TableName,
					relation.ParentColumns[0].ColumnName, relation.ChildTable.TableName, relation.ChildColumns[0].ColumnName);
		}
	}
}
