using System;
using System.Collections;
using System.IO;
using System.Threading;
using iTunesLib;
using pridaLia.iTSync_Core.Core;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.iTunes
{
	/// <summary>
	/// Wrapper around the iTunes application object and the connected iPod.
	/// </summary>
	public class iTunes : Iipod, IPlaylist, ITrackLibrary
	{
		#region variables
		/// <summary>
		/// Created by the constructor and set to null by Close, so no member may be called after
		/// Close.
		/// </summary>
		private IiTunes iTunesApp;
		/// <summary>
		/// Stays null until ConnectToIpod finds an iPod source, and GetiPodTracks,
		/// GetiPodPlaylistTracks, RemoveTrackFromIpod and iPodInfo use it without checking, so
		/// ConnectToIpod must succeed first.
		/// </summary>
		private IITIPodSource ipod;
		#endregion
        
        #region public methods
		/// <summary>
		/// Constructor. Creates a ITunesApp instance.
		/// </summary>
		public iTunes()
		{
			//create an instance of the ITunesApp object
			iTunesApp = new iTunesLib.iTunesAppClass();
		}

		/// <summary>
		/// cleans up any variables and released all the objects from memory
		/// </summary>
		public void Close()
		{
			//release the main iTunes application object
			if ( iTunesApp != null )
			{
				// Frees the COM reference to the application right away instead of waiting for the
				// garbage collector.
				System.Runtime.InteropServices.Marshal.ReleaseComObject (iTunesApp);
				iTunesApp = null;
			}
		}
        
		/// <summary>
		/// Gets the path to the iTunes Music Library.xml file
		/// </summary>
		public string LibraryXMLPath
		{
			get
			{
				return iTunesApp.LibraryXMLPath;
			}
		}

		/// <summary>
		/// Get the names of the User Playlists.
		/// </summary>
		/// <returns>ArrayList of Playlist names.</returns>
		public ArrayList GetUserPlaylistCollection()
		{
			// Only names are returned, not playlist objects, so callers keep no COM references.
			ArrayList playlistNames = new ArrayList();

			//access the Playlist collection
			IITPlaylistCollection playlists = iTunesApp.LibrarySource.Playlists;
			
			foreach (IITPlaylist playlist in playlists)
			{
				//only add user playlists
				if (playlist.Kind == ITPlaylistKind.ITPlaylistKindUser)
				{
					//only straight forwards user playlists, no smart playlists
					IITUserPlaylist userPlaylist = (IITUserPlaylist) playlist;
					// Only user playlists are cast to IITUserPlaylist, because only that kind has
					// the Smart property.
					if (userPlaylist.Smart == false)
					{
						playlistNames.Add (playlist.Name);
					}
				}	//end if
			}	//end foreach

			return playlistNames;
		}//end fn
		/// <summary>
		/// Add a track to the playlist
		/// </summary>
		/// <param name="playlistName">The playlist to add the track to.</param>
		/// <param name="songName">The track to be added</param>
		/// <returns>true if the track was added.</returns>
		public bool AddTrackToPlaylist(string playlistName, string songName)
		{
			// Every failure, whether the track or playlist is not found, the cast fails or the add
			// throws, is swallowed and reported as false.
			bool myReturn = false;

			try
			{
				//first find the track we want to add
				IITTrack item = iTunesApp.LibraryPlaylist.Tracks.get_ItemByName (songName);

				//find the playlist to add it to
				IITUserPlaylist destPlaylist = (IITUserPlaylist) iTunesApp.LibrarySource.Playlists.get_ItemByName (playlistName);	
		
				//add the track to the destination playlist
				//object refers to our original object which was the source track
				//hack hack reference
				object itemAsObj = item;
				// AddTrack takes a ref object, so the track is boxed into a local variable first.
				destPlaylist.AddTrack (ref itemAsObj);
				//if we get here then everything was OK
				myReturn = true;
			}
			catch (Exception)
			{
			}

			return myReturn;
		}//end fn

		/// <summary>
		/// Remove a track from iTunes.
		/// </summary>
		/// <param name="trkInfo">The track info structure that was either retrieved by GetLibraryTracks or GetiPodTracks</param>
		/// <param name="playlistName">iTunes playlist to remove track from.</param>
		/// <param name="freedSpace">total track space sovled by the removal of tracks.</param>
		public bool RemoveTrackFromLibraryPlaylist(TrackInfo trkInfo, string playlistName, ref double freedSpace)
		{
			//search through the iTunes Library playlists
			return RemoveTrackFromPlaylist(trkInfo, playlistName, iTunesApp.LibrarySource.Playlists, ref freedSpace);
		}

		/// <summary>
		/// Get the iTunes playlist tracks
		/// </summary>
		/// <param name="playlistIndex">The index number of the playlist to get the tracks from.</param>
		/// <returns>ArrayList of tracks.</returns>
		public ArrayList GetTracksFromPlaylist(int playlistIndex)
		{
			// Lists only names, so two tracks with the same name show up as two identical entries.
			ArrayList trackNames = new ArrayList();

			//get the playlist numeber
			IITPlaylist playlist = iTunesApp.LibrarySource.Playlists.get_Item (playlistIndex);
		
			//get the track info
			foreach(IITTrack track in playlist.Tracks)
			{
				trackNames.Add (track.Name);
			}//end foreach

			return trackNames;
		}//end fn

		/// <summary>
		/// Add a new iTunes playlist to iTunes.
		/// </summary>
		/// <param name="playlistName">The playlist name.</param>
		public void AddPlaylist(string playlistName)
		{
			iTunesApp.CreatePlaylist(playlistName);
		}//end fn

		/// <summary>
		/// Retrieve all iTunes library tracks. 
		/// </summary>
		/// <param name="tracks">ArrayList gets filled with tracks.</param>
		/// <param name="callback">As tracks are retrieved this callback gets stepped to reflect the progress.</param>
		public void GetLibraryTracks(ref ArrayList tracks, IWaitCallback callback)
		{
			// Counts only file tracks, so progress can stop short of the range, which is set from
			// the count of all tracks.
			int i = 0;

			//access the library
			IITLibraryPlaylist library = iTunesApp.LibraryPlaylist;
			//step through the library
			callback.SetRange(0, library.Tracks.Count);

			foreach(IITTrack track in library.Tracks)
			{
				if (track.Kind == ITTrackKind.ITTrackKindFile)
				{
					TrackInfo trkInfo = new TrackInfo();
					this.GetTrackInfo (track, ref trkInfo, false, null);
                    
					//add to info structure
					tracks.Add (trkInfo);
					
					// Checked after the add, so an aborted run still returns every track read so
					// far in the list.
					if(callback.IsAborting)
						return;

                    callback.StepTo(i++);
                    // The short pause on each track keeps the progress display responsive.
                    Thread.Sleep(10);

				}//end if
			}//end foreach
		}//end fn

		/// <summary>
		/// Add a  media file to the Library. 
		/// </summary>
		/// <param name="file">The full path to a Audio track.</param>
		/// <param name="trkInfo">Returns as much availble metadata as well as the file size.</param>
		/// <returns>true if file was added by iTunes.</returns>
		public bool AddTrackToLibrary(string file, ref TrackInfo trkInfo)
		{
			bool myReturn = false;
			// The first pass does not sleep; each later pass waits one second. The counter starts
			// at 20, so the add is treated as successful only if it ends within about 19 seconds.
			int timeOutCounter = 20;
			try
			{
				IITOperationStatus status = iTunesApp.LibraryPlaylist.AddFile (file);
				//wait for the file to finish being added
				do
				{
					// Post-decrement compares the old value, so the first pass sees 20 and does
					// not sleep, and every later pass sees 19 or less and sleeps.
					if (timeOutCounter-- < 20)
					{
						//slow down now
						Thread.Sleep (1000);
					}
					//while this file is being added
				}while (status.InProgress);

				//get back the added track
				if ( timeOutCounter >0 )
				{
					myReturn = true;
					// Status track collections are 1-based, so item 1 is the first track that was
					// added.
					IITTrack trackAdded = status.Tracks.get_Item (1);
					//get back track info
					GetTrackInfo (trackAdded, ref trkInfo, false, null);
				}
			}
			catch (Exception)
			{
			}
			return myReturn;
		}

		/// <summary>
		/// Remove a track from iTunes.
		/// </summary>
		/// <param name="trkInfo">The track info structure of the track to be removed. 
		/// Either retrieved by GetLibraryTracks or GetiPodTracks</param>
		public bool RemoveTrackFromLibrary(TrackInfo trkInfo, ref double freedSpace)
		{
			//search through the iTunes Library playlist
			return RemoveSingleTrack(trkInfo, iTunesApp.LibraryPlaylist, ref freedSpace);
		}//end fn

		/// <summary>
		/// Plays the first file track in the library whose name, size and artist match and whose
		/// location is unknown or the same; if nothing matches or an error occurs, nothing happens.
		/// </summary>
		public void PlayTrack(TrackInfo trkInfo)
		{
			//need to find the track in the iPod source or library source path
			IITFileOrCDTrack foundTrack = null;
			IITPlaylist playList = iTunesApp.LibraryPlaylist;
			try
			{
				//search to see if we have this particular track
				IITTrackCollection tracks = playList.Search (trkInfo.songName, ITPlaylistSearchField.ITPlaylistSearchFieldSongNames);
			
				//make sure it is a file track not a cd track
				for (int i=1; i <= tracks.Count; i++ )
				{
					// Search results are 1-based, so the loop runs from 1 up to and including
					// Count.
					if ( tracks.get_Item(i).Kind == ITTrackKind.ITTrackKindFile )
					{
						//cast it as a file track so we have access to the extra properties
						foundTrack = (IITFileOrCDTrack)tracks.get_Item(i);
						//check the track size and artist name
						if (trkInfo.size == foundTrack.Size &&
							string.Compare(trkInfo.artist, foundTrack.Artist, false) == 0)
						{
							//check if we have a location
							if (foundTrack.Location == null || 
								string.Compare (foundTrack.Location, trkInfo.location, false) == 0)
							{
								//play it back
								playList.Tracks.get_Item (foundTrack.Index).Play();
								//we have played it back so break out
								break;
							}//if foound 
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}//fn

		/// <summary>
		/// will step through the entire library and check for files that are listed in iTunes
		/// but no long exists on the hard drive.
		/// Dead tracks will be deleted from iTunes.
		/// </summary>
		/// <param name="deadTrackCount">The number of deleted tracks.</param>
		/// <param name="callback">The track number of libraries being checked will be 
		/// shown through the callback.</param>
		/// <returns>An arrary of strings that currepond to the
		/// tracks that wer e deleted from the library.</returns>
		public ArrayList RemoveDeadTracks(ref int deadTrackCount, IWaitCallback callback)
		{
			//LibraryTrackCount - the number of track st the start of the operation
			int LibraryTrackCount = 0;
			string filePath;
			//the array to hold the deleded tracks
			ArrayList deadTrackInfo = new ArrayList();

			IITTrack itunesTrack;
			IITFileOrCDTrack itunesFileTrack;

			// Walks from the last index back to the first so that deleting a track does not shift
			// the indexes still to be visited.
			IITLibraryPlaylist library = iTunesApp.LibraryPlaylist;
			LibraryTrackCount = library.Tracks.Count;
			//step through the library from back to front
			callback.Begin (0, LibraryTrackCount);

			for (int i = LibraryTrackCount ; i > 0 ; i--)
			{	
				//get each track in turn
				itunesTrack = library.Tracks.get_Item(i);
				// Progress reaches LibraryTrackCount - 1 at most. For example, with 100 tracks, i
				// = 100 gives 0 and i = 1 gives 99.
				callback.SetText ("Checking track: " + itunesTrack.Name);
                
				//we can only work with File tracks
				if ( itunesTrack.Kind == ITTrackKind.ITTrackKindFile )
				{
					//need to cast tehn track as a file track so we have access to the Location property
					itunesFileTrack = (IITFileOrCDTrack) itunesTrack;
					filePath = itunesFileTrack.Location;
					// A null Location also counts as missing, because File.Exists returns false
					// for null.
					if ( File.Exists (filePath) != true )
					{
						//the track doesn't exist, mark for deletion and delete it
						deadTrackInfo.Add (itunesFileTrack.Artist + "-" + itunesFileTrack.Name);
						// Removes the entry from the library; the loop only deletes when
						// File.Exists finds no file.
						itunesTrack.Delete();
						deadTrackCount++;
					}//end if
				}//end if

				callback.StepTo (LibraryTrackCount - i);
                
				// Returns null on abort, so tracks already deleted are not reported and the caller
				// must handle null.
				if (callback.IsAborting)
					return null;
				Thread.Sleep (30);

				// Checked again after the sleep so an abort requested during the pause takes
				// effect before the next track.
				if (callback.IsAborting)
					return null;
			}
		
			return deadTrackInfo;
		}//end fn

		#endregion

		#region iPod methods

		/// <summary>
		/// Update the iPOD. This will add and delete files (if any) that are located 
		/// in the 'On-The-Go' playlist.
		/// </summary>
		public void UpdateiPod()
		{
			// Finds the iPod source again on each call; if no iPod is connected, the call does
			// nothing.
			if (ConnectToIpod())
			{
				//call the iTunes update command
				ipod.UpdateIPod();
			}
		}//end fn

		/// <summary>
		/// Eject the iPod. This is the clean way of removing it.
		/// </summary>
		public void EjectiPod()
		{
			// to eject, issue the UpdateIPod() or EjectIPod() method
			if (ConnectToIpod())
			{
                //call the iTunes eject command
                ipod.EjectIPod();
			}
		}//end fn

		/// <summary>
		/// Retrieve all iPOD tracks. 
		/// </summary>
		/// <param name="tracks">ArrayList of tracks.</param>
		/// <param name="callback">Shows the progress as tracks are retrieved.</param>
		public void GetiPodTracks(ref ArrayList tracks, IWaitCallback callback)
		{
			int i = 0;
			// The iPod name becomes the first part of each track's location, in the form
			// name/playlist.
			string name = ipod.Name;
			IITPlaylistCollection playlists = ipod.Playlists;

			//for each playlist on the iPOD
			foreach(IITPlaylist playlist in playlists)
			{
				if (callback.IsAborting)
					return;
				//for the Master playlist for the iPOD
				//which contains all the tracks
				if (playlist.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
				{
					// Each library-kind playlist resets the range, but i keeps counting across
					// playlists.
					callback.SetRange (0, playlist.Tracks.Count);
					foreach(IITTrack track in playlist.Tracks)
					{
						if (track.Kind == ITTrackKind.ITTrackKindFile)
						{
							TrackInfo trkInfo = new TrackInfo();
							GetTrackInfo (track, ref trkInfo, true, name);
                        
							//add the track
							tracks.Add (trkInfo);
                        
							//check for user cancel
							if(callback.IsAborting)
								return;

							// Post-increment, so the first step reports 0.
							callback.StepTo(i++);
						}
					}//end foreach track

					//keep it smooth
					Thread.Sleep (10);
				}//end if
			}//end foreach	
		}//end fn

		/// <summary>
		/// Retrieve the tracks of the iPOD user playlists. 
		/// </summary>
		/// <param name="tracks">An ArrayList, will be filled with track info</param>
		/// <param name="callback">show progress as done</param>
		public void GetiPodPlaylistTracks(ref ArrayList tracks, IWaitCallback callback)
		{
			int i = 0;
			// Progress is counted per playlist, not per track.
			string name = ipod.Name;
			IITPlaylistCollection playlists = ipod.Playlists;

			if (callback.IsAborting)
				return;

			callback.SetRange (0, playlists.Count);

			//for each playlist on the iPOD
			foreach(IITPlaylist playlist in playlists)
			{
				if (callback.IsAborting)
					return;

				// Steps before the filters run, so skipped playlists still count toward progress.
				callback.StepTo(i++);
				//for the user playlists on the iPOD
				if (playlist.Kind == ITPlaylistKind.ITPlaylistKindUser)
				{
					IITUserPlaylist userPlaylist = (IITUserPlaylist) playlist;
					//skip smart playlists and the 'On-The-Go' playlist
					if (userPlaylist.Smart == false && 
						string.Compare(userPlaylist.Name, 0, "On-The-Go", 0, 9, true) != 0)
					{
						//foreach track in the playlist
						foreach(IITTrack track in playlist.Tracks)
						{
							if (track.Kind == ITTrackKind.ITTrackKindFile)
							{
								TrackInfo trkInfo = new TrackInfo();
								GetTrackInfo (track, ref trkInfo, true, name);
                        
								//add the track
								tracks.Add (trkInfo);
							}
						}//end foreach track
						//keep it smooth
						Thread.Sleep (10);
					}//end if smart or cd playlist
				}//end if
			}//end foreach	
		}//end fn

		/// <summary>
		/// Remove a track from iTunes.
		/// </summary>
		/// <param name="trkInfo">The track info structure that was either retrieved by GetLibraryTracks or GetiPodTracks</param>
		/// <param name="playlistName">iTunes playlist to remove track from.</param>
		/// <param name="freedSpace">total track space sovled by the removal of tracks.</param>
		public bool RemoveTrackFromIpod(TrackInfo trkInfo, string playlistName, ref double freedSpace)
		{
			//search through ipod playlists
			return RemoveTrackFromPlaylist(trkInfo, playlistName, ipod.Playlists, ref freedSpace);
		}//end fn

		/// <summary>
		/// Connect to the iPOD
		/// </summary>
		public bool ConnectToIpod()
		{
			//iPOD is just another source in iTunes
			foreach (IITSource source in iTunesApp.Sources)
			{
				// Takes the first iPod source only; any other connected iPods are ignored.
				if (source.Kind == ITSourceKind.ITSourceKindIPod)
				{
					//cast it to a iPod
					ipod = (IITIPodSource) source;
					return true;
				}//end if
			}

			return false;
		}//end fn

		/// <summary>
		/// Get the current iPOD capacity and remaining space.
		/// </summary>
		/// <param name="capacity">the total capacity of the iPOD</param>
		/// <returns>remaining iPOD bytes</returns>
		public double iPodInfo(ref double capacity)
		{
			// Values come from the iPod source, which must be set by ConnectToIpod first.
			capacity = ipod.Capacity;
			return ipod.FreeSpace;
		}//end fn

		#endregion

		#region private methods

		/// <summary>
		/// Detect and remove the first appearance of the track from the playlist.
		/// </summary>
		/// <param name="trkToRemove">The track info structure - this is either retrieved from a 
		/// call to GetLibraryTracks or GetiPodTracks</param>
		/// <param name="playlist">the iTunes playlist.</param>
		/// <param name="freedSpace">The amount of bytes saved from the deleteion.</param>
		/// <returns>true if track was deleted.</returns>
		private bool RemoveSingleTrack(TrackInfo trkToRemove, IITPlaylist playlist, ref double freedSpace)
		{
			bool myRetVal = false;
			IITFileOrCDTrack foundTrack=null;
			try
			{
				//search to see if we have this particular track
				IITTrackCollection tracks = playlist.Search (trkToRemove.songName, ITPlaylistSearchField.ITPlaylistSearchFieldSongNames);
			
				//make sure it is a file track not a cd track
				for (int i=1; i <= tracks.Count; i++ )
				{
					if ( tracks.get_Item(i).Kind == ITTrackKind.ITTrackKindFile )
					{
						//cast it as a file track so we have access to the extra properties
						foundTrack = (IITFileOrCDTrack)tracks.get_Item(i);
						//check the track size and artist name
						if ( trkToRemove.size == foundTrack.Size )
						{
							// A null artist on the found track counts as a match, unlike
							// PlayTrack, which compares the artist every time.
							if (foundTrack.Artist == null || 
								string.Compare(trkToRemove.artist, foundTrack.Artist, false)==0)
							{
								//check if we have a location
								if (foundTrack.Location == null || 
									string.Compare (foundTrack.Location, trkToRemove.location, false) == 0)
								{
									//when we get here we have found the track
									//now we need to delete it and get the recuovered space
									// The size is counted only once the delete succeeded.
									double trackSize = playlist.Tracks.get_Item (foundTrack.Index).Size;
									// Reaches the track again through its index in the playlist,
									// so the delete acts on this playlist's entry, not on the
									// search result.
									playlist.Tracks.get_Item (foundTrack.Index).Delete();
									freedSpace += trackSize;
									//this method is a success
									myRetVal = true;
									//we have found the track so break out
									break;
								}//if foound 
								//if we have departed from here without finding the track
								//then this method has failed
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			return myRetVal;
		}

		/// <summary>
		/// Delete the first occurance of the track from the playlist.
		/// </summary>
		/// <param name="trkInfo">The track info structure retrieved by GetLibraryTracks or GetiPodTracks</param>
		/// <param name="playlistName">iTunes playlist to remove from.</param>
		/// <param name="playlists">The playlists to search through.</param>
		/// <param name="freedSpace">total space recovered from deletions.</param>
		private bool RemoveTrackFromPlaylist (TrackInfo trkInfo, string playlistName,
		                                        IITPlaylistCollection playlists, ref double freedSpace)
		{
			bool myRetVal = false;

			//search through the iTunes Library playlist looking for the playlist and track to remove
			for (int i=1; i <= playlists.Count; i++)
			{
				// Playlist collections are 1-based. Names are matched exactly and with case, and
				// the search stops at the first playlist where a removal succeeds.
				IITPlaylist playlist = playlists.get_Item (i);

				//iTunes thinks its clever by not maintaining playlist order
				if (string.Compare (playlist.Name, playlistName, false) == 0)
				{
					//call common code
					myRetVal = RemoveSingleTrack (trkInfo, playlist, ref freedSpace);
				}

				if ( myRetVal )
				{
					//quit out
					break;
				}
			}
			//ok
			return myRetVal;
		}
		#endregion


		/// <summary>
		/// Fills trkInfo in place. Non-file tracks return early and leave it unchanged. Missing
		/// name, artist, album or file are replaced by placeholder text.
		/// </summary>
		private void GetTrackInfo(IITTrack track, ref TrackInfo trkInfo, bool ipodTrack, string ipodName)
		{
			//make sure it is a file track
			if (track.Kind != ITTrackKind.ITTrackKindFile)
				return;

			//cast the track to a file track
			//this gives access to extra file infomation like path name
			IITFileOrCDTrack fileTrack = (IITFileOrCDTrack) track;

			//make sure we have the name
			if (track.Name == null)
			{
				trkInfo.songName = "Track name could not be found";
			}
			else
			{
				trkInfo.songName = track.Name;
			}
			//make sure we have the artist
			if (track.Artist == null)
			{
				trkInfo.artist = "Track artist could not be found";
			}
			else
			{
				trkInfo.artist = track.Artist;
			}
			//build up the path to the track
			if (ipodTrack == true)
			{
				//ipod track
				trkInfo.location = ipodName + "/" + track.Playlist.Name;
			}
			else
			{
				//iTunes library track
				if (fileTrack.Location==null || System.IO.File.Exists (fileTrack.Location)==false)
				{
					// A missing file gets placeholder text, so a dead library track cannot match a
					// real path in CompareByLocationClass.
					trkInfo.location = "File does not exists at this location";
				}
				else
				{
					trkInfo.location = fileTrack.Location;
				}
			}

			if (track.Album == null)
			{
				trkInfo.album = "Track album could not be found";
			}
			else
			{
				trkInfo.album = track.Album;
			}
        
			//track info
			trkInfo.size = track.Size;
			// Date and time use the current culture, so this string may not sort in date order.
			trkInfo.dateAdded = track.DateAdded.ToShortDateString()  + " " + track.DateAdded.ToShortTimeString();
			trkInfo.playTime = track.Time;
			trkInfo.format = track.KindAsString;
			trkInfo.kind = track.Kind.ToString();
			// The index is only valid until the library changes.
			trkInfo.iTunesIndex = track.Index.ToString();
			trkInfo.playedCount = track.PlayedCount;
			trkInfo.bitRate = track.BitRate;
			trkInfo.genre = track.Genre;
			trkInfo.rating = track.Rating;
		}
	}
}
