/*
 * Runs as a hidden tray-icon form that, on a registered copy, reads its own options and the main
 * program's options from two config files and runs a background sync on a schedule. A
 * once-a-minute WinForms timer counts minutes and calls bgThread.Run() when the count reaches the
 * chosen interval, optionally only while an iTunes window exists. The Preferences menu copies the
 * edited options into both prefOptions and the running BGSyncThread and recomputes the interval.
 * Closing asks for confirmation during a run, then stops the timer and writes prefOptions back to
 * the BG config.
 */
namespace pridaLia.iTSyncBG
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Data;
	using System.Diagnostics;
	using System.Threading;

	using pridaLia.iTSync_Core.General;

	public class iTSyncBG : System.Windows.Forms.Form
	{
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnuPreferences;
		private System.Windows.Forms.MenuItem mnuSeparator2;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuActivityLog;
		private System.Windows.Forms.MenuItem mnuSeparator1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem mnuAbout;
		private Settings settings;
		private Settings mainSettings;
		/// <summary>
		/// Options for this background process; filled by LoadProgramSettings, edited through
		/// Preferences, and written back on close.
		/// </summary>
		private PrefOptions prefOptions = new PrefOptions();
		/// <summary>
		/// Holds only searchDepth, searchFileTypes and searchDirectories from the main program's
		/// config; it is handed to the Preferences dialog and never saved here.
		/// </summary>
		private PrefOptions mainPrefOptions = new PrefOptions();
		private BGSyncThread bgThread;

		/// <summary>
		/// Minutes between runs, indexed by the integer value of prefOptions.updateFreq, so that
		/// value must lie in 0–6.
		/// </summary>
		private int[] updateTimes = {5, 10, 15, 30, 60, 120, 180};
		private System.Windows.Forms.Timer syncTimer;
		private int _syncTimerInterval; 
		private int _syncTimerCount;

		/// <summary>
		/// The log is kept in the program's folder.
		/// </summary>
		private readonly string activityLogLocation = SyncGlobals.iTSyncAppFolder + "\\iTSyncBG_Activity.log";
		private readonly string VERSION = "1.X";

		public iTSyncBG()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both settings loads must finish before BGSyncThread is built, because the thread
			// takes its search and log options from prefOptions at construction.
			try
			{
				pridaLia.SharewareLicense.Shareware s = new pridaLia.SharewareLicense.Shareware();
				string code = "";
				// Only a registered copy creates bgThread and the timer; otherwise both stay null,
				// which iTSyncBG_Closing allows for.
				if (s.isRegistered(ref code))
				{
					this.settings = new Settings(SyncGlobals.BGConfig);
					this.mainSettings = new Settings(SyncGlobals.programConfig);

					LoadProgramSettings();
					LoadMainProgramSettings();

					bgThread = new BGSyncThread(prefOptions.searchDepth,
						prefOptions.searchFileTypes, prefOptions.searchDirectories,
						this.activityLogLocation, prefOptions.logSize, (int)prefOptions.fileSizesToAdd,
						prefOptions.removeDeadTracksFirst);

					bgThread.OnStatusUpdate += new BGSyncThread.StatusUpdateHandler(bgThread_OnStatusUpdate);

					_syncTimerInterval = updateTimes[(int)prefOptions.updateFreq];

					this.UpdateIconToolTip();

					this.syncTimer = new System.Windows.Forms.Timer();
					this.syncTimer.Tick += new EventHandler(StartBGThread);
					// Schedule this thread to check every minute
					this.syncTimer.Interval = 1000*60;
					this.syncTimer.Start();
				}
				else
				{
					MessageBox.Show("Please register iTSync to use this feature by going to 'Help'->'Activate iTSync' in the main dialog.",
						"iTSyncBG Evaluation Warning", 
						MessageBoxButtons.OK, MessageBoxIcon.Warning);

					this.Close();
				}
			}
			catch (Exception ex)
			{
				// A failure here is only reported; the form still runs, possibly without a timer
				// or bgThread.
				MessageBox.Show(ex.ToString());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(iTSyncBG));
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.mnuActivityLog = new System.Windows.Forms.MenuItem();
			this.mnuSeparator1 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.mnuPreferences = new System.Windows.Forms.MenuItem();
			this.mnuSeparator2 = new System.Windows.Forms.MenuItem();
			this.mnuExit = new System.Windows.Forms.MenuItem();
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "iTSyncBG";
			this.notifyIcon1.Visible = true;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnuActivityLog,
																						 this.mnuSeparator1,
																						 this.mnuAbout,
																						 this.mnuPreferences,
																						 this.mnuSeparator2,
																						 this.mnuExit});
			// 
			// mnuActivityLog
			// 
			this.mnuActivityLog.Index = 0;
			this.mnuActivityLog.Text = "View Activity Log";
			this.mnuActivityLog.Click += new System.EventHandler(this.mnuActivityLog_Click);
			// 
			// mnuSeparator1
			// 
			this.mnuSeparator1.Index = 1;
			this.mnuSeparator1.Text = "-";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 2;
			this.mnuAbout.Text = "About";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// mnuPreferences
			// 
			this.mnuPreferences.Index = 3;
			this.mnuPreferences.Text = "Preferences";
			this.mnuPreferences.Click += new System.EventHandler(this.mnuPreferences_Click);
			// 
			// mnuSeparator2
			// 
			this.mnuSeparator2.Index = 4;
			this.mnuSeparator2.Text = "-";
			// 
			// mnuExit
			// 
			this.mnuExit.Index = 5;
			this.mnuExit.Text = "Exit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// iTSyncBG
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.ClientSize = new System.Drawing.Size(416, 232);
			this.ControlBox = false;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "iTSyncBG";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "iTSyncBG";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.iTSyncBG_Closing);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.DoEvents();

			// An unregistered copy closes, and so disposes, the form in its constructor.
			iTSyncBG form = new iTSyncBG();
			if (!form.IsDisposed)
				Application.Run(form);
		}


		#region iTSyncBG Private Methods
		private void StartBGThread(Object sender, EventArgs args)
		{
			// Runs on the UI thread, since this is a System.Windows.Forms.Timer tick.
			_syncTimerCount++;

			// The timer ticks once a minute, so the counter counts minutes. With updateTimes index
			// 3 the run fires on the 30th tick and the count restarts; a count already past a
			// shorter interval chosen in Preferences fires on the next tick.
			if (_syncTimerCount >= _syncTimerInterval)
			{
				// The count resets even when the iTunes check below skips the run, so a missed run
				// waits a full interval again.
				_syncTimerCount = 0;

				// Launch thread to do the work.
				if (prefOptions.syncWheniTunesOpen)
				{
					// FindWindow returns 0 when no top-level window has class and title "iTunes";
					// then nothing runs this cycle.
					if (Win32.FindWindow("iTunes", "iTunes") != 0)
					{
						bgThread.Run();
					}
				}
				else
				{
					bgThread.Run();
				}
			}
			else
			{
				// While a run is in progress the tooltip is left to the status events from
				// bgThread.
				if (!bgThread.Running)
				{
					UpdateIconToolTip();
				}
			}
		}

		private void LoadProgramSettings()
		{
			string [] entries = null;

			//Load last used window settings.
			try
			{
				// The fields are parsed in this order, and any missing or invalid value throws
				// into the empty catch, so the remaining fields keep their defaults.
				this.prefOptions.updateFreq = (UPDATE_FREQ)Enum.Parse(prefOptions.updateFreq.GetType(),
					settings.GetValue("Options", "updateFreq"), true);
				this.prefOptions.fileSizesToAdd = (ADD_FILE_SIZES)Enum.Parse(prefOptions.fileSizesToAdd.GetType(),
					settings.GetValue("Options", "fileSizesToAdd"), true);
				this.prefOptions.logSize = (ACTIVITY_LOG_SIZE)Enum.Parse(prefOptions.logSize.GetType(),
					settings.GetValue("Options", "logSize"), true);
				this.prefOptions.searchDepth = (SyncSearchDepth)Enum.Parse(prefOptions.searchDepth.GetType(),
					settings.GetValue("Options", "searchDepth"), true);
				this.prefOptions.removeDeadTracksFirst = Boolean.Parse(settings.GetValue("Options", "removeDeadTracksFirst"));

				string searchTypes = settings.GetValue("Options", "searchFileTypes");
				string searchDirs = settings.GetValue("Options", "searchDirectories");

				//Fill the file types.
				if (searchTypes != string.Empty)
				{
					// The saved string ends with a separator, so "mp3\m4a\" splits into
					// ["mp3","m4a",""]; the trailing empty slot is overwritten with null to mark
					// the end of the list.
					entries = searchTypes.Split('\\');
					entries.CopyTo(this.prefOptions.searchFileTypes, 0);
					this.prefOptions.searchFileTypes[entries.Length - 1] = null;
				}

				if (searchDirs != string.Empty)
				{
					entries = searchDirs.Split('&');
					entries.CopyTo(this.prefOptions.searchDirectories, 0);
					this.prefOptions.searchDirectories[entries.Length - 1] = null;
				}
			}
			catch(Exception)
			{
			}

		}

		// Same as LoadProgramSettings() method, except this gets the preferences from
		// the main synchronization process (iTSync.exe)
		private void LoadMainProgramSettings()
		{
			string [] entries = null;

			//Load last used window settings.
			try
			{
				this.mainPrefOptions.searchDepth = (SyncSearchDepth)Enum.Parse(prefOptions.searchDepth.GetType(),
					mainSettings.GetValue("Options", "searchDepth"), true);

				string searchTypes = mainSettings.GetValue("Options", "searchFileTypes");
				string searchDirs = mainSettings.GetValue("Options", "searchDirectories");

				//Fill the file types.
				if (searchTypes != string.Empty)
				{
					// Empty pieces are skipped and the rest packed to the front: "mp3\\m4a\" gives
					// ["mp3","","m4a",""], filling slots 0 and 1 and writing null into slot 2 as
					// the terminator.
					entries = searchTypes.Split('\\');
					
					//Account for empty spaces in array split
					int x = 0;
					for (int i=0; i<entries.Length; i++)
					{
						if (entries[i] != "")
						{
							this.mainPrefOptions.searchFileTypes[x++] = entries[i];
						}
					}
					
					this.mainPrefOptions.searchFileTypes[x] = null;
				}

				if (searchDirs != string.Empty)
				{
					entries = searchDirs.Split('&');

					//Account for empty spaces in array split
					int x = 0;
					for (int i=0; i<entries.Length; i++)
					{
						if (entries[i] != "")
						{
							this.mainPrefOptions.searchDirectories[x++] = entries[i];
						}
					}
					this.mainPrefOptions.searchDirectories[x] = null;
				}
			}
			catch(Exception)
			{
			}

		}

		/// <summary>
		/// Writes each option as a string that LoadProgramSettings can parse back.
		/// </summary>
		private void SaveProgramSettings()
		{
			string fileTypes = string.Empty;
			string searchDirs = string.Empty;
			//Save last used window settings.
			try
			{
				settings.SetValue("Options", "updateFreq", this.prefOptions.updateFreq.ToString());
				settings.SetValue("Options", "fileSizesToAdd", this.prefOptions.fileSizesToAdd.ToString());
				settings.SetValue("Options", "logSize", this.prefOptions.logSize.ToString());	
				settings.SetValue("Options", "searchDepth", this.prefOptions.searchDepth.ToString());
				settings.SetValue("Options", "removeDeadTracksFirst", prefOptions.removeDeadTracksFirst.ToString());	

				//Fill the file types.
				for (int i=0; i < SyncGlobals.SIZE_OF_SEARCH_ARRAY; i++)
				{
					// Null slots anywhere in the array are skipped, and each kept entry is
					// followed by its separator, producing the trailing separator the loader
					// expects.
					if (this.prefOptions.searchFileTypes[i] != null)
					{
						fileTypes += this.prefOptions.searchFileTypes[i] + "\\";
					}
					
					if (this.prefOptions.searchDirectories[i] != null)
					{
						searchDirs += this.prefOptions.searchDirectories[i] + "&";
					}
				}

				settings.SetValue("Options", "searchFileTypes", fileTypes);
				settings.SetValue("Options", "searchDirectories", searchDirs);

				// A failed save leaves the previous file as it was, and the user is told.
				settings.Save();
			}
			catch(Exception ex)
			{
				MessageBox.Show("iTSyncBG could not save its preferences: " + ex.Message, "iTSyncBG",
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		#endregion


		#region Form Event Handlers
		private void mnuPreferences_Click(object sender, System.EventArgs e)
		{

			// The dialog receives both option sets; only its prefOptions are read back, and only
			// on OK.
			BGPreferences prefsDlg = new BGPreferences(this.prefOptions, this.mainPrefOptions);

			if (prefsDlg.ShowDialog() == DialogResult.OK)
			{
				prefOptions.updateFreq = prefsDlg.prefOptions.updateFreq;
				prefOptions.fileSizesToAdd = prefsDlg.prefOptions.fileSizesToAdd;
				prefOptions.logSize = prefsDlg.prefOptions.logSize;
				prefOptions.searchDepth = prefsDlg.prefOptions.searchDepth;
				// The arrays are shared by reference, so prefOptions and bgThread both hold the
				// dialog's arrays after this.
				prefOptions.searchFileTypes = prefsDlg.prefOptions.searchFileTypes;
				prefOptions.searchDirectories = prefsDlg.prefOptions.searchDirectories;
				prefOptions.syncWheniTunesOpen = prefsDlg.prefOptions.syncWheniTunesOpen;
				
				// Pushed into the existing thread so the next run uses them without rebuilding it.
				bgThread.ActivityLogSize = prefsDlg.prefOptions.logSize;
				bgThread.MinFileSizeToAdd = (int)prefsDlg.prefOptions.fileSizesToAdd;
				bgThread.SearchDepth = prefsDlg.prefOptions.searchDepth;
				bgThread.SearchFileTypes = prefsDlg.prefOptions.searchFileTypes;
				bgThread.SearchDirs = prefsDlg.prefOptions.searchDirectories;

				_syncTimerInterval = updateTimes[(int)prefOptions.updateFreq];
				UpdateIconToolTip();
			}
			prefsDlg.Dispose();
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("iTSyncBG Version " + VERSION, "About iTSyncBG");
		}

		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Cancelling leaves the timer running and saves nothing; otherwise the timer is disposed
		/// before settings are saved, so no tick can start a run during shutdown.
		/// </summary>
		private void iTSyncBG_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// bgThread and syncTimer are null when the constructor's setup failed.
			if (bgThread != null && bgThread.Running)
			{
				DialogResult dr = MessageBox.Show("A background synchronization is in progress. Are you sure you want to quit?",
					"Alert",
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Warning);

				// No, don't close, let process continue
				if (dr == DialogResult.No)
				{
					e.Cancel = true;
					return;
				}
			}

			if (this.syncTimer != null)
				this.syncTimer.Dispose();
			this.SaveProgramSettings();
		}

		private void mnuActivityLog_Click(object sender, System.EventArgs e)
		{
			// Process.Start on a file path opens it with the application associated with its
			// extension.
			if (System.IO.File.Exists(activityLogLocation))
			{
				Process.Start(activityLogLocation);
			}
		}
		#endregion


		#region Event Handlers
		private void bgThread_OnStatusUpdate(Object sender, string status)
		{
			// Replaces the countdown text for as long as the status events keep coming;
			// StartBGThread restores the countdown on a later tick once the run ends.
			notifyIcon1.Text = status;
		}
		#endregion

		private void UpdateIconToolTip()
		{
			// Remaining minutes. Whole hours above one, such as 180, read "3 hours"; 90 or 119 stay
			// in minutes. Exactly 60 gets the singular form.
			int updateTime = _syncTimerInterval - _syncTimerCount;

			string toolTipTexttoSet = "iTSyncBG: Next synchronization in ";

			// For example 120 gives "2 hours" and 30 gives "30 minutes"; 60 falls through to the
			// next branch and gives "1 hour".
			if (updateTime > 60 && updateTime % 60 == 0)
			{
				toolTipTexttoSet += (updateTime/60) + " hours";
			}
			else if (updateTime == 60)
			{
				toolTipTexttoSet += (updateTime / 60) +" hour";
			}
			else
			{
				toolTipTexttoSet += updateTime + " minutes";
			}

			notifyIcon1.Text = toolTipTexttoSet;
		}
 
	}
}
