using System;
using System.IO;
using System.Threading;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Core.iTunes;
using pridaLia.iTSync_Manager.Events;
using pridaLia.iTSync_Manager.Worker_Threads;
using pridaLia.iTSyncBG;
using pridaLia.SharewareLicense;

/// <summary>
/// Adds a folder's music files to the library, puts them on the iPod, finds the iPod's duplicates
/// and writes a report of them.
/// </summary>
class Program
{
	static FinishedProcessingEventArgs finished;
	static ManualResetEvent done = new ManualResetEvent(false);

	static void OnFinished(object sender, FinishedProcessingEventArgs e)
	{
		finished = e;
		done.Set();
	}

	static void Main(string[] args)
	{
		iTunes itunes = new iTunes();
		foreach (string file in Directory.GetFiles(args[0]))
		{
			TrackInfo track = new TrackInfo();
			if (itunes.AddTrackToLibrary(file, ref track))
				Console.WriteLine("Added " + track.artist + " - " + track.songName);
		}
		itunes.UpdateiPod();

		new iPodDuplicateThread(new BGWait(), DuplicateCriteria.SongArtist, OnFinished, itunes).Start();
		done.WaitOne();
		Console.WriteLine(finished.LogString);

		// The report reads the log as the main window holds it, its lines ending in "\r\n".
		string history = string.Join("\r\n", finished.LogString.Split(new string[] {Environment.NewLine}, StringSplitOptions.None));
		done.Reset();
		new iTSyncReportThread(history, finished.Tracks, Path.GetFullPath("iTSync_Report.txt"), OnFinished).Start();
		done.WaitOne();
		Console.WriteLine(finished.LogString);

		string response = "";
		Console.WriteLine("Registered: " + new Shareware().isRegistered(ref response));
	}
}
