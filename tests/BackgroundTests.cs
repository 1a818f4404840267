/*
 * Runs the background sync thread on a fresh folder and the one in-process library. It checks
 * which tracks are added and removed and how the activity log is written. The other tests save and
 * reload a settings file and drive the preferences dialog through its buttons.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Core.iTunes;
using pridaLia.iTSyncBG;
using Xunit;

namespace iTSync.Tests
{
	public class BackgroundTests
	{
		const string Mark = "*******New Activity Record*******";
		string folder = Music.NewFolder();

		string Sync(ACTIVITY_LOG_SIZE logSize, string oldLog)
		{
			string log = Path.Combine(folder, "activity.log");
			if (oldLog != null)
				File.WriteAllText(log, oldLog);
			// A shallow search for .mp3 files in the test folder with a 1 MB minimum. The search
			// lists end in null, as PrefOptions lists do.
			BGSyncThread sync = new BGSyncThread(SyncSearchDepth.Shallow, new[] {".mp3", null}, new[] {folder, null},
				log, logSize, (int) ADD_FILE_SIZES.MB_1, true);
			sync.Run();
			// Polls every 50 ms for at most 1200 rounds, about a minute, then fails if the thread
			// is still running.
			for (int wait = 0; sync.Running && wait < 1200; wait++)
				Thread.Sleep(50);
			Assert.False(sync.Running);
			return File.Exists(log) ? File.ReadAllText(log) : null;
		}

		[Fact]
		public void ASyncPassRemovesDeadTracksAndAddsTheBigMissingFiles()
		{
			// The library is shared by the whole process, so the expected track list holds only if
			// it starts empty.
			Music.ClearLibrary();
			iTunes itunes = new iTunes();
			TrackInfo added = new TrackInfo();
			itunes.AddTrackToLibrary(Music.Write(folder, "kept.mp3", "Kept", "Ann", "X", 2000), ref added);
			string gone = Music.Write(Music.NewFolder(), "gone.mp3", "Gone", "Bob", "X", 2000);
			itunes.AddTrackToLibrary(gone, ref added);
			File.Delete(gone);
			Music.Write(folder, "big.mp3", "Big", "Cat", "X", 1100000);
			Music.Write(folder, "small.mp3", "Small", "Dan", "X", 1000);

			// kept.mp3 stays, though under 1 MB, because it is already in the library. gone.mp3
			// becomes a dead track once deleted. big.mp3, at 1,100,000 bytes, is added and
			// small.mp3, at 1000, is refused; these two are the missing songs counted.
			string log = Sync(ACTIVITY_LOG_SIZE.LAST_10, null);
			ArrayList tracks = new ArrayList();
			itunes.GetLibraryTracks(ref tracks, new Wait());
			Assert.Equal(new[] {"Kept", "Big"}, tracks.Cast<TrackInfo>().Select(t => t.songName));
			Assert.Contains("Removed Dead Track: 'Bob-Gone'", log);
			Assert.Contains("Successfully added Big", log);
			Assert.Contains("Could not add small.mp3 because file size(1000) is too small", log);
			Assert.Contains("Number of songs missing from your iTunes library: 2", log);
		}

		[Fact]
		public void TheActivityLogKeepsItsLastRecordsNewestFirst()
		{
			// Twelve marked records, old 1 to old 12. With a limit of ten, the new record comes
			// first and old 1 to old 9 follow, so old 10 to old 12 are dropped.
			string old = string.Concat(Enumerable.Range(1, 12).Select(i => "\n\n" + Mark + "\nold " + i + "\n"));
			string log = Sync(ACTIVITY_LOG_SIZE.LAST_10, old);
			string[] records = log.Split(new[] {Mark}, StringSplitOptions.None).Skip(1).ToArray();
			Assert.Equal(10, records.Length);
			Assert.Contains("Started Background Synchronization", records[0]);
			Assert.Equal(Enumerable.Range(1, 9).Select(i => "old " + i), records.Skip(1).Select(r => r.Trim()));

			// A log with no marks is kept after the new record, on a line of its own. With NONE no
			// log is made, and once the folder is gone no log is written either.
			Assert.Contains("\nno marks here", Sync(ACTIVITY_LOG_SIZE.LAST_10, "no marks here"));
			File.Delete(Path.Combine(folder, "activity.log"));
			Assert.Null(Sync(ACTIVITY_LOG_SIZE.NONE, null));
			Directory.Delete(folder, true);
			Assert.Null(Sync(ACTIVITY_LOG_SIZE.LAST_10, null));
		}

		[Fact]
		public void SettingsSavedReadBackAndMissingOnesAreEmpty()
		{
			string file = Path.Combine(folder, "BGSettings.xml");
			Settings settings = new Settings(file);
			Assert.Equal(string.Empty, settings.GetValue("Options", "updateFreq"));
			settings.SetValue("Options", "updateFreq", "Hour_1");
			// The second write replaces the first instead of adding another key.
			settings.SetValue("Options", "updateFreq", "Hours_2");
			settings.SetValue("Options", "searchDirectories", @"C:\Music&D:\Songs&");
			settings.Save();

			Settings read = new Settings(file);
			Assert.Equal("Hours_2", read.GetValue("Options", "updateFreq"));
			Assert.Equal(@"C:\Music&D:\Songs&", read.GetValue("Options", "searchDirectories"));
			Assert.Equal(string.Empty, read.GetValue("Options", "logSize"));
			Assert.Equal(string.Empty, read.GetValue("Window", "updateFreq"));
		}

		[Fact]
		public void ThePreferencesDialogShowsTheOptionsAndTakesTheMainProgramsSearch()
		{
			PrefOptions options = new PrefOptions(), main = new PrefOptions();
			options.updateFreq = UPDATE_FREQ.Hour_1;
			options.fileSizesToAdd = ADD_FILE_SIZES.MB_2;
			options.logSize = ACTIVITY_LOG_SIZE.LAST_25;
			options.searchDepth = SyncSearchDepth.Deep;
			options.searchFileTypes[0] = ".mp3";
			options.syncWheniTunesOpen = true;
			main.searchFileTypes[0] = ".wav";
			main.searchFileTypes[1] = ".m4a";
			main.searchDirectories[0] = @"C:\Music";

			using (BGPreferences dialog = new BGPreferences(options, main))
			{
				Func<string, Control> find = name => dialog.Controls.Find(name, true)[0];
				Assert.Equal(UPDATE_FREQ.Hour_1, ((ComboBox) find("cboUpdateFreq")).SelectedItem);
				Assert.Equal(SyncSearchDepth.Deep, ((ComboBox) find("cboSearchDepth")).SelectedItem);
				Assert.Equal(new[] {".mp3"}, ((TextBox) find("txtFileTypes")).Lines);
				Assert.True(((CheckBox) find("chkSyncWheniTunesOpen")).Checked);

				((ComboBox) find("cboUpdateFreq")).SelectedItem = UPDATE_FREQ.Hours_3;
				// ShowDialog blocks, so the buttons are clicked from the Shown event inside its
				// message loop.
				dialog.Shown += delegate
				{
					((Button) find("btnUseMain")).PerformClick();
					((Button) find("btnOK")).PerformClick();
				};
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
				PrefOptions chosen = dialog.prefOptions;
				// main's searchDepth is never set, so Use Main copies the enumeration's zero
				// value, which this expects to be Extensive. Hours_3 survives because Use Main
				// leaves the update frequency alone.
				Assert.Equal(new object[] {UPDATE_FREQ.Hours_3, ADD_FILE_SIZES.MB_2, ACTIVITY_LOG_SIZE.LAST_25, SyncSearchDepth.Extensive, true},
					new object[] {chosen.updateFreq, chosen.fileSizesToAdd, chosen.logSize, chosen.searchDepth, chosen.syncWheniTunesOpen});
				Assert.Equal(new[] {".wav", ".m4a", null}, chosen.searchFileTypes.Take(3));
				Assert.Equal(new[] {@"C:\Music", null}, chosen.searchDirectories.Take(2));
				Assert.Equal(SyncGlobals.SIZE_OF_SEARCH_ARRAY, chosen.searchDirectories.Length);
			}
		}
	}
}
