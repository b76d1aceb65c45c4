// Stand-in for the host's view framework (Sherpa.View, Sherpa.View.Research), its session contract
// (Topos.SessionTypes) and its view exceptions (Topos.SherpaExceptions). Only what the add-in's view
// and the host stand-in call: a ResearchView is a window with a main panel holding the grid.
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Sherpa.SherpaBSTier;
using Topos.SessionTypes;

namespace Topos.SessionTypes
{
	public enum ViewDataState { InitData, AddData, DataAdded, DataChanged }

	public interface ISession
	{
		BSTier SessionBSTier { get; }
		void SessionDataChanged();
	}
}

namespace Topos.SherpaExceptions
{
	public class ViewException : Exception
	{
		public ViewException(string message, Exception inner) : base(message, inner) { }
	}

	public class AddInException : Exception
	{
		public AddInException(string message) : base(message) { }
	}
}

namespace Sherpa.View
{
	[Serializable]
	public class SherpaViewProp
	{
		public string Name { get; set; }
	}

	public class ViewInfo
	{
		public ViewInfo(string addInName, string viewType, string viewTypeName, string viewName, object image, bool isDefault)
		{
			AddInName = addInName;
			ViewType = viewType;
			ViewTypeName = viewTypeName;
			ViewName = viewName;
			Image = image;
			IsDefault = isDefault;
		}

		public string AddInName { get; set; }
		public string ViewType { get; set; }
		public string ViewTypeName { get; set; }
		public string ViewName { get; set; }
		public object Image { get; set; }
		public bool IsDefault { get; set; }
	}

	public interface IViewAddInMgr
	{
		SherpaView GetView(Stream stream, ViewInfo viewInfo, ISession iSess);
		byte[] GetWhat();
	}

	public interface IViewAddInViewList
	{
		ViewInfo[] GetViewList(string dataTypeName);
	}

	public class SherpaView : Form
	{
		public SherpaView() { }

		public SherpaView(SherpaViewProp prop, ISession iSess)
		{
			Prop = prop;
			Session = iSess;
			Text = prop.Name;
		}

		public SherpaViewProp Prop { get; private set; }
		public ISession Session { get; private set; }

		public virtual void InitializeView(DataSet dataSet, ViewDataState dataInit) { }
	}
}

namespace Sherpa.View.Research
{
	using Sherpa.View;

	[Serializable]
	public class ResearchProp : SherpaViewProp
	{
	}

	public class ResearchView : SherpaView
	{
		private Panel mPanelMain = new Panel();
		private UltraGrid mGrid = new UltraGrid();

		public ResearchView() { Build(); }

		public ResearchView(SherpaViewProp prop, ISession iSess) : base(prop, iSess) { Build(); }

		private void Build()
		{
			mPanelMain.Dock = DockStyle.Fill;
			mGrid.Dock = DockStyle.Fill;
			mPanelMain.Controls.Add(mGrid);
			Controls.Add(mPanelMain);
		}

		protected Panel PanelMain { get { return mPanelMain; } }
		public UltraGrid Grid { get { return mGrid; } }
		protected DataSet SessData { get; private set; }

		protected virtual void InitializeDesignerView() { }
		protected virtual void InitializeStandardView() { }
		protected virtual void InitializeGrid() { }

		public override void InitializeView(DataSet dataSet, ViewDataState dataInit)
		{
			SessData = dataSet;
			mGrid.SetDataBinding(dataSet, dataSet.Tables[0].TableName);
			InitializeStandardView();
			InitializeGrid();
		}

		/// <summary>Tells the session (and so the host) that the view changed the session's data.</summary>
		protected void SessionDataChanged()
		{
			mGrid.RefreshRows();
			Session.SessionDataChanged();
		}
	}
}
