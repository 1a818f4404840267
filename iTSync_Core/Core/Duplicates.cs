using System;
using iTunesLib;
using System.Security.Cryptography;
using System.Collections;
using System.Threading;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// This object is used to find any duplicate entries the iTunes library may contain. Duplicated entries
	/// use up space unnecessaryily. This object let's you find those duplicates for your own viewing.
	/// </summary>
	public class Duplicates
	{
		private ArrayList _iTunesTracks, _duplicates;
		private DuplicateCriteria _dupCriteria;
		private int _uniqueDuplicates, _totalDuplicates, _category;
		private double _freedSpace;

		/// <summary>
		/// Constructor class.
		/// </summary>
		/// <param name="iTunesTracks">Supply reference to iTunesTracks</param>
		/// <param name="dupCriteria">Supply a criteria in which a duplicate is based upon.</param>
		public Duplicates(ArrayList iTunesTracks, DuplicateCriteria dupCriteria)
		{
			_uniqueDuplicates = 0;
			_totalDuplicates = 0;
			_freedSpace = 0;

			_dupCriteria = dupCriteria;

			_iTunesTracks = iTunesTracks;

			_duplicates = new ArrayList();

			_category = 0;
		}

		/// <summary>
		/// Returns all the duplicates found
		/// </summary>
		/// <param name="totalDuplicatesCount">The amount of total duplicates found. This total count is usually
		/// greater than uniqueDuplicates because it includes duplicates found in the duplicates.</param>
		/// <param name="uniqueDuplicatesCount">This is a count of all the duplicate sets found. Total duplicates found is
		/// usually greater than the unique duplicate count because it counts each duplicate set as 1.</param>
		/// <param name="freedSpace">Returns the space freed by deleting these songs.</param>
		public ArrayList getDuplicates(ref int totalDuplicatesCount, ref int uniqueDuplicatesCount, ref double freedSpace)
		{
			totalDuplicatesCount = _totalDuplicates;
			uniqueDuplicatesCount = _uniqueDuplicates;
			freedSpace = _freedSpace;
			return _duplicates;
		}

		/// <summary>
		/// Search through all the songs for a duplicate
		/// </summary>
		/// <param name="callback">Supply the callback used to report progress and check for aborting</param>
		public void searchPlaylist(IWaitCallback callback)
		{
			int dupCount = 0;// this is used to keep track of how many duplicates are found. Useful for using marked.
			ArrayList markedDups = new ArrayList();

			// The range covers every track, but progress is only stepped for tracks not yet shown,
			// so the bar can jump when a run of same-named tracks is skipped.
			callback.SetRange(0, _iTunesTracks.Count);

			//sort the list by song name. useful for organizing duplicates
			// Sorting by name first is what lets the scan below treat a run of adjacent equal
			// names as the only candidates, so each criteria method only compares tracks inside
			// one name group.
			_iTunesTracks.Sort(new SortBySongNameClass());

			// Stops one short of the end because a group needs at least two tracks; the last track
			// can only join a group started earlier.
			for (int trkIndex = 0; trkIndex < _iTunesTracks.Count - 1; trkIndex++)
			{
				TrackInfo trkInfo = (TrackInfo)_iTunesTracks[trkIndex];

				// Tracks already marked (show is true) have been placed in a group and are not
				// used to start a new one.
				if (!trkInfo.show)
				{
					callback.StepTo(trkIndex);
					callback.SetText("Checking track " + trkInfo.songName);

					// store the song you're searching in a TrackInfo object to compare to each next song in the list
					TrackInfo temp = trkInfo;
					// dupCount is shared across iterations and only ever moves forward, so each
					// track is visited by this inner scan at most once overall. The scan stops on
					// the first track whose name differs, case-insensitively.
					while (String.Compare(trkInfo.songName, temp.songName, true) == 0 && dupCount < _iTunesTracks.Count - 1)
					{
						dupCount++;
						temp = (TrackInfo)_iTunesTracks[dupCount];

						// The loop advances dupCount before testing, so the track that ends the
						// run is read but not added to markedDups.
						if (String.Compare(trkInfo.songName, temp.songName, true) == 0)
						{
							markedDups.Add(dupCount);
						}
					}

					if (callback.IsAborting)
						return;

					if (markedDups.Count > 0)
					{
						// The starting track is added last, so it is the final index in the list
						// passed to findDuplicate.
						markedDups.Add(trkIndex);
						findDuplicate(markedDups);

						// Jumps past the group just handled; the loop's increment brings trkIndex
						// to dupCount, the first track after the run.
						trkIndex = dupCount - 1;
						markedDups.Clear();
						// Each name group gets its own category number, which markDuplicate stamps
						// on every track it marks.
						_category++;
					}

					// Yields briefly on each checked track so other threads, such as one drawing
					// progress, get time to run.
					Thread.Sleep(1);
				}
			}
		}

		/// <summary>
		/// Take your array of tracks/songs and find duplicates based on your duplicate
		/// criteria. This method compares all the tracks making sure they don't point to the same
		/// track before marking the duplicate.
		/// </summary>
		/// <param name="dupIndexes">Pass an array of indexes containing the list of songs to list</param>
		public void findDuplicate(ArrayList dupIndexes)
		{
			// Each criteria method receives tracks that already share a song name, so song name is
			// never compared again inside them.
			switch (_dupCriteria)
			{
				case DuplicateCriteria.Path:
					findSongPath(dupIndexes);
					break;

				case DuplicateCriteria.Song:
					findSongDups(dupIndexes);
					break;

				case DuplicateCriteria.SongArtist:
					findSongArtistDups(dupIndexes);
					break;

				case DuplicateCriteria.SongSize:
					findSongSizeDups(dupIndexes);
					break;

				case DuplicateCriteria.ArtistSize:
					findArtistSizeDups(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistKind:
					findSongArtistKindDups(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistAlbum:
					findSongArtistAlbum(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistSize:
					findSongArtistSize(dupIndexes);
					break;

				case DuplicateCriteria.SongSizeKind:
					findSongSizeKind(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistSizeKind:
					findSongArtistSizeKind(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistAlbumKind:
					findSongArtistAlbumKind(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistAlbumSize:
					findSongArtistAlbumSize(dupIndexes);
					break;

				case DuplicateCriteria.SongArtistAlbumSizeKind:
					findSongArtistAlbumSizeKind(dupIndexes);
					break;

				default:
					SyncGlobals.errorLog.Append("Invalid duplicate criteria: " + _dupCriteria.ToString());
					break;
			}
		}

		/// <summary>
		/// Each track in turn is compared with every later track in the group; when at least one
		/// later match is found the earlier track is marked too, and one unique set is counted.
		/// Later tracks already marked are skipped, so a track joins at most one set.
		/// </summary>
		private void findSongPath(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.location, track.location, true) == 0)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongDups(ArrayList dupIndexes)
		{
			// All tracks in the group already share a name, so the whole group is one set and
			// every track in it is marked.
			_uniqueDuplicates++;

			foreach(int index in dupIndexes)
			{
				TrackInfo trackInfo = (TrackInfo)_iTunesTracks[index];
				markDuplicate(trackInfo, index);
			}
		}

		private void findSongArtistDups(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongSizeDups(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (tempTrack.size == track.size)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		/// <summary>
		/// Artist and size are compared within the name group.
		/// </summary>
		private void findArtistSizeDups(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						// Size is a whole value, so sizes must be exactly equal to count as a
						// match.
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && tempTrack.size == track.size)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistKindDups(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0)
							if (tempTrack.kind == track.kind)
							{
								markDuplicate(track, (int)dupIndexes[n]);
								anyDups = true;
							}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistAlbum(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && String.Compare(tempTrack.album, track.album, true) == 0)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistSize(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && tempTrack.size == track.size)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongSizeKind(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (tempTrack.size == track.size && tempTrack.kind == track.kind)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistSizeKind(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && (tempTrack.size == track.size && tempTrack.kind == track.kind))
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistAlbumKind(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && String.Compare(tempTrack.album, track.album, true) == 0 && tempTrack.kind == track.kind)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistAlbumSize(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && String.Compare(tempTrack.album, track.album, true) == 0 && tempTrack.size == track.size)
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		private void findSongArtistAlbumSizeKind(ArrayList dupIndexes)
		{
			bool anyDups = false;

			for (int index = 0; index < dupIndexes.Count; index++)
			{
				TrackInfo tempTrack = (TrackInfo)_iTunesTracks[(int)dupIndexes[index]];

				for (int n = index + 1; n < dupIndexes.Count; n++)
				{
					TrackInfo track = (TrackInfo)_iTunesTracks[(int)dupIndexes[n]];

					if (!track.show)
					{
						if (String.Compare(tempTrack.artist, track.artist, true) == 0 && String.Compare(tempTrack.album, track.album, true) == 0 && (tempTrack.size == track.size && tempTrack.kind == track.kind))
						{
							markDuplicate(track, (int)dupIndexes[n]);
							anyDups = true;
						}
					}
				}

				if (anyDups)
				{
					markDuplicate(tempTrack, (int)dupIndexes[index]);
					anyDups = false;
					_uniqueDuplicates++;
				}
			}
		}

		/// <summary>
		/// Tests whether testSong has already been marked as a duplicate
		/// </summary>
		/// <param name="testString">Supply a song name or artist to test.
		/// Song name string called when you aren't finding tracks by artist.
		/// Artist string called when you need uniqueness based on artist</param>
		/// <returns>Returns true if testSong already marked, false otherwise</returns>
		public bool alreadyMarkedDuplicate(string testString)
		{
			if (_dupCriteria == DuplicateCriteria.ArtistSize)
				return markedArtist(testString);

			return markedSongName(testString);
		}

		public bool markedArtist(string testArtist)
		{
			for (int n = 0; n < _duplicates.Count; n++)
			{
				TrackInfo trackInfo = (TrackInfo)_duplicates[n];

				if (String.Compare(testArtist, trackInfo.artist, true) == 0)
				{
					return true;
				}
			}

			return false;
		}

		public bool markedSongName(string testSongName)
		{
			for (int n = 0; n < _duplicates.Count; n++)
			{
				TrackInfo trackInfo = (TrackInfo)_duplicates[n];

				if (String.Compare(testSongName, trackInfo.songName, true) == 0)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Marks the track as shown, writes it back into the track list, stamps the current
		/// category on it and adds its size to the freed-space total. A track marked twice is
		/// counted and sized twice.
		/// </summary>
		private void markDuplicate(TrackInfo trkInfo, int index)
		{
			trkInfo.show = true;
			_iTunesTracks[index] = trkInfo;
			_totalDuplicates++;
			trkInfo.dupCategory = _category;
			_duplicates.Add(trkInfo);
			_freedSpace += trkInfo.size;
		}
	}
}
