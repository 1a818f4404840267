/*
 * Lets the user edit the background program's options. The constructor fills each drop-down with
 * every value of its enumeration, selects the current one, and shows each null-closed search list
 * as lines of text. OK copies the controls into the separate prefOptions instance, which the
 * caller reads once ShowDialog returns OK. The button for the main program's settings only changes
 * the controls, so its values reach prefOptions only if OK follows.
 */
namespace pridaLia.iTSyncBG
{
	using System;
	using System.Collections;
	using System.Windows.Forms;

	using pridaLia.iTSync_Core.General;

	/// <summary>
	/// The Preferences dialog. On OK, prefOptions holds what the user chose.
	/// </summary>
	public class BGPreferences : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblUpdateFreq;
		private System.Windows.Forms.ComboBox cboUpdateFreq;
		private System.Windows.Forms.Label lblFileSize;
		private System.Windows.Forms.ComboBox cboFileSize;
		private System.Windows.Forms.Label lblLogSize;
		private System.Windows.Forms.ComboBox cboLogSize;
		private System.Windows.Forms.Label lblSearchDepth;
		private System.Windows.Forms.ComboBox cboSearchDepth;
		private System.Windows.Forms.Label lblFileTypes;
		private System.Windows.Forms.TextBox txtFileTypes;
		private System.Windows.Forms.Label lblSearchDirs;
		private System.Windows.Forms.TextBox txtSearchDirs;
		private System.Windows.Forms.CheckBox chkSyncWheniTunesOpen;
		private System.Windows.Forms.Button btnUseMain;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// This is a fresh instance, not the one passed in, so Cancel leaves the caller's options
		/// as they were. removeDeadTracksFirst has no control, so it always comes back as false.
		/// </summary>
		public PrefOptions prefOptions = new PrefOptions();
		private PrefOptions mainPrefOptions;

		public BGPreferences(PrefOptions prefOptions, PrefOptions mainPrefOptions)
		{
			InitializeComponent();

			this.mainPrefOptions = mainPrefOptions;

			Fill(cboUpdateFreq, typeof(UPDATE_FREQ), prefOptions.updateFreq);
			Fill(cboFileSize, typeof(ADD_FILE_SIZES), prefOptions.fileSizesToAdd);
			Fill(cboLogSize, typeof(ACTIVITY_LOG_SIZE), prefOptions.logSize);
			Fill(cboSearchDepth, typeof(SyncSearchDepth), prefOptions.searchDepth);
			txtFileTypes.Lines = Entries(prefOptions.searchFileTypes);
			txtSearchDirs.Lines = Entries(prefOptions.searchDirectories);
			chkSyncWheniTunesOpen.Checked = prefOptions.syncWheniTunesOpen;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblUpdateFreq = new System.Windows.Forms.Label();
			this.cboUpdateFreq = new System.Windows.Forms.ComboBox();
			this.lblFileSize = new System.Windows.Forms.Label();
			this.cboFileSize = new System.Windows.Forms.ComboBox();
			this.lblLogSize = new System.Windows.Forms.Label();
			this.cboLogSize = new System.Windows.Forms.ComboBox();
			this.lblSearchDepth = new System.Windows.Forms.Label();
			this.cboSearchDepth = new System.Windows.Forms.ComboBox();
			this.lblFileTypes = new System.Windows.Forms.Label();
			this.txtFileTypes = new System.Windows.Forms.TextBox();
			this.lblSearchDirs = new System.Windows.Forms.Label();
			this.txtSearchDirs = new System.Windows.Forms.TextBox();
			this.chkSyncWheniTunesOpen = new System.Windows.Forms.CheckBox();
			this.btnUseMain = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblUpdateFreq
			// 
			this.lblUpdateFreq.Location = new System.Drawing.Point(8, 12);
			this.lblUpdateFreq.Size = new System.Drawing.Size(160, 20);
			this.lblUpdateFreq.Text = "Synchronize every:";
			// 
			// cboUpdateFreq
			// 
			this.cboUpdateFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboUpdateFreq.Location = new System.Drawing.Point(176, 8);
			this.cboUpdateFreq.Name = "cboUpdateFreq";
			this.cboUpdateFreq.Size = new System.Drawing.Size(232, 23);
			// 
			// lblFileSize
			// 
			this.lblFileSize.Location = new System.Drawing.Point(8, 44);
			this.lblFileSize.Size = new System.Drawing.Size(160, 20);
			this.lblFileSize.Text = "Minimum file size to add:";
			// 
			// cboFileSize
			// 
			this.cboFileSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFileSize.Location = new System.Drawing.Point(176, 40);
			this.cboFileSize.Name = "cboFileSize";
			this.cboFileSize.Size = new System.Drawing.Size(232, 23);
			// 
			// lblLogSize
			// 
			this.lblLogSize.Location = new System.Drawing.Point(8, 76);
			this.lblLogSize.Size = new System.Drawing.Size(160, 20);
			this.lblLogSize.Text = "Activity log size:";
			// 
			// cboLogSize
			// 
			this.cboLogSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLogSize.Location = new System.Drawing.Point(176, 72);
			this.cboLogSize.Name = "cboLogSize";
			this.cboLogSize.Size = new System.Drawing.Size(232, 23);
			// 
			// lblSearchDepth
			// 
			this.lblSearchDepth.Location = new System.Drawing.Point(8, 108);
			this.lblSearchDepth.Size = new System.Drawing.Size(160, 20);
			this.lblSearchDepth.Text = "Search depth:";
			// 
			// cboSearchDepth
			// 
			this.cboSearchDepth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSearchDepth.Location = new System.Drawing.Point(176, 104);
			this.cboSearchDepth.Name = "cboSearchDepth";
			this.cboSearchDepth.Size = new System.Drawing.Size(232, 23);
			// 
			// lblFileTypes
			// 
			this.lblFileTypes.Location = new System.Drawing.Point(8, 140);
			this.lblFileTypes.Size = new System.Drawing.Size(160, 20);
			this.lblFileTypes.Text = "File types, one a line:";
			// 
			// txtFileTypes
			// 
			this.txtFileTypes.Location = new System.Drawing.Point(176, 136);
			this.txtFileTypes.Multiline = true;
			this.txtFileTypes.Name = "txtFileTypes";
			this.txtFileTypes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtFileTypes.Size = new System.Drawing.Size(232, 64);
			// 
			// lblSearchDirs
			// 
			this.lblSearchDirs.Location = new System.Drawing.Point(8, 212);
			this.lblSearchDirs.Size = new System.Drawing.Size(160, 20);
			this.lblSearchDirs.Text = "Search folders, one a line:";
			// 
			// txtSearchDirs
			// 
			this.txtSearchDirs.Location = new System.Drawing.Point(176, 208);
			this.txtSearchDirs.Multiline = true;
			this.txtSearchDirs.Name = "txtSearchDirs";
			this.txtSearchDirs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSearchDirs.Size = new System.Drawing.Size(232, 64);
			// 
			// chkSyncWheniTunesOpen
			// 
			this.chkSyncWheniTunesOpen.Location = new System.Drawing.Point(8, 280);
			this.chkSyncWheniTunesOpen.Name = "chkSyncWheniTunesOpen";
			this.chkSyncWheniTunesOpen.Size = new System.Drawing.Size(400, 24);
			this.chkSyncWheniTunesOpen.Text = "Synchronize only while iTunes is open";
			// 
			// btnUseMain
			// 
			this.btnUseMain.Location = new System.Drawing.Point(8, 312);
			this.btnUseMain.Name = "btnUseMain";
			this.btnUseMain.Size = new System.Drawing.Size(200, 28);
			this.btnUseMain.Text = "Use iTSync's search settings";
			this.btnUseMain.Click += new System.EventHandler(this.btnUseMain_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(248, 312);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(76, 28);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(332, 312);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(76, 28);
			this.btnCancel.Text = "Cancel";
			// 
			// BGPreferences
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(416, 348);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.lblUpdateFreq, this.cboUpdateFreq,
																		  this.lblFileSize, this.cboFileSize,
																		  this.lblLogSize, this.cboLogSize,
																		  this.lblSearchDepth, this.cboSearchDepth,
																		  this.lblFileTypes, this.txtFileTypes,
																		  this.lblSearchDirs, this.txtSearchDirs,
																		  this.chkSyncWheniTunesOpen, this.btnUseMain,
																		  this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BGPreferences";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "iTSyncBG Preferences";
			this.ResumeLayout(false);

		}
		#endregion

		#region Form Event Handlers
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Fill put boxed enumeration values in each box, so SelectedItem unboxes straight back
			// to its type.
			prefOptions.updateFreq = (UPDATE_FREQ)cboUpdateFreq.SelectedItem;
			prefOptions.fileSizesToAdd = (ADD_FILE_SIZES)cboFileSize.SelectedItem;
			prefOptions.logSize = (ACTIVITY_LOG_SIZE)cboLogSize.SelectedItem;
			prefOptions.searchDepth = (SyncSearchDepth)cboSearchDepth.SelectedItem;
			prefOptions.searchFileTypes = Chosen(txtFileTypes.Lines);
			prefOptions.searchDirectories = Chosen(txtSearchDirs.Lines);
			prefOptions.syncWheniTunesOpen = chkSyncWheniTunesOpen.Checked;
		}

		/// <summary>
		/// Takes the main iTSync program's search depth, file types and folders.
		/// </summary>
		private void btnUseMain_Click(object sender, System.EventArgs e)
		{
			// Only these three controls change; the update frequency, file size, log size and
			// check box keep what the user set.
			cboSearchDepth.SelectedItem = mainPrefOptions.searchDepth;
			txtFileTypes.Lines = Entries(mainPrefOptions.searchFileTypes);
			txtSearchDirs.Lines = Entries(mainPrefOptions.searchDirectories);
		}
		#endregion

		private static void Fill(ComboBox box, Type options, object selected)
		{
			// Enum.GetValues lists the values in order of their numbers. The selection is matched
			// by boxed equality, so selected must be of the same enumeration.
			foreach (object option in Enum.GetValues(options))
				box.Items.Add(option);
			box.SelectedItem = selected;
		}

		/// <summary>
		/// The entries of a search list, up to its first null.
		/// </summary>
		private static string[] Entries(string[] entries)
		{
			ArrayList shown = new ArrayList();
			// {".mp3", null, ".wav"} shows only ".mp3", and a list with no null shows every entry.
			foreach (string entry in entries)
			{
				if (entry == null)
					break;
				shown.Add(entry);
			}
			return (string[])shown.ToArray(typeof(string));
		}

		/// <summary>
		/// A search list of SIZE_OF_SEARCH_ARRAY entries from the lines that are not blank, closed
		/// by a null.
		/// </summary>
		private static string[] Chosen(string[] lines)
		{
			string[] chosen = new string[SyncGlobals.SIZE_OF_SEARCH_ARRAY];
			int count = 0;
			foreach (string line in lines)
			{
				// Blank lines are dropped and the rest are trimmed. At most Length - 1 are kept,
				// so the last slot stays null to end the list. For example, " .wav ", "" and
				// ".m4a" give {".wav", ".m4a", null, ...}.
				if (line.Trim() != "" && count < chosen.Length - 1)
					chosen[count++] = line.Trim();
			}
			return chosen;
		}
	}
}
