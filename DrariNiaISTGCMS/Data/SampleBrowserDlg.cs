/*
 * Edits a SampleBrowserParam. The constructor copies it into the controls, and ApplyParams copies
 * the controls back whenever Browse or OK is pressed. Browse then lists each row of the business
 * tier's Samples browser table. OK replaces SampleIDs with the IDs of the selected rows, but only
 * after a browse. In the semi-quant variant the method and calibration controls are hidden, so
 * they store an empty method list and no calibration data.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;

namespace PelveVex.Data
{
	/// <summary>
	/// SampleBrowserDlg - setup tool of the Quant database session: date choice, operators,
	/// methods, compound and calibration options, and a browse list whose chosen samples
	/// become SampleIDs.
	/// </summary>
	public class SampleBrowserDlg : Form, IBSTierSetup
	{
		private BSTier mBSTier;
		private SampleBrowserParam mParam;
		/// <summary>
		/// Set by the first Browse; until then OK leaves the existing SampleIDs untouched.
		/// </summary>
		private bool mBrowsed = false;

		private RadioButton rbToday, rbDays, rbWeeks, rbRange;
		private NumericUpDown nudDays, nudWeeks;
		private DateTimePicker dtpStart, dtpEnd;
		private TextBox txtOperators, txtMethods;
		private Label lblMethods;
		private CheckBox chkCompounds, chkCalib;
		private ComboBox cboSort;
		private Button btnBrowse, btnOK, btnCancel;
		private ListBox lstSamples;

		public SampleBrowserDlg(BSTier bsTier, ISetupParams setupParams) : this(bsTier, setupParams, false)
		{
		}

		protected SampleBrowserDlg(BSTier bsTier, ISetupParams setupParams, bool semiQuant)
		{
			InitializeComponent();

			mBSTier = bsTier;
			mParam = (SampleBrowserParam)setupParams;
			if (semiQuant)
			{
				mParam.CalibType = SampleBrowserParam.CalibrationType.SemiQuant;
				lblMethods.Visible = txtMethods.Visible = chkCalib.Visible = false;
				this.Text = "Semi Quant Sample Browser";
			}

			// A DateSelectType matching none of the four leaves no button checked, and ApplyParams
			// then treats it as Today.
			rbToday.Checked = mParam.DateSelectType == "TodaySelect";
			rbDays.Checked = mParam.DateSelectType == "DaySelect";
			rbWeeks.Checked = mParam.DateSelectType == "WeekSelect";
			rbRange.Checked = mParam.DateSelectType == "RangeSelect";
			// InitializeComponent has already set the range 1 to 9999, so a stored count outside
			// it makes NumericUpDown throw here.
			nudDays.Value = mParam.DaysSelected;
			nudWeeks.Value = mParam.WeeksSelected;
			dtpStart.Value = mParam.StartDate;
			dtpEnd.Value = mParam.EndDate;
			txtOperators.Text = String.Join(", ", (string[])mParam.UserList.ToArray(typeof(string)));
			txtMethods.Text = String.Join(", ", (string[])mParam.MethodList.ToArray(typeof(string)));
			chkCompounds.Checked = mParam.GetCompoundData;
			chkCalib.Checked = mParam.GetCalibData;
			cboSort.DataSource = Enum.GetValues(typeof(SampleBrowserParam.CompoundSortType));
			// A binding context of its own makes the combo take its items from the data source at
			// once, so SelectedItem can find the stored value before the form is shown.
			cboSort.BindingContext = new BindingContext();
			cboSort.SelectedItem = mParam.CompoundSort;
		}

		/// <summary>
		/// Splits on commas, trims each part and drops empty ones: " A , ,B" gives [A, B], and
		/// empty text gives an empty list.
		/// </summary>
		private static ArrayList SplitNames(string text)
		{
			ArrayList names = new ArrayList();
			foreach (string name in text.Split(','))
			{
				if (name.Trim().Length > 0)
					names.Add(name.Trim());
			}
			return names;
		}

		/// <summary>
		/// Writes the dialog's choices into the browser parameters
		/// </summary>
		private void ApplyParams()
		{
			DateTime endOfToday = DateTime.Today.AddDays(1).AddSeconds(-1);

			mParam.DaysSelected = (int)nudDays.Value;
			mParam.WeeksSelected = (int)nudWeeks.Value;
			mParam.EndDate = endOfToday;
			if (rbDays.Checked)
			{
				mParam.DateSelectType = "DaySelect";
				// Start is midnight that many days back: 3 days chosen on a Friday starts on
				// Tuesday at 00:00.
				mParam.StartDate = DateTime.Today.AddDays(-mParam.DaysSelected);
			}
			else if (rbWeeks.Checked)
			{
				mParam.DateSelectType = "WeekSelect";
				mParam.StartDate = DateTime.Today.AddDays(-7 * mParam.WeeksSelected);
			}
			else if (rbRange.Checked)
			{
				mParam.DateSelectType = "RangeSelect";
				mParam.StartDate = dtpStart.Value.Date;
				// Both picker values lose their time of day, and the end is moved to 23:59:59 so
				// the whole end day is included.
				mParam.EndDate = dtpEnd.Value.Date.AddDays(1).AddSeconds(-1);
			}
			else
			{
				mParam.DateSelectType = "TodaySelect";
				mParam.StartDate = DateTime.Today;
			}

			mParam.UserList = SplitNames(txtOperators.Text);
			mParam.MethodList = txtMethods.Visible ? SplitNames(txtMethods.Text) : new ArrayList();
			mParam.GetCompoundData = chkCompounds.Checked;
			mParam.GetCalibData = chkCalib.Visible && chkCalib.Checked;
			mParam.CompoundSort = (SampleBrowserParam.CompoundSortType)cboSort.SelectedItem;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			ApplyParams();
			lstSamples.Items.Clear();

			// A missing Samples table gives null and leaves the list empty, yet the dialog still
			// counts as browsed.
			DataTable samples = mBSTier.GetBrowserData().Tables["Samples"];
			if (samples != null)
			{
				foreach (DataRow row in samples.Rows)
				{
					lstSamples.Items.Add(new SampleItem(row));
				}
			}
			mBrowsed = true;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			ApplyParams();
			if (mBrowsed)
			{
				// Replaced, not merged: OK with nothing selected after a browse leaves SampleIDs
				// empty.
				mParam.SampleIDs.Clear();
				foreach (SampleItem item in lstSamples.SelectedItems)
					mParam.SampleIDs.Add(item.SplID);
			}
		}

		/// <summary>
		/// A browsed sample as the list shows it
		/// </summary>
		private class SampleItem
		{
			private string mText;

			public SampleItem(DataRow row)
			{
				SplID = (int)row["SplID"];
				mText = String.Format("{0}  {1}  {2}", SplID, row["SampleName"], row["Operator"]);
				if (row.Table.Columns.Contains("MethodName"))
					mText += "  " + row["MethodName"];
			}

			public int SplID;

			public override string ToString()
			{
				return mText;
			}
		}

		private Control Add(Control control, int x, int y, int width, string text)
		{
			control.Location = new System.Drawing.Point(x, y);
			control.Width = width;
			control.Text = text;
			this.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// All radio buttons sit directly on the form, so they form one group where checking one
		/// unchecks the others.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			rbToday = (RadioButton)Add(new RadioButton(), 12, 12, 80, "Today");
			rbDays = (RadioButton)Add(new RadioButton(), 12, 40, 80, "Days");
			nudDays = (NumericUpDown)Add(new NumericUpDown(), 100, 40, 60, "");
			rbWeeks = (RadioButton)Add(new RadioButton(), 12, 68, 80, "Weeks");
			nudWeeks = (NumericUpDown)Add(new NumericUpDown(), 100, 68, 60, "");
			rbRange = (RadioButton)Add(new RadioButton(), 12, 96, 80, "Range");
			dtpStart = (DateTimePicker)Add(new DateTimePicker(), 100, 96, 120, "");
			dtpEnd = (DateTimePicker)Add(new DateTimePicker(), 230, 96, 120, "");
			dtpStart.Format = dtpEnd.Format = DateTimePickerFormat.Short;
			nudDays.Minimum = nudWeeks.Minimum = 1;
			nudDays.Maximum = nudWeeks.Maximum = 9999;
			Add(new Label(), 12, 130, 80, "Operators:");
			txtOperators = (TextBox)Add(new TextBox(), 100, 128, 250, "");
			lblMethods = (Label)Add(new Label(), 12, 158, 80, "Methods:");
			txtMethods = (TextBox)Add(new TextBox(), 100, 156, 250, "");
			chkCompounds = (CheckBox)Add(new CheckBox(), 12, 186, 100, "Compounds");
			chkCalib = (CheckBox)Add(new CheckBox(), 120, 186, 130, "Calib. Standards");
			Add(new Label(), 12, 216, 80, "Sort by:");
			cboSort = (ComboBox)Add(new ComboBox(), 100, 214, 150, "");
			cboSort.DropDownStyle = ComboBoxStyle.DropDownList;
			btnBrowse = (Button)Add(new Button(), 12, 244, 80, "Browse");
			btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
			lstSamples = (ListBox)Add(new ListBox(), 12, 274, 338, "");
			lstSamples.Height = 130;
			lstSamples.SelectionMode = SelectionMode.MultiExtended;
			btnOK = (Button)Add(new Button(), 194, 414, 75, "OK");
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Click += new EventHandler(this.btnOK_Click);
			btnCancel = (Button)Add(new Button(), 275, 414, 75, "Cancel");
			btnCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new System.Drawing.Size(362, 450);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Quant Sample Browser";
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// SampleSemiQBrowserDlg - setup tool of the Semi Quant database session
	/// </summary>
	public class SampleSemiQBrowserDlg : SampleBrowserDlg
	{
		public SampleSemiQBrowserDlg(BSTier bsTier, ISetupParams setupParams) : base(bsTier, setupParams, true)
		{
		}
	}
}
