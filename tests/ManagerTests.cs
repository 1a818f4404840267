/*
 * Runs the iPod duplicate worker and the report worker on their own threads and checks what they
 * pass to the finish handler. Each helper resets a shared ManualResetEvent, starts the worker with
 * OnFinished as its callback and waits up to 30 seconds; OnFinished stores the arguments before
 * setting the event, so the stored value is ready once the wait returns.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Core.iTunes;
using pridaLia.iTSync_Manager.Events;
using pridaLia.iTSync_Manager.Worker_Threads;
using Xunit;

namespace iTSync.Tests
{
	public class ManagerTests
	{
		const string Line = "------------------------------";
		ManualResetEvent done = new ManualResetEvent(false);
		FinishedProcessingEventArgs finished;

		void OnFinished(object sender, FinishedProcessingEventArgs e)
		{
			finished = e;
			done.Set();
		}

		/// <summary>
		/// Searches the iPod with the SongArtist criteria through the given Wait and iTunes
		/// instance.
		/// </summary>
		FinishedProcessingEventArgs Duplicates(Wait wait, iTunes itunes)
		{
			done.Reset();
			new iPodDuplicateThread(wait, DuplicateCriteria.SongArtist, OnFinished, itunes).Start();
			Assert.True(done.WaitOne(30000));
			return finished;
		}

		FinishedProcessingEventArgs Report(string history, ArrayList tracks, string file)
		{
			done.Reset();
			new iTSyncReportThread(history, tracks, file, OnFinished).Start();
			Assert.True(done.WaitOne(30000));
			return finished;
		}

		static TrackInfo Track(string name)
		{
			TrackInfo track = new TrackInfo();
			track.songName = name;
			// Fills every text field other than name and location with "x".
			track.artist = track.album = track.kind = track.dateAdded = "x";
			track.location = @"C:\Music\" + name + ".mp3";
			return track;
		}

		[Fact]
		public void TheIPodDuplicatesReachTheHandlerWithTheirCountsAndSpace()
		{
			Music.ClearLibrary();
			string folder = Music.NewFolder();
			iTunes itunes = new iTunes();
			TrackInfo added = new TrackInfo();
			itunes.AddTrackToLibrary(Music.Write(folder, "a.mp3", "Same", "Ann", "X", 1000), ref added);
			itunes.AddTrackToLibrary(Music.Write(folder, "b.mp3", "Same", "Ann", "X", 1000), ref added);
			// Two identical Ann tracks and one Bob track: under SongArtist only the Ann pair is a
			// duplicate, 2 × 1000 bytes shown as "2 KB".
			itunes.AddTrackToLibrary(Music.Write(folder, "c.mp3", "Same", "Bob", "X", 1000), ref added);
			itunes.UpdateiPod();

			FinishedProcessingEventArgs e = Duplicates(new Wait(), itunes);
			Assert.Equal(new[] {"Ann", "Ann"}, e.Tracks.Cast<TrackInfo>().Select(t => t.artist));
			Assert.True(e.ShowTracks);
			Assert.Equal("", e.MsgAfter);
			foreach (string line in new[] {"Number of Unique Duplicates Found: 1", "Total Number of Duplicates Found: 2",
				"Space to be freed: 2 KB", "iPod capacity: 4 GB", "iPod free space before removing duplicates: "})
				Assert.Contains(line, e.LogString);

			// A Wait that asks for an abort makes the worker log that the user stopped it.
			Assert.Contains("Process stopped by user", Duplicates(new Wait {aborting = true}, itunes).LogString);
			itunes.EjectiPod();
			// With the iPod ejected, the message joins two parts with "&" and no tracks are
			// returned.
			e = Duplicates(new Wait(), itunes);
			Assert.Equal("Please connect your iPod and try again.&No iPod detected.", e.MsgAfter);
			Assert.Empty(e.Tracks);
		}

		[Fact]
		public void TheReportHoldsTheNewestEntryAndTheTracksByName()
		{
			string file = Path.Combine(Music.NewFolder(), "report.txt");
			// Entries are separated by the dashed line, and only the newest entry, after the last
			// separator, goes into the report.
			string history = Line + "\r\nold entry\r\n" + Line + "\r\nnew entry\r\nsecond line\r\n";
			FinishedProcessingEventArgs e = Report(history, new ArrayList {Track("Beta"), Track("Alpha")}, file);
			Assert.Equal("iTSync Report created successfully at: " + file, e.LogString.Trim());
			Assert.False(e.ShowTracks);

			string report = File.ReadAllText(file);
			Assert.Contains("new entry", report);
			Assert.Contains("second line", report);
			Assert.DoesNotContain("old entry", report);
			// The tracks are passed as Beta then Alpha, yet the report lists Alpha first.
			Assert.True(report.IndexOf("Alpha") < report.IndexOf("Beta"));

			// A null track list and a history without a separator both yield "Nothing to Report";
			// a path inside an existing file yields the error text.
			Assert.Equal("Nothing to Report", Report(history, null, file).LogString.Trim());
			Assert.Equal("Nothing to Report", Report("no entry\r\n", new ArrayList {Track("Alpha")}, file).LogString.Trim());
			Assert.StartsWith("ERROR During Composition of an iTSync Report",
				Report(history, new ArrayList {Track("Alpha")}, Path.Combine(file, "report.txt")).LogString);
		}
	}
}
