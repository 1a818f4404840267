/*
 * Runs one background pass on a thread-pool thread: it gathers tracks that the sync step reports
 * as missing from the library, adds those over a size limit, and writes a summary to an activity
 * log. Run sets the running flag and queues SyncProcessing, which calls FindTracks, then AddTracks
 * on its result, then WriteActivityLogFile. All three share one StringBuilder, and its text
 * becomes the new log record. Progress goes out through OnStatusUpdate as percentages: 5 to 50
 * during FindTracks, 50 and up during AddTracks, and 100 at the end.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;


namespace pridaLia.iTSyncBG
{
	using pridaLia.iTSync_Core.iTunes;
	using pridaLia.iTSync_Core.Core;
	using pridaLia.iTSync_Core.General;

	public class BGSyncThread
	{
		#region Private Member Variables
		/// <summary>
		/// Read by FindTracks on each pass and written into the log header.
		/// </summary>
		private SyncSearchDepth _searchDepth;
		private string[] _searchFileTypes;
		private string[] _searchDirs;
		/// <summary>
		/// One library object per instance, created in the constructor and reused on every run.
		/// </summary>
		private ITrackLibrary _itunes;
		/// <summary>
		/// Set true by Run before work is queued and false at the end of SyncProcessing; Run
		/// ignores calls while it is true.
		/// </summary>
		private bool _running = false;
		private string _activityLogLocation;
		/// <summary>
		/// NONE skips writing the log; UNLIMITED keeps all earlier records; the LAST_ values cap
		/// the record count through GetLogSize.
		/// </summary>
		private ACTIVITY_LOG_SIZE _activityLogSize;
		/// <summary>
		/// Stored already multiplied by ConvertFileSize, both in the constructor and in
		/// MinFileSizeToAdd, and compared with track.size in FindTracks.
		/// </summary>
		private int _minimumFileSizeToAdd;
		/// <summary>
		/// Passed as the progress object to the library and sync calls in FindTracks.
		/// </summary>
		private BGWait _wait;
		private bool _removeDeadTracksFirst;

		#endregion

		#region Constructors
		public BGSyncThread(SyncSearchDepth searchDepth, string[] searchFileTypes, string[] searchDirs
			, string activityLogLocation, ACTIVITY_LOG_SIZE activityLogSize
			, int minimumFileSizeToAdd 
			, bool removeDeadTracksFirst)
		{
			_searchDepth = searchDepth;
			_searchFileTypes = searchFileTypes;
			_searchDirs = searchDirs;
			_activityLogLocation = activityLogLocation;
			_activityLogSize = activityLogSize;
			_minimumFileSizeToAdd = ConvertFileSize(minimumFileSizeToAdd);
			_removeDeadTracksFirst = removeDeadTracksFirst;
			
			_itunes = new iTunes();
			_wait = new BGWait();
		}
		#endregion

		#region Public Properties
		public bool Running
		{
			get { return this._running; }
		}

		public ACTIVITY_LOG_SIZE ActivityLogSize
		{
			set { this._activityLogSize = value; }
		}
		public int MinFileSizeToAdd
		{
			set { this._minimumFileSizeToAdd = ConvertFileSize(value); }
		}
		public SyncSearchDepth SearchDepth
		{
			set { this._searchDepth = value; }
		}
		public string[] SearchFileTypes
		{
			set { this._searchFileTypes = value; }
		}
		public string[] SearchDirs
		{
			set { this._searchDirs = value; }
		}

		#endregion

		#region Events
		public delegate void StatusUpdateHandler(object sender, string status);
		public event StatusUpdateHandler OnStatusUpdate;
		#endregion
		#region Public Methods
		/// <summary>
		/// A second call while a pass is running does nothing, so only one pass runs at a time from
		/// this object.
		/// </summary>
		public void Run()
		{
			if (_running == false)
			{
				ChangeThreadState(true);
				ThreadPool.QueueUserWorkItem(new WaitCallback(SyncProcessing));
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// This method converts the min file size to add enum to a constant int 
		/// that can be used in the math for sync file size is.
		/// </summary>
		/// <param name="sizeEnum">The user's preference passed in as an int.</param>
		/// <returns>The int equivalent of the file size.</returns>
		private int ConvertFileSize(int sizeEnum)
			{
			// Example: 2 becomes 2000000, so only tracks whose size is above 2000000 are added; 0
			// becomes 0, which lets through any track larger than zero.
			return sizeEnum * 1000000;
			}

		private void ChangeThreadState(bool running)
		{
			this._running = running;
		}

		/// <summary>
		/// FindTracks and AddTracks catch the exceptions from their main bodies, so a failed search
		/// still reaches the log write and the final 100% update.
		/// </summary>
		private void SyncProcessing(Object status)
		{
			StringBuilder message = new StringBuilder();
			ArrayList locTrks = FindTracks(message);			
			AddTracks(message, locTrks);

			// A log that cannot be read or written is noted in the error log, so the flag below
			// is still cleared and later runs can start.
			try
			{
				WriteActivityLogFile(message.ToString());
			}
			catch(Exception e)
			{
				SyncGlobals.errorLog.Append("ERROR Writing the Activity Log: " + e.Message + Environment.NewLine);
			}

			UpdateStatus(100);
			// The flag is cleared only here.
			ChangeThreadState(false);
		}

		/// <summary>
		/// Optionally removes dead tracks, reads the library's tracks, has createMyPlaylist collect
		/// files from the search folders into plTracks, and passes both lists to findMissingSongs
		/// to get lclTracks. Tracks over the size limit get itemChecked set; smaller ones are
		/// logged and left unchecked. After an error, the list built so far is returned, which may
		/// be empty, and AddTracks still runs on it.
		/// </summary>
		private ArrayList FindTracks(StringBuilder message)
		{
			ArrayList lclTracks = new ArrayList();
			ArrayList plTracks = new ArrayList();
			ArrayList itunesTracks = new ArrayList();

			int numDirErrors = 0;
			int numNotFoundSongs = 0;
			DateTime syncStart = DateTime.Now;

			try
			{
				message.Append("Started Background Synchronization" + Environment.NewLine);
				message.Append("------------------------------" + Environment.NewLine);

				UpdateStatus(5);
				if(_removeDeadTracksFirst)
				{
					int itemsRemoved = 0;
					message.Append("Checking and removing dead tracks" + Environment.NewLine);
					ArrayList removedTracks = _itunes.RemoveDeadTracks(ref itemsRemoved, _wait);
					message.Append("iTSyncBG detected " + itemsRemoved + " dead tracks." + Environment.NewLine);
					foreach(string deadTrackLocation in removedTracks)
					{
						message.Append("Removed Dead Track: '" + deadTrackLocation + "'" + Environment.NewLine);
					}
				}

				message.Append("Synchronization level: " + _searchDepth.ToString() + Environment.NewLine);

				message.Append("File size restriction: " + SyncGlobals.convertSizeToString(_minimumFileSizeToAdd)  + Environment.NewLine);
				message.Append(syncStart.ToString("g") + ": Started Synchronizing" + Environment.NewLine);

				UpdateStatus(10);
				_itunes.GetLibraryTracks(ref itunesTracks, _wait);
				UpdateStatus(25);
				Synchronize sync = new Synchronize();
				numDirErrors = sync.createMyPlaylist(_wait, ref plTracks, ref itunesTracks, _searchFileTypes,
					_searchDepth, _searchDirs);

				UpdateStatus(35);
				
				// A nonzero count only adds advice to the log; the pass goes on.
				if(numDirErrors != 0)
				{
					message.Append("iTSync found directories that do not exist on your system. It is recommended to run the remove dead tracks tool "
									+ " which can be found under 'Tools'->'Remove Dead Tracks'" 
									+ System.Environment.NewLine);
				}

				lclTracks = sync.findMissingSongs(ref numNotFoundSongs, _wait, ref plTracks, ref itunesTracks, new SortByLocationClass());

				UpdateStatus(45);

				for(int i = 0; i < lclTracks.Count; i++)
				{
					TrackInfo track = (TrackInfo)lclTracks[i];
					
					// The test is strictly greater, so a track exactly at the limit is skipped.
					if(track.size > _minimumFileSizeToAdd)
					{
						track.itemChecked = true;
						// The changed track is stored back so that AddTracks sees the checked
						// flag.
						lclTracks[i] = track;
					}
					else
					{
						message.Append("Could not add " + track.songName
							+ " because file size(" + track.size + ") is too small. Track location- " 
							+ track.location
							+ System.Environment.NewLine);
					}
				}
				message.Append("Finished Synchronization!" + System.Environment.NewLine);
				message.Append("Number of directories that do not exist: " + numDirErrors + System.Environment.NewLine);
				message.Append("Number of songs missing from your iTunes library: " + numNotFoundSongs + System.Environment.NewLine);
			}
			catch(ThreadAbortException)
			{
			}
			catch(ThreadInterruptedException)
			{
			}
			catch(Exception e)
			{
				message.Append("ERROR During Syncrhonization: " + e.Message + Environment.NewLine);
			}
			finally
			{
				// Runs even after an error, so every record gets a duration line and the status
				// reaches 50 before AddTracks starts.
				TimeSpan diff = DateTime.Now - syncStart;
				message.Append("Process took " + diff + "mS" + Environment.NewLine);
				UpdateStatus(50);

			}
			return lclTracks;
		}

		/// <summary>
		/// Counts the checked tracks first so the log can say how many will be tried, then asks the
		/// library to add each checked location. On success the name comes from the trackInfo the
		/// library fills in; on failure it comes from the search result.
		/// </summary>
		private void AddTracks(StringBuilder message, ArrayList trackCollection)
		{
			DateTime addTracksStart = DateTime.Now;
			int numTracksAdded = 0;
			int numTracksToAdd = 0;
			int numTracks = trackCollection.Count;

			try
			{
				for (int i = 0; i < numTracks; i++)
				{
					TrackInfo track = (TrackInfo)trackCollection[i];
					if (track.itemChecked == true)
					{
						numTracksToAdd++;
					}
				}
				message.Append("------------------------------" + Environment.NewLine);
				message.Append("Attempting to add " + numTracksToAdd + " missing tracks to your iTunes library" + Environment.NewLine);
				message.Append(addTracksStart.ToString("g") + ": Started adding selected tracks to iTunes" + Environment.NewLine);
				for (int i = 0; i < numTracks; i++)
				{
					TrackInfo track = (TrackInfo)trackCollection[i];
					if (track.itemChecked == true)
					{
						TrackInfo trackInfo = new TrackInfo();

						if (_itunes.AddTrackToLibrary(track.location, ref trackInfo) == true)
						{
							message.Append("Successfully added " + trackInfo.songName + Environment.NewLine);
							numTracksAdded++;
						}
						else
						{
							message.Append("Could not add " + track.songName + Environment.NewLine);
						}
					}
					// Maps the loop index onto 50 to 99. Example with 4 tracks: i=0 gives 50, i=1
					// gives 100/4/2+50 = 62, i=2 gives 75, i=3 gives 87. With no tracks the loop
					// does not run, so nothing is divided by zero.
					UpdateStatus(((i * 100) / numTracks / 2) + 50);
				}

			}
			catch(ThreadAbortException)
			{
			}
			catch(ThreadInterruptedException)
			{
			}
			catch(Exception e)
			{
				message.Append("ERROR Adding Tracks: " + e.Message + Environment.NewLine);
			}
			finally
			{
				// Logs the count added so far, including when the loop stopped on an error.
				message.Append("iTSync added " + numTracksAdded + " tracks" + Environment.NewLine);
				TimeSpan diff = DateTime.Now - addTracksStart;
				message.Append("Process took " + diff + "mS" + Environment.NewLine);
			}
		}

		#region Write to Activity Log File

		/// <summary>
		/// Rewrites the whole file with the new record first and the kept earlier records after it,
		/// so the log reads newest first. If no file exists, logEntriesToLeave stays empty and the
		/// file holds only the new record.
		/// </summary>
		private void WriteActivityLogFile(string message)
		{
			if (_activityLogSize != ACTIVITY_LOG_SIZE.NONE)
			{
				// Every record starts with two newlines and the marker line, and the trimming loop
				// below searches for that marker.
				string recordHeader = "\n\n*******New Activity Record*******\n";
				string recordMark = "*******New Activity Record*******";
				string prevLogEntries = "";

				StringBuilder logEntriesToLeave = new StringBuilder();

				if (System.IO.File.Exists(_activityLogLocation) == true)
				{
					using (System.IO.TextReader reader = new System.IO.StreamReader(_activityLogLocation))
					{
						prevLogEntries = reader.ReadToEnd();
					}

					// i starts at 1 so the search skips the marker that opens the file. Each chunk
					// from i-1 up to, but not including, the next marker is one previous run.
					int i = 1;
					int length = prevLogEntries.Length;
					int count = 0;
					int searchLength = 0;
					int recordsToKeep = GetLogSize(_activityLogSize);

					if (_activityLogSize == ACTIVITY_LOG_SIZE.UNLIMITED)
					{
						logEntriesToLeave.Append(prevLogEntries);
						i = -1;
					}
					else
					{
						// Keeps at most recordsToKeep-1 previous runs, so with the new one
						// there are recordsToKeep in total. For example, LAST_10 keeps 9 old
						// records plus the current one. The first chunk is the text before the
						// first marker, so it is counted too.
						while ((i <= length) && (count < recordsToKeep))
						{
							searchLength = length - i;
							// Because i is set one past the last marker found, each chunk taken
							// from i-1 starts with that marker.
							int indexOfNextLogEntry = prevLogEntries.IndexOf(recordMark, i, searchLength);
							// A file with fewer records than the cap also ends here. Example with
							// LAST_10 and three records: the loop takes the leading newlines and
							// two records, finds no marker after the third, and keeps the whole
							// old file, so the new file has four records.
							if (indexOfNextLogEntry == -1)
							{
								// This means that the log file is not properly formatted and thus we cannot control its length.
								// Thus we will leave the file length as is, and overwrite.

								logEntriesToLeave.Remove(0, logEntriesToLeave.Length);
								logEntriesToLeave.Append(prevLogEntries);
								break;
							}
							else
							{
								int recordLength = indexOfNextLogEntry - (i - 1);
								logEntriesToLeave.Append(prevLogEntries.Substring(i - 1, recordLength));
								i = indexOfNextLogEntry + 1;
								count++;
							}

						}
					}
				}
				// false overwrites the file instead of appending to it.
				using (System.IO.TextWriter writer = new System.IO.StreamWriter(this._activityLogLocation, false))
				{
					writer.Write(recordHeader);
					writer.Write(message);
					writer.Write(logEntriesToLeave);
				}
			}
		}

		/// <summary>
		/// Does nothing when no handler is attached; handlers run on the worker thread, not on the
		/// thread that called Run.
		/// </summary>
		private void UpdateStatus(int percent)
		{
			string message = "iTSyncBG: Synchronization in progress: " + percent + "% complete.";
			if ( OnStatusUpdate != null)
			{
				OnStatusUpdate(this, message);
			}
		}

		#endregion

		/// <summary>
		/// NONE and UNLIMITED fall through to 0, which is never used: NONE skips writing and
		/// UNLIMITED takes its own branch.
		/// </summary>
		private int GetLogSize(ACTIVITY_LOG_SIZE size)
		{
			int returnVal = 0;
			switch (size)
			{
				case ACTIVITY_LOG_SIZE.LAST_10:
					returnVal = 10;
					break;
				case ACTIVITY_LOG_SIZE.LAST_25:
					returnVal = 25;
					break;
				case ACTIVITY_LOG_SIZE.LAST_50:
					returnVal = 50;
					break;
				case ACTIVITY_LOG_SIZE.LAST_100:
					returnVal = 100;
					break;
			}
			return returnVal;
		}
		#endregion
	}
}
