/*
 * Three labelled text boxes whose properties read and write the box text directly, so a caller
 * sets defaults before ShowDialog and reads the edits after OK. OK and Cancel only close the
 * dialog with their result.
 */
using System;
using System.Windows.Forms;

namespace PelveVex.View
{
	/// <summary>
	/// GetSampleInfoDlg - asks the sample name, operator and comment of a semi-quant
	/// sample before it is saved
	/// </summary>
	public class GetSampleInfoDlg : Form
	{
		private TextBox txtSampleName;
		private TextBox txtOperator;
		private TextBox txtComment;

		public GetSampleInfoDlg()
		{
			InitializeComponent();
		}

		public string SampleName
		{
			get { return txtSampleName.Text; }
			set { txtSampleName.Text = value; }
		}

		public string Operator
		{
			get { return txtOperator.Text; }
			set { txtOperator.Text = value; }
		}

		public string Comment
		{
			get { return txtComment.Text; }
			set { txtComment.Text = value; }
		}

		/// <summary>
		/// Lays out one row, with the label placed 3 pixels lower than y to line up with its box.
		/// </summary>
		private TextBox AddField(string label, int y)
		{
			Label lbl = new Label();
			lbl.Text = label;
			lbl.Location = new System.Drawing.Point(12, y + 3);
			lbl.Width = 90;
			TextBox txt = new TextBox();
			txt.Location = new System.Drawing.Point(105, y);
			txt.Width = 220;
			this.Controls.Add(lbl);
			this.Controls.Add(txt);
			return txt;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.txtSampleName = AddField("Sample Name:", 12);
			this.txtOperator = AddField("Operator:", 40);
			this.txtComment = AddField("Comment:", 68);

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(169, 104);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(250, 104);
			this.Controls.Add(btnOK);
			this.Controls.Add(btnCancel);

			this.AcceptButton = btnOK;
			this.CancelButton = btnCancel;
			this.ClientSize = new System.Drawing.Size(337, 140);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Sample Information";
			this.ResumeLayout(false);
		}
	}
}
