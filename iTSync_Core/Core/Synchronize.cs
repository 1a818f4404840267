using System;
using System.Collections;
using System.IO;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	///  Class with various methods used in File synchronization.
	/// </summary>
	public class Synchronize
	{
		private string[]  split;
		private string   location;
		private int startPoint, cntMissDirectories = 0;

		private ArrayList  uniqueiTunesLocations  = new ArrayList(),
						   missingDirectories     = new ArrayList();

		private string     progFiles              = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).ToLower();

		private string     docAndSettings         = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
						   docAndSettingsName     = "",
						   rootDrive              = "";

		private char[]     envPath                = {'\\'},
						   seps                   = {'\\', '/'};

		/// <summary>
		/// Find all (okay, many but not all) unique locations... 
		/// Needed, because file for same song exists in more than one location.
		/// DRM'd files and more kinds of files not supported by iTunes
		/// will give song extracted from files with the same name 
		/// but not same path.
		/// </summary>
		/// <param name="callback"></param>
		/// <param name="iTunesTracks"></param>
		/// <param name="searchDepth"></param>
		/// <param name="directories"></param>
		public void findUniqueLocations(IWaitCallback callback, ref ArrayList iTunesTracks, SyncSearchDepth searchDepth, string[] directories)
		{
			// User has selected some directories / files as search parameters...
			for (int i = 0; i < directories.Length; i++)
			{
				// A null entry ends the list, so directories after the first null are ignored.
				if (directories[i] == null)
					break;
				else
				{
					uniqueiTunesLocations.Add(directories[i]);
					if (searchDepth == SyncSearchDepth.Extensive)
						dirSearch(directories[i]);
				}
			}
			// Now look deeper found some strays with this one ;)
			this.findUniqueLocations(callback, ref iTunesTracks, searchDepth);
		}

		/// <summary>
		/// Finds unique locations from
		/// opened iTunes Library Playlist.
		/// </summary>
		/// <param name="callback">IWaitCallBack.</param>
		/// <param name="iTunesTracks">The loaded library.</param>
		/// <param name="searchDepth">How deep to search.</param>
		public void findUniqueLocations(IWaitCallback callback, ref ArrayList iTunesTracks, SyncSearchDepth searchDepth)
		{	
			try
			{
				// Keeps "drive\first" and "drive\first\second" of the Personal folder, lowercased,
				// for comparison. Example: "C:\Documents and Settings\Bob\My Documents" gives
				// "c:\documents and settings" and "c:\documents and settings\bob".
				split                  = docAndSettings.Split(envPath);
				docAndSettings         = String.Join(@"\", split, 0, 2).ToLower();
				docAndSettingsName     = String.Join(@"\", split, 0, 3).ToLower();

				// The drive is taken from the Program Files path, e.g. "c:\program files" gives
				// "c:".
				split                  = progFiles.Split(envPath);
				rootDrive              = split[0].ToLower();
			
				// Progress is counted in tracks here and in folders later in createMyPlaylist.
				callback.SetRange(0, iTunesTracks.Count);

				if (searchDepth == SyncSearchDepth.MyMusic)
					searchMyMusic(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic).Split(envPath));

				for (int cnt = 0; cnt < iTunesTracks.Count; cnt++)
				{
					// Splitting on both slash kinds lets a URL be recognised by its first segment
					// "http:".
					split = ((TrackInfo) iTunesTracks[cnt]).location.Split(seps);
					// Streamed tracks have no folder to scan and are skipped, including their
					// progress step.
					if (split[0].ToLower() != "http:")
					{
						switch(searchDepth)
						{
							case SyncSearchDepth.iTunes:
								searchiTunes(split);
								break;
						
							case SyncSearchDepth.Shallow:
								searchShallow(split);
								break;
					
							case SyncSearchDepth.Deep:
								searchDeep(split);
								break;
						
							case SyncSearchDepth.Extensive:
								searchExtensive(split);
								break;
						}

						// Abort is checked before the step, so an aborted run leaves the bar at
						// the previous track.
						if (callback.IsAborting)
							break;

						callback.StepTo(cnt);
						System.Threading.Thread.Sleep(1);
					}
				}
			}
			catch (Exception e)
			{
				// The error log records the depth and the last split path, which may be from the
				// Program Files or Personal folder if the failure came before the track loop.
				SyncGlobals.errorLog.Append(e.ToString() + "\n Searching Depth: " +
											searchDepth + "\nFailed on: " +
											String.Join(@"/",
											split));
			}
		}

		/// <summary>
		/// Searches iTunes.
		/// </summary>
		/// <param name="split">string[]</param>
		private void searchiTunes(string[] split)
		{
			// A path ending in a separator gives an empty last segment, so one more segment is
			// dropped to reach the folder.
			if (split[split.Length - 1] != (""))
				location = String.Join(@"\", split, 0, (split.Length - 1));
			else
				location = String.Join(@"\", split, 0, (split.Length - 2));

			if (!this.uniqueiTunesLocations.Contains(location))
				this.uniqueiTunesLocations.Add(location);
		}

		/// <summary>
		/// Searches one level up and down
		/// of the path supplied by split.
		/// </summary>
		/// <param name="split">string[] to generate unique locations from.</param>
		private void searchShallow(string[] split)
		{
			// Example: "C:\a\b\c\d\song.mp3" has 6 segments; the loop runs only for cnt 1, adding
			// "C:\a\b\c\d". Shorter paths add only the track's own folder.
			startPoint = split[split.Length -1] == "" ? 2 : 1;  // Empty one added at the end because path ends with '\'

			for (int cnt = startPoint; cnt < Math.Max(split.Length - 4, startPoint + 1); cnt++)
			{
				location = String.Join(@"\", split, 0, (split.Length - cnt));

				if (!this.uniqueiTunesLocations.Contains(location))
					this.uniqueiTunesLocations.Add(location);
			}
		}

		/// <summary>
		/// Searches deeper level up
		/// of the path supplied by split.
		/// </summary>
		/// <param name="split">string[] to generate unique locations from.</param>
		private void searchDeep(string[] split)
		{
			// Same range as searchShallow, but each newly found ancestor also has its direct
			// subfolders added.
			startPoint = split[split.Length - 1] == "" ? 2 : 1;  // Empty one added at the end because path ends with '\'
			
			for (int cnt = startPoint; cnt < Math.Max(split.Length - 4, startPoint + 1); cnt++)
			{
				location = String.Join(@"\", split, 0, (split.Length - cnt));

				if (!this.uniqueiTunesLocations.Contains(location))
				{
					this.uniqueiTunesLocations.Add(location);

					// Listing the drive root, the profile folders or Program Files would pull in
					// large unrelated trees. Comparison is lowercase because those values were
					// lowercased. A folder that was moved or deleted is not listed.
					if (location.ToLower() != rootDrive && location.ToLower() != docAndSettings
						&& location.ToLower() != progFiles && location.ToLower() != docAndSettingsName
						&& Directory.Exists(location))
						foreach (string dir in Directory.GetDirectories(location))
							if (!this.uniqueiTunesLocations.Contains(dir))
								this.uniqueiTunesLocations.Add(dir);
				}
			}
		}

		/// <summary>
		/// Special search for the My Music folder
		/// because iTunes has taken quite a detour around
		/// this folder in a default install.
		/// </summary>
		/// <param name="split"></param>
		private void searchMyMusic(string[] split)
		{
			// The split is rejoined in full, so this is the My Music path with separators turned
			// to backslashes.
			location = String.Join(@"\", split, 0, split.Length);

			if (!this.uniqueiTunesLocations.Contains(location))
			{
				this.uniqueiTunesLocations.Add(location);
				this.dirSearch(location);
			}
		}

		/// <summary>
		/// Searches System Specific
		/// root dir supplied from split.
		/// </summary>
		/// <param name="split">string[] to generate unique locations from.</param>
		private void searchExtensive(string[] split)
		{
		
			// Same ancestor range as searchDeep, but each new ancestor is scanned recursively
			// through dirSearch.
			startPoint = split[split.Length - 1] == "" ? 2 : 1;  // Empty one added at the end because path ends with '\'
		
		
			for (int cnt = startPoint; cnt < Math.Max(split.Length - 4, startPoint + 1); cnt++)
			{
				location = String.Join(@"\", split, 0, (split.Length - cnt));

				if (!this.uniqueiTunesLocations.Contains(location))
				{
					this.uniqueiTunesLocations.Add(location);

					if (location.ToLower() != rootDrive && location.ToLower() != docAndSettings
						&& location.ToLower() != progFiles && location.ToLower() != docAndSettingsName
						&& Directory.Exists(location))
						this.dirSearch(location);
				}
			}
		}

		/// <summary>
		/// Recusevly enters an root location and finds all subfolders.
		/// </summary>
		/// <param name="rootDir">The root Directory to search.</param>
		private void dirSearch(string rootDir)
		{
			// Recurses even into folders already listed, so overlapping roots are walked again. An
			// unreadable folder is skipped with its subfolders.
			string[] subDirs;
			try
			{
				subDirs = Directory.GetDirectories(rootDir);
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}

			foreach (string str in subDirs)
			{
				if (!this.uniqueiTunesLocations.Contains(str))
					this.uniqueiTunesLocations.Add(str);
			
				this.dirSearch(str);
			}
		}
	
		/// <summary>
		/// Creates a uniqiTunes playlist.
		/// </summary>
		/// <param name="callback">IWaitCallback.</param>
		/// <param name="myPlaylist">ArrayList without any songs.</param>
		/// <param name="iTunesTracks">A loaded iTunes Library Playlist.</param>
		/// <param name="searchFileTypes">FileTypes to extract a song from files.</param>
		public int createMyPlaylist(IWaitCallback callback, ref ArrayList myPlaylist, ref ArrayList iTunesTracks, string[] searchFileTypes, SyncSearchDepth searchDepth, string[] searchDirs)
		{
			string filter = null;
			int progBar   = 0;

			TrackInfo trackInformation;

			try
			{
				if (callback.IsAborting)
					return 0;

				// A null first entry means no directories were chosen, so only the library tracks
				// drive the search.
				if (searchDirs[0] != null)
					findUniqueLocations(callback, ref iTunesTracks, searchDepth, searchDirs);
				else
					findUniqueLocations(callback, ref iTunesTracks, searchDepth);

				// The range is the folder count; progBar also counts missing folders, so it ends
				// at this count.
				callback.SetRange(0, uniqueiTunesLocations.Count);

				foreach (string uniqueFolder in uniqueiTunesLocations)
				{
					DirectoryInfo dirToSearch = new DirectoryInfo(uniqueFolder);
					progBar++;

					if (!dirToSearch.Exists)
					{
						cntMissDirectories++;
						missingDirectories.Add(uniqueFolder);
					}
					else
					{
						// searchFileTypes must hold entries like ".mp3". A null or empty entry
						// makes the filter just "*" and ends the loop. Without one, entries past
						// SIZE_OF_SEARCH_ARRAY are never read and a shorter array throws.
						for(int i = 0; i < SyncGlobals.SIZE_OF_SEARCH_ARRAY; i++)
						{ 
							filter = "*" + searchFileTypes[i];

							if (filter.Length <= 1)
								break;

							foreach (FileInfo fInfo in dirToSearch.GetFiles(filter))
							{
								trackInformation                     = new TrackInfo();

								trackInformation.songName            = fInfo.Name;
								// Location is built from the listed folder string and not
								// fInfo.FullName, so it keeps the folder's original spelling for
								// comparison with library paths.
								trackInformation.location            = uniqueFolder + (@"\") + fInfo.Name;

								{
									trackInformation.album           = "Not Available";
									trackInformation.artist          = "Not Available";
									trackInformation.kind            = "Not Available";
									trackInformation.dateAdded       = fInfo.CreationTime.ToShortDateString() + " " + fInfo.CreationTime.ToShortTimeString();
									trackInformation.playTime        = "Not Available";
								}


								// The cast truncates files over 2 GB.
								trackInformation.size                = (int) fInfo.Length;
								trackInformation.show                = false;
								// "0" marks a file found on disk rather than taken from the
								// library.
								trackInformation.iTunesIndex         = "0";
							
								myPlaylist.Add(trackInformation);
							}
						}
						if (callback.IsAborting)
							return cntMissDirectories;

						callback.StepTo(progBar);
						System.Threading.Thread.Sleep(1);

						if (callback.IsAborting)
							return cntMissDirectories;
					}
				}

				// Report files are written only when at least one folder did not exist.
				if (missingDirectories.Count > 0)
					createMissingDirectoryList(missingDirectories);
			}
			catch (Exception e)
			{
				SyncGlobals.errorLog.Append(e.ToString());
			}
			// The count also covers folders recorded before an exception was logged.
			return cntMissDirectories;
		}

		/// <summary>
		/// Finds the songs missing.
		/// </summary>
		/// <param name="missSongCount">How many missisng?</param>
		/// <param name="callback">Progress Bar</param>
		/// <param name="playlistToCompare">ArrayList Playlist to Show</param>
		/// <param name="playlistToSearch">ArrayList of all songs to search.</param>
		/// <param name="compare">IComparer</param>
		/// <returns></returns>
		public ArrayList findMissingSongs(ref int missSongCount, IWaitCallback callback, ref ArrayList playlistToCompare, ref ArrayList playlistToSearch, IComparer compare, ref double freedSpace)
		{
			TrackInfo    trackToCompare;
			ArrayList    missingTracks = new ArrayList();	// Needed to find dead tracks if user wants to remove missing tracks afterwards.

			try
			{
				callback.SetRange(0, playlistToCompare.Count);

				// BinarySearch needs playlistToSearch sorted by the same comparer, so sorting must
				// come first. The caller's list is reordered in place.
				playlistToSearch.Sort(compare);

				for (int j = 0; j < playlistToCompare.Count; j++)
				{
					trackToCompare = (TrackInfo) playlistToCompare[j];

					// A negative result means no match under the comparer. These tracks are
					// flagged with show and their sizes added to freedSpace.
					if (playlistToSearch.BinarySearch(trackToCompare, compare) < 0)
					{
						trackToCompare.show = true;
						freedSpace         = freedSpace + trackToCompare.size;
						// TrackInfo is written back so the change to show is kept in the list.
						playlistToCompare[j] = trackToCompare;
						missSongCount++;
						missingTracks.Add(trackToCompare);
					}
					#region Update Progress Bar
					if (callback.IsAborting)
						return missingTracks;
#endregion
					callback.StepTo(j);
					System.Threading.Thread.Sleep(1);
				}
			}
			catch (Exception e)
			{
				SyncGlobals.errorLog.Append(e.ToString() + "\n" + e.StackTrace);
			}
			return missingTracks;
		}

		public ArrayList findMissingSongs(ref int missSongCount, IWaitCallback callback, ref ArrayList playlistToCompare, ref ArrayList playlistToSearch, IComparer compare)
		{
			// Overload for callers that do not need the total size of the missing tracks.
			double placeHolder = 0;
			return findMissingSongs(ref missSongCount, callback, ref playlistToCompare, ref playlistToSearch, compare, ref placeHolder);
		}

		/// <summary>
		/// Creates a text file and a HTML file containing all the directories, that could not be searched.
		/// </summary>
		/// <param name="missDirList"></param>
		private void createMissingDirectoryList(ArrayList missDirList)
		{
			bool showRow = false;
			int missDirCnt = 0;

			// FileMode.Create overwrites both reports from any earlier run.
			FileStream missDirFile  = new FileStream(SyncGlobals.iTSyncAppFolder + @"\Directories_missing_from_Library.txt", FileMode.Create);
			FileStream fStream      = new FileStream(SyncGlobals.iTSyncAppFolder + @"\Directories_missing_from_Library.htm", FileMode.Create);
			StreamWriter streamTwriter = new StreamWriter(fStream);
			StreamWriter missDirTwriter = new StreamWriter(missDirFile);
		
			streamTwriter.Write("<html>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<head>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<title>Missing Directory Listing by iTSync</title>");
			streamTwriter.WriteLine();
			streamTwriter.Write("</head>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<body>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<table border = '1' width = '100%'>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<tr>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<td align = 'center'><h3>List was generated by iTSync</h3></td>");
			streamTwriter.WriteLine();
			streamTwriter.Write("</tr>");
			streamTwriter.WriteLine();
			streamTwriter.Write("</table>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<table border = '1' width = '100%'>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<tr>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<td align = 'center'><h4>Number</h4></td>");
			streamTwriter.WriteLine();
			streamTwriter.Write("<td align = 'center'><h4>Directory</h4></td>");
			streamTwriter.WriteLine();
			streamTwriter.Write("</tr>");
			streamTwriter.WriteLine();

			missDirTwriter.Write("List was generated by iTSync");
			missDirTwriter.WriteLine();
			missDirTwriter.Write("---------------------------------------------------------------------------");
			missDirTwriter.WriteLine();
			missDirTwriter.Write("---------------------------------------------------------------------------");
			missDirTwriter.WriteLine();
			missDirTwriter.WriteLine();

			for (int i = 0; i < missingDirectories.Count; i++)
			{ 
				// Rows alternate between a plain and a silver background.
				showRow = !showRow;
				missDirCnt++;

				if (showRow)
					streamTwriter.Write("<tr>");
				else
					streamTwriter.Write("<tr bgcolor = 'silver'>");

				streamTwriter.WriteLine();
				streamTwriter.Write("<td align = 'center'>" + missDirCnt + "</td>");
				streamTwriter.WriteLine();
				// Folder paths go into the HTML unescaped.
				streamTwriter.Write("<td align = 'center'>" + missingDirectories[i] + "</td>");
				streamTwriter.WriteLine();
				streamTwriter.Write("</tr>");
				streamTwriter.WriteLine();

				missDirTwriter.Write("Missing Directory #" + missDirCnt);
				missDirTwriter.WriteLine();
				missDirTwriter.WriteLine();
				missDirTwriter.Write(missingDirectories[i]);
				missDirTwriter.WriteLine();
				missDirTwriter.Write("---------------------------------------------------------------------------");
				missDirTwriter.WriteLine();
			}

			streamTwriter.Write("</body>");
			streamTwriter.WriteLine();
			streamTwriter.Write("</html>");

			// Closing the writers flushes them and closes the underlying streams. An exception
			// before this point leaves both files open.
			streamTwriter.Close();
			missDirTwriter.Close();
		}
	}
}
