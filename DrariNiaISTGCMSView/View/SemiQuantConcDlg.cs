/*
 * Edits a concentration: OK closes the dialog with OK only when the text parses as a double, and
 * otherwise shows an error and stays open.
 */
using System;
using System.Windows.Forms;

namespace PelveVex.View
{
	/// <summary>
	/// SemiQuantConcDlg - asks the concentration of the compound chosen as internal standard
	/// </summary>
	public class SemiQuantConcDlg : Form
	{
		private TextBox txtConc;
		private Label lblError;
		private double mIntStdConc;

		public SemiQuantConcDlg(string compName, double intStdConc)
		{
			InitializeComponent();

			this.Text = "Internal Std - " + compName;
			mIntStdConc = intStdConc;
			txtConc.Text = intStdConc.ToString();
		}

		public double IntStdConc
		{
			get { return mIntStdConc; }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Parses straight into mIntStdConc; a failed parse leaves it 0, which IntStdConc then
			// returns even after Cancel.
			if (Double.TryParse(txtConc.Text, out mIntStdConc))
			{
				this.DialogResult = DialogResult.OK;
			}
			else
			{
				lblError.Text = "Please enter a number.";
			}
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			Label lbl = new Label();
			lbl.Text = "Concentration:";
			lbl.Location = new System.Drawing.Point(12, 15);
			lbl.Width = 90;
			this.txtConc = new TextBox();
			this.txtConc.Location = new System.Drawing.Point(105, 12);
			this.txtConc.Width = 120;
			this.lblError = new Label();
			this.lblError.Location = new System.Drawing.Point(12, 40);
			this.lblError.Width = 213;

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.Location = new System.Drawing.Point(69, 66);
			btnOK.Click += new EventHandler(this.btnOK_Click);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(150, 66);

			this.Controls.AddRange(new Control[] {lbl, this.txtConc, this.lblError, btnOK, btnCancel});
			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new System.Drawing.Size(237, 102);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
	}
}
