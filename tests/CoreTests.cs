/*
 * Tests the iTunes wrapper, the duplicate finder, the folder scanner and the output helpers
 * against real files and an in-memory track list. LibraryTests empties the shared iTunes library
 * before each test and adds ID3-tagged files written by Music.Write, so each name list it checks
 * holds only that test's tracks. DuplicatesTests runs one fixed list of seven tracks through every
 * DuplicateCriteria. SynchronizeTests scans real temporary folders and checks a run in a second
 * AppDomain. OutputTests check HTML escaping and encoding, size formatting and log appending.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using pridaLia.iTSync_Core.Core;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Core.iTunes;
using Xunit;

namespace iTSync.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test writes its files into its own
		/// fresh temporary folder.
		/// </summary>
		string folder = Music.NewFolder();
		iTunes itunes;

		/// <summary>
		/// Clearing the library first makes the track order read back equal the order of the Add
		/// calls in the test.
		/// </summary>
		public LibraryTests()
		{
			Music.ClearLibrary();
			itunes = new iTunes();
		}

		/// <summary>
		/// Reads the whole library into a new list; the Wait passed in never asks for an abort.
		/// </summary>
		ArrayList Tracks()
		{
			ArrayList tracks = new ArrayList();
			itunes.GetLibraryTracks(ref tracks, new Wait());
			return tracks;
		}

		static string[] Names(ArrayList tracks)
		{
			return tracks.Cast<TrackInfo>().Select(t => t.songName).ToArray();
		}

		/// <summary>
		/// Writes a tagged file, asserts that iTunes accepted it and returns the TrackInfo filled
		/// in through the ref argument.
		/// </summary>
		TrackInfo Add(string file, string title, string artist, int size)
		{
			TrackInfo added = new TrackInfo();
			Assert.True(itunes.AddTrackToLibrary(Music.Write(folder, file, title, artist, "Album", size), ref added));
			return added;
		}

		[Fact]
		public void TracksAreAddedReadPlayedRemovedAndDeadOnesCleared()
		{
			Add("one.mp3", "One", "Ann", 1000);
			Add("two.mp3", "Two", "Bob", 2000);
			TrackInfo three = Add("three.mp3", "Three", "Cat", 3000);
			// The size 3000 is the byte length Music.Write produced, since the file is padded to
			// the requested size.
			Assert.Equal(new object[] {"Three", "Cat", "Album", 3000}, new object[] {three.songName, three.artist, three.album, three.size});
			TrackInfo missing = new TrackInfo();
			// A path that was never written must be refused.
			Assert.False(itunes.AddTrackToLibrary(Path.Combine(folder, "none.mp3"), ref missing));

			ArrayList tracks = Tracks();
			Assert.Equal(new[] {"One", "Two", "Three"}, Names(tracks));
			itunes.PlayTrack((TrackInfo) tracks[1]);
			// Only the second track, the one played, has a play count of 1.
			Assert.Equal(new[] {0, 1, 0}, Tracks().Cast<TrackInfo>().Select(t => t.playedCount));

			// freed starts at 500 and ends at 1500, so the removal adds the track's 1000 bytes to
			// the value it is given.
			double freed = 500;
			Assert.True(itunes.RemoveTrackFromLibrary((TrackInfo) tracks[0], ref freed));
			Assert.Equal(1500, freed);

			// Deleting the file behind "Three" makes that track dead; RemoveDeadTracks counts it
			// and reports it as "artist-title".
			File.Delete(Path.Combine(folder, "three.mp3"));
			int dead = 0;
			ArrayList removed = itunes.RemoveDeadTracks(ref dead, new Wait());
			Assert.Equal(1, dead);
			Assert.Equal(new[] {"Cat-Three"}, removed.Cast<string>());
			// "One" was removed directly and "Three" was removed as dead, so only "Two" remains.
			Assert.Equal(new[] {"Two"}, Names(Tracks()));
		}

		[Fact]
		public void ATrackOfAnotherSizeOrArtistIsNeitherPlayedNorRemoved()
		{
			Add("one.mp3", "One", "Ann", 1000);
			// A track is matched by artist and size as well as name: the play under artist "Bob"
			// is not recorded, and size 999 against 1000 refuses the removal.
			TrackInfo other = (TrackInfo) Tracks()[0];
			other.artist = "Bob";
			itunes.PlayTrack(other);
			other.artist = "Ann";
			other.size = 999;
			double freed = 0;
			Assert.False(itunes.RemoveTrackFromLibrary(other, ref freed));
			Assert.Equal(0, freed);
			Assert.Equal(0, ((TrackInfo) Tracks()[0]).playedCount);
		}

		[Fact]
		public void PlaylistsTakeTracksByNameAndGiveThemBack()
		{
			Add("one.mp3", "One", "Ann", 1000);
			Add("two.mp3", "Two", "Bob", 2000);
			// ClearLibrary deletes only library tracks, so playlists survive between runs and a
			// new GUID keeps this name unused.
			string name = "Road " + Guid.NewGuid();
			itunes.AddPlaylist(name);
			Assert.True(itunes.AddTrackToPlaylist(name, "Two"));
			Assert.False(itunes.AddTrackToPlaylist(name, "Nothing"));
			Assert.False(itunes.AddTrackToPlaylist("No " + name, "Two"));

			ArrayList playlists = itunes.GetUserPlaylistCollection();
			// The library playlist is the first, so the user playlists follow from index 2.
			int index = playlists.IndexOf(name) + 2;
			Assert.Equal(new[] {"Two"}, itunes.GetTracksFromPlaylist(index).Cast<string>());

			double freed = 0;
			// Index 1 is "Two", because the library was cleared and "One" was added first.
			TrackInfo two = (TrackInfo) Tracks()[1];
			Assert.False(itunes.RemoveTrackFromLibraryPlaylist(two, "No " + name, ref freed));
			// Removing from a playlist adds the track's 2000 bytes to freed and empties the
			// playlist, but the library keeps both tracks.
			Assert.True(itunes.RemoveTrackFromLibraryPlaylist(two, name, ref freed));
			Assert.Equal(2000, freed);
			Assert.Empty(itunes.GetTracksFromPlaylist(index));
			Assert.Equal(new[] {"One", "Two"}, Names(Tracks()));
		}

		[Fact]
		public void TheIPodTakesTheLibraryAndGivesItsTracksSpaceAndEject()
		{
			Add("one.mp3", "One", "Ann", 1000);
			Add("two.mp3", "Two", "Bob", 2000);
			string name = "Gym " + Guid.NewGuid();
			itunes.AddPlaylist(name);
			itunes.AddTrackToPlaylist(name, "One");
			// The iPod is loaded with the library before connecting, so it holds both tracks and
			// the playlist.
			itunes.UpdateiPod();
			Assert.True(itunes.ConnectToIpod());

			ArrayList tracks = new ArrayList();
			itunes.GetiPodTracks(ref tracks, new Wait());
			Assert.Equal(new[] {"One", "Two"}, Names(tracks));
			// A location reads as source name, a slash, then playlist name, as the filter on
			// "iPod/" plus the playlist name below relies on.
			Assert.Equal("iPod/iPod", ((TrackInfo) tracks[0]).location);
			ArrayList listed = new ArrayList();
			itunes.GetiPodPlaylistTracks(ref listed, new Wait());
			Assert.Equal(new[] {"One"}, listed.Cast<TrackInfo>().Where(t => t.location == "iPod/" + name).Select(t => t.songName));

			double capacity = 0;
			double free = itunes.iPodInfo(ref capacity);
			Assert.True(capacity > 0);
			// Free space is capacity minus 1000 + 2000 bytes; removing "One" raises it to capacity
			// minus 2000.
			Assert.Equal(capacity - 3000, free);
			double freed = 0;
			Assert.True(itunes.RemoveTrackFromIpod((TrackInfo) tracks[0], "iPod", ref freed));
			Assert.Equal(1000, freed);
			Assert.Equal(capacity - 2000, itunes.iPodInfo(ref capacity));

			// After ejecting, a new connection attempt fails.
			itunes.EjectiPod();
			Assert.False(itunes.ConnectToIpod());
		}
	}

	public class DuplicatesTests
	{
		static TrackInfo Track(string name, string artist, int size, string location)
		{
			TrackInfo track = new TrackInfo();
			track.songName = name;
			track.artist = artist;
			track.album = "Album";
			track.kind = "ITTrackKindFile";
			track.size = size;
			track.location = location;
			return track;
		}

		/// <summary>
		/// Two identical "Tune" tracks, four "Song" tracks differing in case, artist, size or
		/// location, and one unmatched "Other".
		/// </summary>
		static ArrayList Tracks()
		{
			return new ArrayList {
				Track("Tune", "Ann", 300, "c"), Track("Song", "Ann", 100, "a"), Track("Other", "Cat", 5, "x"),
				Track("song", "Ann", 100, "b"), Track("Tune", "Ann", 300, "c"), Track("Song", "Bob", 200, "a"), Track("Song", "Cat", 100, "d")};
		}

		/// <summary>
		/// Traced for SongArtist: the Tune pair (300 + 300) and the two Ann "Song" tracks (100 +
		/// 100) make 2 groups, 4 tracks and 800 bytes; under Song, case is ignored and all four
		/// Song tracks join, giving 1100.
		/// </summary>
		[Theory]
		[InlineData(DuplicateCriteria.Song, 2, 6, 1100)]
		[InlineData(DuplicateCriteria.SongArtist, 2, 4, 800)]
		[InlineData(DuplicateCriteria.SongArtistSize, 2, 4, 800)]
		[InlineData(DuplicateCriteria.SongSizeKind, 2, 5, 900)]
		[InlineData(DuplicateCriteria.ArtistSize, 2, 4, 800)]
		[InlineData(DuplicateCriteria.Path, 2, 4, 900)]
		public void EachNameGroupIsSplitByTheCriteria(DuplicateCriteria criteria, int unique, int total, double space)
		{
			Duplicates found = new Duplicates(Tracks(), criteria);
			found.searchPlaylist(new Wait());
			int totalCount = 0, uniqueCount = 0;
			double freed = 0;
			ArrayList duplicates = found.getDuplicates(ref totalCount, ref uniqueCount, ref freed);
			Assert.Equal(new double[] {unique, total, space}, new double[] {uniqueCount, totalCount, freed});
			Assert.Equal(total, duplicates.Count);
			Assert.DoesNotContain(duplicates.Cast<TrackInfo>(), t => t.songName == "Other");
			// The Tune tracks carry category 1 and the Song tracks 0, so each group is told apart
			// by its category.
			Assert.All(duplicates.Cast<TrackInfo>(), t => Assert.Equal(t.songName == "Tune" ? 1 : 0, t.dupCategory));
		}
	}

	public class SynchronizeTests
	{
		[Fact]
		public void FoldersAreSearchedForTheChosenTypesAndMissingOnesListed()
		{
			string root = Music.NewFolder();
			Directory.CreateDirectory(Path.Combine(root, "sub"));
			Music.Write(root, "a.mp3", "A", "Ann", "X", 1000);
			Music.Write(root, "c.wav", "C", "Ann", "X", 3000);
			Music.Write(root, "d.txt", "D", "Ann", "X", 4000);
			Music.Write(Path.Combine(root, "sub"), "b.mp3", "B", "Ann", "X", 2000);
			string gone = Path.Combine(root, "gone");
			// The type list and the folder list both carry a null entry that the scan must accept.
			string[] types = {".mp3", ".wav", null};

			ArrayList found = new ArrayList(), library = new ArrayList();
			// The return value 1 counts the one listed folder that does not exist; a shallow scan
			// skips "sub" and the ".txt" file.
			Assert.Equal(1, new Synchronize().createMyPlaylist(new Wait(), ref found, ref library, types, SyncSearchDepth.Shallow, new[] {root, gone, null}));
			// songName here holds the file name, not the tag title.
			Assert.Equal(new[] {"a.mp3", "c.wav"}, found.Cast<TrackInfo>().Select(t => t.songName).OrderBy(n => n));
			Assert.Contains(root + @"\a.mp3", found.Cast<TrackInfo>().Select(t => t.location));

			found.Clear();
			// An extensive scan descends into "sub" and finds b.mp3.
			Assert.Equal(0, new Synchronize().createMyPlaylist(new Wait(), ref found, ref library, types, SyncSearchDepth.Extensive, new[] {root, null}));
			Assert.Equal(new[] {"a.mp3", "b.mp3", "c.wav"}, found.Cast<TrackInfo>().Select(t => t.songName).OrderBy(n => n));
			// The missing folder from the first scan is named in both a text and an HTML report in
			// the program's folder.
			Assert.Contains(gone, File.ReadAllText(Path.Combine(SyncGlobals.iTSyncAppFolder, "Directories_missing_from_Library.txt")));
			Assert.Contains(gone, File.ReadAllText(Path.Combine(SyncGlobals.iTSyncAppFolder, "Directories_missing_from_Library.htm")));
		}

		[Fact]
		public void TheProgramsFolderDoesNotFollowTheWorkingDirectory()
		{
			// Static fields are per AppDomain, so the new domain computes iTSyncAppFolder afresh
			// while the working directory points elsewhere.
			string appFolder = SyncGlobals.iTSyncAppFolder, start = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Music.NewFolder();
			AppDomain started = AppDomain.CreateDomain("started elsewhere", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				started.DoCallBack(ReadAppFolder);
				Assert.Equal(appFolder, started.GetData("folder"));
			}
			finally
			{
				// Unloading and restoring the working directory in finally keep a failure from
				// affecting later tests.
				AppDomain.Unload(started);
				Environment.CurrentDirectory = start;
			}
		}

		/// <summary>
		/// Runs inside the other domain through DoCallBack and hands its result back with SetData.
		/// </summary>
		static void ReadAppFolder()
		{
			AppDomain.CurrentDomain.SetData("folder", SyncGlobals.iTSyncAppFolder);
		}

		/// <summary>
		/// "C:/Music/A.MP3" is expected to match "c:\music\a.mp3", so comparison under
		/// SortByLocationClass ignores case and slash direction.
		/// </summary>
		[Fact]
		public void SongsWhoseLocationTheLibraryLacksAreMissing()
		{
			TrackInfo inLibrary = new TrackInfo();
			inLibrary.location = "C:/Music/A.MP3";
			ArrayList library = new ArrayList {inLibrary};
			ArrayList disk = new ArrayList();
			foreach (string name in new[] {"a.mp3", "b.mp3", "c.mp3"})
			{
				TrackInfo track = new TrackInfo();
				track.location = @"c:\music\" + name;
				track.size = 100;
				disk.Add(track);
			}
			int count = 0;
			double freed = 0;
			ArrayList missing = new Synchronize().findMissingSongs(ref count, new Wait(), ref disk, ref library, new SortByLocationClass(), ref freed);
			Assert.Equal(new[] {@"c:\music\b.mp3", @"c:\music\c.mp3"}, missing.Cast<TrackInfo>().Select(t => t.location));
			Assert.Equal(2, count);
			// The two missing tracks give 2 × 100 = 200 bytes, and only they are left with show
			// set.
			Assert.Equal(200, freed);
			Assert.Equal(new[] {false, true, true}, disk.Cast<TrackInfo>().Select(t => t.show));
		}
	}

	public class OutputTests
	{
		[Fact]
		public void HtmlHasOneEscapedRowATrack()
		{
			TrackInfo rock = new TrackInfo(), two = new TrackInfo();
			rock.songName = "Rock & <Roll>";
			two.songName = "Caf\u00e9";
			string file = Path.Combine(Music.NewFolder(), "out.htm");
			try
			{
				new HTML(file).writeOutput(new ArrayList {rock, two}, "Library", new Wait());
			}
			catch (Win32Exception)
			{
				// Mono 6.8 cannot hand a file to xdg-open (mono issue 19836); the file is written first.
			}
			string html = File.ReadAllText(file);
			Assert.Contains("Rock &amp; &lt;Roll&gt;", html);
			// Two tracks give three rows, one row more than the tracks.
			Assert.Equal(3, Regex.Matches(html, "<tr").Count);
			// Decoding the bytes with the charset the page declares checks that the accented
			// character survives.
			Encoding declared = Encoding.GetEncoding(Regex.Match(html, "charset=([\\w-]+)").Groups[1].Value);
			Assert.Contains("Caf\u00e9", declared.GetString(File.ReadAllBytes(file)));
		}

		[Fact]
		public void SizesChangeUnitAtEachThousand()
		{
			// The invariant culture fixes "." as the decimal separator in "1.5 MB".
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			// Units step by 1000: 1536000 / 1000 / 1000 = 1.536, shown as "1.5 MB", while 999
			// stays in bytes.
			Assert.Equal(new[] {"999 Bytes", "1 KB", "1.5 MB", "1 GB"},
				new double[] {999, 1000, 1536000, 1000000000}.Select(SyncGlobals.convertSizeToString));
		}

		[Fact]
		public void WriteToFileAppends()
		{
			// Each call appends an entry with its own time-stamp header, so two calls leave two
			// headers in order.
			string file = Path.Combine(Music.NewFolder(), "error_log.dat");
			SyncGlobals.writeToFile("first", file);
			SyncGlobals.writeToFile("second", file);
			string text = File.ReadAllText(file);
			Assert.True(text.IndexOf("first") < text.IndexOf("second"));
			Assert.Equal(2, Regex.Matches(text, "Error Log Time Stamp").Count);
		}
	}
}
