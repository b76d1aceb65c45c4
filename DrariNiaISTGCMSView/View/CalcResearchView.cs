/*
 * Provides a plug-in that builds a grid view of samples and their compounds, lets the user pick an
 * internal standard, and saves the results. ViewAddInMgr answers the host's view list. It then
 * builds CalcResearchView either fresh with a numbered name or from a binary stream, where
 * ViewPropBinder limits which types can be read. CalcResearchView binds to the session's Samples
 * and Compounds tables, joined by the SplComp relation. Set Internal Std divides each compound's
 * area by the chosen compound's area, then scales by the entered concentration. Save writes
 * through the session's IBSTierIST object and then disables both toolbar buttons.
 */
using System;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using Topos.SessionTypes;
using Sherpa.View;
using Sherpa.View.Research;
using System.Windows.Forms;
using PelveVex.Intf;
using Topos.Utility;

namespace PelveVex.View
{
    public class ViewAddInMgr : Sherpa.View.IViewAddInMgr, IViewAddInViewList
    {
        /// <summary>
        /// Holds the last number handed out by GetViewCnt; it is used only to build the default
        /// name of a new view.
        /// </summary>
        private int mViewCnt;
        /// <summary>
        /// Maps each view name to how many views of that name this manager has created; the count
        /// lives per manager instance.
        /// </summary>
        private System.Collections.SortedList mViewNames;

        public ViewAddInMgr()
        {
			mViewNames = new System.Collections.SortedList();
        }

        /// <summary>
        /// Seeds a missing name with 0, then increments and stores the count, so the first call for
        /// a name returns 1 and the second returns 2, giving names such as "CalcResearchView 1" and
        /// "CalcResearchView 2".
        /// </summary>
        private int GetViewCnt(string view)
        {
            int cnt = 0;
            object theCnt = mViewNames[view];
            if (theCnt == null)
            {
                theCnt = cnt;
                mViewNames.Add(view, theCnt);
            }

            cnt = (int)theCnt;
            cnt++;
            mViewNames[view] = cnt;
            return cnt;
        }

        public SherpaView GetView(System.IO.Stream stream, ViewInfo viewInfo, ISession iSess)
		{
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = 
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); 
            // The binder limits the types the formatter may create to SherpaViewProp and its
            // subclasses from the host assembly.
            bf.Binder = new ViewPropBinder();
           
            SherpaView view = null;

			// Any ViewTypeName other than CalcResearchView falls to the else branch and raises
			// AddInException.
			if (viewInfo.ViewTypeName.CompareTo ("CalcResearchView") == 0)
			{
				// Need ViewType as Reseach View for compare
				viewInfo.ViewType = "ResearchView";
				// A null stream means a new view with default ResearchProp settings, so no
				// deserialization happens.
				if (stream == null)
				{
					SherpaViewProp prop = new ResearchProp();
					mViewCnt = GetViewCnt("CalcResearchView");
					prop.Name = "CalcResearchView " + mViewCnt;
					view = new CalcResearchView(prop, iSess);
				}
				else
				{                  
					try
					{					
						// A type rejected by ViewPropBinder surfaces here as
						// SerializationException and is wrapped like any other read failure.
						SherpaViewProp prop = (SherpaViewProp) bf.Deserialize(stream);
						view = new CalcResearchView(prop, iSess);
					}
					catch(System.Runtime.Serialization.SerializationException ex)
					{
						throw new Topos.SherpaExceptions.ViewException("Failed reading SemiQuantCalc View Properties", ex);
					}
					catch(System.Reflection.TargetInvocationException ex)
					{
						throw new Topos.SherpaExceptions.ViewException("Failed reading SemiQuantCalc View Properties", ex);
					}
					catch(System.SystemException ex)
					{
						throw new Topos.SherpaExceptions.ViewException("Failed reading SemiQuantCalc View Properties", ex);
					};
				}
			}
			else
			{
				string msg = String.Format("View Type '{0}' could not be found in Add In '{1}' ", viewInfo.ViewTypeName, viewInfo.AddInName);
				throw new Topos.SherpaExceptions.AddInException(msg);
			}
			return view;
		}

        public byte[] GetWhat()
        {
            // Add-in key placeholder: supply the real 64-byte value.
            byte [] w = new byte[64];

            return w;
        }

        /// <summary>
        /// Always returns exactly one entry; only the display name changes, to the database-save
        /// wording when dataTypeName is exactly "Quant".
        /// </summary>
        public ViewInfo[] GetViewList(string dataTypeName)
        {
            string viewName = "SemiQuant Calculation View";
            if (dataTypeName == "Quant")
                viewName = "Save to Database View";

            ViewInfo[] views = new ViewInfo[1];
            views[0] = new ViewInfo("LorleZa", "ResearchView", "CalcResearchView", viewName, null, false);
            return views;
        }

        /// <summary>
        /// Restricts stored view properties to the host's view property types.
        /// </summary>
        private sealed class ViewPropBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The assembly name is ignored and the type name is looked up only in SherpaViewProp's
            /// assembly, so an unknown name and a type outside the SherpaViewProp hierarchy both
            /// throw.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = typeof(SherpaViewProp).Assembly.GetType(typeName);
                if (type == null || !typeof(SherpaViewProp).IsAssignableFrom(type))
                    throw new System.Runtime.Serialization.SerializationException("Unexpected type in View Properties: " + typeName);
                return type;
            }
        }
    }

    //////////////////////////////////////////////////////////////////
    // View
    //////////////////////////////////////////////////////////////////

    public class CalcResearchView : ResearchView
	{        
        /// <summary>
        /// mIBSTierIST stays null when the session has no dependent object; in that case the
        /// constructor disables the buttons that would use it.
        /// </summary>
        private ISession mISession;
        private string mPrimaryTable;
        private IBSTierIST mIBSTierIST;
        private UltraGridColumn mUGColCompound;
        private UltraGridColumn mUGColArea;		
        private UltraGridColumn mUGColSplID;		
        /// <summary>
        /// The name and concentration of the last internal standard set, shared across all samples;
        /// they are reused only to prefill the dialog when the same compound is chosen again.
        /// </summary>
        private string mIntStd = "";
        private double mIntStdConc = 0;
        /// <summary>
        /// Set by InitializeGrid from whether Samples has an InternalStdCompound column, and it
        /// decides which save path the toolbar takes.
        /// </summary>
        private bool mIsSemiQuant = true;

        private System.Windows.Forms.Panel pnlToolbar;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ToolBarButton tbBtnSave;
        private System.Windows.Forms.ToolBarButton tbBtnSetIS;
        private System.Windows.Forms.Label lblISTIntStd;
        private System.Windows.Forms.Label lblISPrompt;
        private System.ComponentModel.IContainer components;

        public CalcResearchView()
        {
            InitializeComponent();
        }
        
        public CalcResearchView(SherpaViewProp prop, ISession iSess) : base(prop, iSess)
        {
            InitializeComponent();

            mISession = iSess;
            // Both buttons are enabled only while the session's dependent object reports unsaved
            // data; Set IS always mirrors Save.
            if (iSess.SessionBSTier.GetDepSessionObject() != null)
            {
                mIBSTierIST = (IBSTierIST)iSess.SessionBSTier.GetDepSessionObject();
                tbBtnSave.Enabled = !(mIBSTierIST.IsSaved());
                tbBtnSetIS.Enabled = tbBtnSave.Enabled;
            }
            else
            {
                tbBtnSave.Enabled = false;
                tbBtnSetIS.Enabled = tbBtnSave.Enabled;
            }

            Grid.Selected.Rows.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// In the designer view the toolbar is hidden and taken out of PanelMain, and the grid
        /// binds to the first session table if any exists.
        /// </summary>
        protected override void InitializeDesignerView()
        {
            SuspendLayout();

            this.Grid.Selected.Rows.Clear();
            this.pnlToolbar.Hide();

            base.InitializeDesignerView();  

		    if (this.SessData.Tables.Count > 0)
                this.Grid.DataMember = this.SessData.Tables[0].TableName;  

            this.PanelMain.Controls.Remove(this.pnlToolbar);
            ResumeLayout(); 
        }

        /// <summary>
        /// Puts the toolbar back into PanelMain, which InitializeDesignerView removed, then expands
        /// the first row so its compounds show.
        /// </summary>
        protected override void InitializeStandardView()
        {
            this.SuspendLayout ();  
 
            base.InitializeStandardView();  

            this.pnlToolbar.Show();
            this.PanelMain.Controls.Add(this.pnlToolbar);
		
            if (mPrimaryTable != null)
                this.Grid.DataMember = mPrimaryTable;

            this.ResumeLayout();

            this.Grid.Selected.Rows.Clear();
            if (Grid.Rows.Count > 0)
            {
                Grid.Rows[0].ExpandAll();
            }
        }

        public override void InitializeView (System.Data.DataSet dataSet, ViewDataState dataInit)
        {      
            // Other data states are ignored entirely, including the base call; only these three
            // refresh the grid and the button state.
            if (dataInit == ViewDataState.InitData  ||
                dataInit == ViewDataState.AddData   ||
                dataInit == ViewDataState.DataAdded )
            {
                base.InitializeView(dataSet, dataInit);
                if (mIBSTierIST != null)
                {
                    tbBtnSave.Enabled = !(mIBSTierIST.IsSaved());
                    tbBtnSetIS.Enabled = tbBtnSave.Enabled;
                }
            }
        }

        /// <summary>
        /// Requires a Samples table and a SplComp band with Compound, Area and SplID columns,
        /// otherwise the lookups below throw.
        /// </summary>
        protected override void InitializeGrid()
        {
			base.InitializeGrid(); 

            this.Grid.DisplayLayout.Override.SelectTypeRow = SelectType.Single;
            this.Grid.DisplayLayout.Override.CellClickAction = CellClickAction.RowSelect;
            this.Grid.DisplayLayout.ViewStyleBand = ViewStyleBand.Vertical; // Vertical View Style
		
            // The selection handlers are attached only in semi-quant mode, so the
            // internal-standard label updates only there.
            if (SessData.Tables["Samples"].Columns.Contains(("InternalStdCompound")))
            {              
                mIsSemiQuant = true;          
                Grid.AfterSelectChange += new AfterSelectChangeEventHandler(this.AfterSelectChange);
                Grid.BeforeSelectChange += new BeforeSelectChangeEventHandler(this.BeforeSelectChange);
            }
            else
            {
                mIsSemiQuant = false;
                this.tbBtnSetIS.Visible = false;
                this.lblISPrompt.Visible = false;
            }
            // Cached columns let the toolbar handler read cells of the selected compound row
            // without name lookups.
            mUGColCompound  = this.Grid.DisplayLayout.Bands["SplComp"].Columns["Compound"];
            mUGColArea      = this.Grid.DisplayLayout.Bands["SplComp"].Columns["Area"];
            mUGColSplID     = this.Grid.DisplayLayout.Bands["SplComp"].Columns["SplID"];


            if (Grid.Rows.Count > 0)
            {
                Grid.Rows[0].ExpandAll();
            }
        }

        public DataSet GetSessionDataSet()
        {
            return SessData;
        }

        /// <summary>
        /// Scans Samples linearly and compares each SplID, unboxed as int, with the requested ID.
        /// </summary>
        private DataRow GetDataRow(DataSet ds, int splID)
        {
            DataRow row = null;
            DataTable dataTable = ds.Tables["Samples"];


            for (int i=0; i<dataTable.Rows.Count; i++)
            {
                row = dataTable.Rows[i];
                if ((int)row["SplID"] == splID)
                {
                    break;
                }
            }
            return row;
        }	

        /// <summary>
        /// Each child compound's Area divided by intStdArea gives its response factor; with an
        /// internal standard area of 500, a compound area of 1500 gives 3 and the standard itself
        /// gives 1.
        /// </summary>
        private bool CalcResponseFactors(double intStdArea, DataRow sampRow)
        {
            DataSet ds = SessData;
            DataTable dataTable = ds.Tables["Compounds"];
            DataRelation dataRelation = ds.Relations["SplComp"];	

            if (sampRow != null)
            {
                DataRow [] compRows = sampRow.GetChildRows(dataRelation);	
                double area; 
                int areaIndex = dataTable.Columns.IndexOf("Area");
                int resFactIndex = dataTable.Columns.IndexOf("ResponseFactor");
                double resFact;
                string strResFact;

                foreach (DataRow compRow in compRows)
                {	
                    area = Convert.ToDouble(compRow[areaIndex].ToString());
                    resFact = area/intStdArea;
                    strResFact = Utils.FormatDouble(resFact,2);
                    // The quotient is passed through Utils.FormatDouble with 2 and parsed back, so
                    // the stored value is that text, not the raw quotient.
                    compRow[resFactIndex] = Convert.ToDouble(strResFact);	// reformatted resFact
                }
            }
            return true;
        }

        /// <summary>
        /// Concentration is response factor times internal standard concentration; a factor of 3
        /// with a concentration of 2 gives 6 before formatting.
        /// </summary>
        private void CalcSemiQuant(double intStdConc, DataRow sampRow)
        {
            DataSet ds = SessData;
            DataTable dataTable = ds.Tables["Compounds"];
            DataRelation dataRelation = ds.Relations["SplComp"];	

            double conc;
            string strConc;
            int resFactIndex = dataTable.Columns.IndexOf("ResponseFactor");
            int concIndex = dataTable.Columns.IndexOf("ConcSemiQuant");
            DataRow [] compRows = sampRow.GetChildRows(dataRelation);

            foreach (DataRow compRow in compRows)
            {	
                // The cell is unboxed as float, so the ResponseFactor column must store Single
                // values or this cast throws.
                double resFact = (float)compRow[resFactIndex];        
                conc = resFact * intStdConc;
                strConc = Utils.FormatDouble(conc,2);
                compRow[concIndex] = Convert.ToDouble(strConc);	
            }
        }

        /// <summary>
        /// Blanks ConcSemiQuant for every compound of every sample, not only the sample whose
        /// standard changed.
        /// </summary>
        private void ClearSemiQuant()
        {
            DataSet ds = SessData;
            DataTable samplesTable = ds.Tables["Samples"];
            DataTable compTable = ds.Tables["Compounds"];
            DataRelation dataRelation = ds.Relations["SplComp"];	

            int concIndex = compTable.Columns.IndexOf("ConcSemiQuant");

            for (int i=0; i< samplesTable.Rows.Count; i++)
            {
                DataRow sampRow = samplesTable.Rows[i];
                DataRow [] compRows = sampRow.GetChildRows(dataRelation);

                foreach (DataRow compRow in compRows)
                {	
                    compRow[concIndex] = System.DBNull.Value;	
                }
            }
        }

        /// <summary>
        /// Notifying the base after the save lets other views refresh; the buttons are then
        /// disabled, because the data now counts as saved.
        /// </summary>
        private void SaveToDatabase()
        {
            Cursor.Current = Cursors.WaitCursor;
            mIBSTierIST.Save();      
            base.SessionDataChanged();
            tbBtnSave.Enabled = false;
            tbBtnSetIS.Enabled = tbBtnSave.Enabled;
            Cursor.Current = Cursors.Default;
        }

        #region event handlers

        private void BeforeSelectChange(object sender, BeforeSelectChangeEventArgs e)
        {}

        /// <summary>
        /// Acts only on a single selection; for a compound row it shows the internal standard of
        /// the parent sample.
        /// </summary>
        private void AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            Selected sel = Grid.Selected;
            if (sel.Rows.Count == 1)
            {
                UltraGridRow row;
                if (sel.Rows[0].ParentRow != null)
                    row = sel.Rows[0].ParentRow;    // for a compound row, use the sample row
                else
                    row = sel.Rows[0];


                if (row.Cells != null && row.Cells.Contains("InternalStdCompound"))
                {
                    object data = row.Cells["InternalStdCompound"].Value;
                    // A DBNull standard clears the label; a DBNull concentration leaves just the
                    // compound name.
                    if (data != System.DBNull.Value)
                    {
                        lblISTIntStd.Text = data.ToString();
                        data = row.Cells["InternalStdConc"].Value;
                        if (data != System.DBNull.Value)
                            lblISTIntStd.Text += " (conc = " + data.ToString() + ")";
                    }
                    else
                        lblISTIntStd.Text = "";
                }
            }     
        }
        #endregion event handlers

        /// <summary>
        /// The button Tag strings set here, ISTSave and ISTSetIS, are the keys toolBar1_ButtonClick
        /// dispatches on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CalcResearchView));
            this.pnlToolbar = new System.Windows.Forms.Panel();
            this.lblISTIntStd = new System.Windows.Forms.Label();
            this.lblISPrompt = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.tbBtnSave = new System.Windows.Forms.ToolBarButton();
            this.tbBtnSetIS = new System.Windows.Forms.ToolBarButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.pnlToolbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlToolbar
            // 
            this.pnlToolbar.Controls.Add(this.lblISTIntStd);
            this.pnlToolbar.Controls.Add(this.lblISPrompt);
            this.pnlToolbar.Controls.Add(this.toolBar1);
            this.pnlToolbar.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlToolbar.Location = new System.Drawing.Point(0, 0);
            this.pnlToolbar.Name = "pnlToolbar";
            this.pnlToolbar.Size = new System.Drawing.Size(728, 44);
            this.pnlToolbar.TabIndex = 0;
            // 
            // lblISTIntStd
            // 
            this.lblISTIntStd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblISTIntStd.Location = new System.Drawing.Point(256, 16);
            this.lblISTIntStd.Name = "lblISTIntStd";
            this.lblISTIntStd.Size = new System.Drawing.Size(464, 16);
            this.lblISTIntStd.TabIndex = 3;
            // 
            // lblISPrompt
            // 
            this.lblISPrompt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblISPrompt.Location = new System.Drawing.Point(176, 16);
            this.lblISPrompt.Name = "lblISPrompt";
            this.lblISPrompt.Size = new System.Drawing.Size(80, 16);
            this.lblISPrompt.TabIndex = 2;
            this.lblISPrompt.Text = "Internal Std:";
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbBtnSave,
            this.tbBtnSetIS});
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(728, 42);
            this.toolBar1.TabIndex = 1;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // tbBtnSave
            // 
            this.tbBtnSave.ImageIndex = 0;
            this.tbBtnSave.Tag = "ISTSave";
            this.tbBtnSave.Text = "Save to DB...";
            this.tbBtnSave.ToolTipText = "Save Samples to Database";
            // 
            // tbBtnSetIS
            // 
            this.tbBtnSetIS.ImageIndex = 1;
            this.tbBtnSetIS.Tag = "ISTSetIS";
            this.tbBtnSetIS.Text = "Set Internal Std";
            this.tbBtnSetIS.ToolTipText = "Set the Selected Compound as Internal Standard";
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CalcResearchView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(728, 414);
            this.Controls.Add(this.pnlToolbar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CalcResearchView";
            this.Load += new System.EventHandler(this.CalcResearchView_Load);
            this.Controls.SetChildIndex(this.pnlToolbar, 0);
            this.pnlToolbar.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Moves the toolbar from the form itself into PanelMain once the view loads.
        /// </summary>
        private void CalcResearchView_Load(object sender, System.EventArgs e)
        {
            this.Controls.Remove(this.pnlToolbar);
            this.PanelMain.Controls.Add(this.pnlToolbar);
        }

        private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if ((string)e.Button.Tag == "ISTSave")
            {               
                // In semi-quant mode the save dialog is prefilled from, and writes back to, only
                // the first Samples row.
                if (mIsSemiQuant)
                {
                    GetSampleInfoDlg dlg = new GetSampleInfoDlg();
                    DataTable dataTable = SessData.Tables ["Samples"];
                    object data = dataTable.Rows[0]["SampleName"];
                    // DBNull is not null, so a DBNull field reaches the dialog as an empty string.
                    if (data != null) 
                    {
                        dlg.SampleName = data.ToString();
                    }
                    data = dataTable.Rows[0]["Operator"];
                    if (data != null) 
                    {
                        dlg.Operator = data.ToString();
                    }
                    data = dataTable.Rows[0]["Comment"];
                    if (data != null) 
                    {
                        dlg.Comment = data.ToString();
                    }
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {   
                        // Lets pending paint messages run after the dialog closes, before the
                        // blocking save.
                        System.Windows.Forms.Application.DoEvents();

                        dataTable.Rows[0]["SampleName"] = dlg.SampleName;
                        dataTable.Rows[0]["Operator"] = dlg.Operator;
                        dataTable.Rows[0]["Comment"] = dlg.Comment;
                        dataTable.Rows[0]["AcqDate"] = DateTime.Now;
                        SaveToDatabase();
                    }
                    dlg.Dispose();
                }
                else
                {
                    // Without internal standard data, no dialog appears; every sample's AcqDate is
                    // stamped and the data saved.
                    DataTable dataTable = SessData.Tables ["Samples"];
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                        dataTable.Rows[i]["AcqDate"] = DateTime.Now;
                    SaveToDatabase();
                }
            }
            else if ((string)e.Button.Tag == "ISTSetIS")
            {
                // A selected row from any band other than SplComp, such as a sample row, counts as
                // no compound.
                bool noCompoundSelected = false;
                if (Grid.Selected.Rows.Count == 0)
                    noCompoundSelected = true;
                else if (Grid.Selected.Rows[0].Band.ToString() != "SplComp")
                    noCompoundSelected = true;
                if (noCompoundSelected)
                {                                                         
                    MessageBox.Show("Please select a compound.", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);                    
                    return;
                }

                string compName = Grid.Selected.Rows[0].Cells[mUGColCompound].Value.ToString();
                int splID = (int)Grid.Selected.Rows[0].Cells[mUGColSplID].Value;

                // Display conc of previous int std.
                DataRow dataRow = GetDataRow(SessData, splID);
                double intStdConc=0;
                // The previous concentration is offered only when the same compound name is chosen
                // again; otherwise the dialog starts at 0.
                if (compName == mIntStd) // Set conc only from previous.
                {
                    intStdConc = mIntStdConc;
                }            

                SemiQuantConcDlg dlg = new SemiQuantConcDlg(compName, intStdConc);
                DialogResult result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {                 
                    lblISTIntStd.Text = compName;
                    mIntStd = compName;
                    mIntStdConc = dlg.IntStdConc;

                    // The area comes from the selected compound row itself, so the chosen standard
                    // gets a response factor of 1.
                    string area = Grid.Selected.Rows[0].Cells[mUGColArea].Value.ToString();
                    double intStdArea = Convert.ToDouble(area);  

                    // CalcResponseFactors always returns true, so this branch always runs.
                    if (CalcResponseFactors(intStdArea, dataRow))
                    {
                        dataRow["InternalStdCompound"] = compName;

                        double conc = dlg.IntStdConc;
                        // A concentration of 0 skips the semi-quant step and blanks ConcSemiQuant
                        // for all samples, and InternalStdConc is left as it was.
                        if (conc != 0)
                        {
                            lblISTIntStd.Text += " (conc = " + conc.ToString() + ")";
                            CalcSemiQuant(conc, dataRow);							
                            dataRow["InternalStdConc"] = conc;
                        }
                        else
                            ClearSemiQuant();
                    }
                    // Runs after any dialog OK, even when the concentration was 0, so the view
                    // refreshes with the new response factors.
                    base.SessionDataChanged(); 
                }  
                dlg.Dispose();
            }
        }
    }
}
