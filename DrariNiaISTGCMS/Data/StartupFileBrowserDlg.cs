/*
 * Lists the files in RootPath that match Filename, or in wildcard mode every file with its
 * extension, and pre-selects Filename itself. OK replaces FileList with the full paths of the
 * chosen files and stores the merge choice.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Sherpa.SherpaBSTier;
using Sherpa.BSTierInterface;

namespace PelveVex.Data
{
	/// <summary>
	/// StartupFileBrowserDlg - setup tool of the file sessions: lists the files of
	/// SetupParams.RootPath and lets the user choose one or more of them.
	/// </summary>
	public class StartupFileBrowserDlg : Form, IBSTierSetup
	{
		private SetupParams mSetupParams;
		private ListBox lstFiles;
		private CheckBox chkMerge;
		private Button btnOK;
		private Button btnCancel;

		public StartupFileBrowserDlg(ISetupParams setupParams)
		{
			InitializeComponent();

			mSetupParams = (SetupParams)setupParams;

			// files named like Filename, or in WildCardMode every file with its extension
			string pattern = mSetupParams.Filename;
			if (mSetupParams.WildCardMode)
				pattern = "*" + Path.GetExtension(mSetupParams.Filename);

			string[] files = Directory.GetFiles(mSetupParams.RootPath, pattern);
			// Sorted by full path, which within one folder orders the files by name.
			Array.Sort(files);
			foreach (string file in files)
			{
				int index = lstFiles.Items.Add(Path.GetFileName(file));
				if (Path.GetFileName(file) == mSetupParams.Filename)
					lstFiles.SetSelected(index, true);
			}
			chkMerge.Checked = mSetupParams.MergeSamples;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// With nothing selected, FileList ends up empty.
			mSetupParams.FileList.Clear();
			foreach (string name in lstFiles.SelectedItems)
				mSetupParams.FileList.Add(Path.Combine(mSetupParams.RootPath, name));
			mSetupParams.MergeSamples = chkMerge.Checked;
		}

		private void InitializeComponent()
		{
			this.lstFiles = new ListBox();
			this.chkMerge = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lstFiles.Location = new System.Drawing.Point(12, 12);
			this.lstFiles.Size = new System.Drawing.Size(336, 199);
			this.lstFiles.SelectionMode = SelectionMode.MultiExtended;
			this.lstFiles.Name = "lstFiles";

			this.chkMerge.Location = new System.Drawing.Point(12, 220);
			this.chkMerge.Size = new System.Drawing.Size(200, 24);
			this.chkMerge.Text = "Merge samples";
			this.chkMerge.Name = "chkMerge";

			this.btnOK.Location = new System.Drawing.Point(192, 252);
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new System.Drawing.Point(273, 252);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 288);
			this.Controls.AddRange(new Control[] {this.lstFiles, this.chkMerge, this.btnOK, this.btnCancel});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Select Files";
			this.ResumeLayout(false);
		}
	}
}
