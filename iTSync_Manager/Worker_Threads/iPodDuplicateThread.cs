/*
 * Searches the connected iPod's tracks for duplicates on a thread-pool thread and reports the
 * outcome through a completion handler. Start queues iPodDupsProcessing, which connects to the
 * iPod, reads its tracks, runs a Duplicates search under the chosen criteria, and collects counts,
 * sizes and capacity. The IWaitCallback carries progress text and is polled for abort between
 * stages. In every case the finally block ends the wait, logs the elapsed time and passes the log,
 * duplicate list and message to the handler.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;

using pridaLia.iTSync_Core.Core;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Core.iTunes;
using pridaLia.iTSync_Manager.Events;

namespace pridaLia.iTSync_Manager.Worker_Threads
{
	public class iPodDuplicateThread
	{
		IWaitCallback _wait;
		DuplicateCriteria _dupCriteria;
		FinishedProcessingHandler _OnProcessingFinished;
		Iipod _itunes;
		
		public iPodDuplicateThread(IWaitCallback wait, DuplicateCriteria dupCriteria, FinishedProcessingHandler OnProcessingFinished, iTSync_Core.iTunes.iTunes itunes)
		{
			_wait = wait;
			_dupCriteria = dupCriteria;
			_OnProcessingFinished = OnProcessingFinished;
			_itunes = itunes;
		}

		public void Start()
		{
			// The wait object travels as the work item's state, so Start returns at once and the
			// search runs later on a pool thread.
			ThreadPool.QueueUserWorkItem(new WaitCallback(iPodDupsProcessing), _wait);
		}

		void iPodDupsProcessing(Object status)
		{
			// If status is not an IWaitCallback, wait is null and Begin throws into the general
			// catch, and the null check in finally skips End.
			IWaitCallback wait = status as IWaitCallback;
			Duplicates found;
			ArrayList duplicates = new ArrayList();
			ArrayList iPodTracks = new ArrayList();
			double freeSpace = 0.0;
			double capacity = 0.0;
			int numDups = 0;
			int numSongsWithDup = 0;
			Double sizeOfDup = 0.0;
			StringBuilder logString = new StringBuilder();
			String msgAfter = String.Empty;
			DateTime timeStarted = DateTime.Now;

			try
			{
				wait.Begin();
                logString.Append("------------------------------" + Environment.NewLine);
                logString.Append("Finding iPod duplicates based on " + _dupCriteria.ToString() + Environment.NewLine);
                logString.Append(timeStarted.ToString("g") + ": " + "Started Searching for iPod Duplicates" + Environment.NewLine);
				
				// Aborting is signalled by throwing UserStoppedThreadException, so a single catch
				// logs the stop and finally still reports.
				if (wait.IsAborting)
					throw new UserStoppedThreadException();
				
				wait.SetText("Gathering iPod playlist information");

				if (!_itunes.ConnectToIpod())
				{
					// The return still runs finally, so the handler gets this message together
					// with the empty duplicates list.
					msgAfter = "Please connect your iPod and try again.&No iPod detected.";

					logString.Append("No iPod Detected" + Environment.NewLine);
					return;
				}

				_itunes.GetiPodTracks(ref iPodTracks, wait);
				
				if (wait.IsAborting)
					throw new UserStoppedThreadException();

				
				// A 0 to 1 range stepped straight to 1 shows full progress for the short setup
				// stage.
				wait.SetRange(0, 1);
				wait.SetText("Preparing to search");
				wait.StepTo(1);
				found = new Duplicates(iPodTracks, _dupCriteria);
				wait.SetText("Finding all duplicates");
				found.searchPlaylist(wait);
					
				if (wait.IsAborting)
					throw new UserStoppedThreadException();

				wait.SetText("Acquiring duplicate list");
				// The three counters are filled by reference alongside the returned list.
				duplicates = found.getDuplicates(ref numDups, ref numSongsWithDup, ref sizeOfDup);
				// Free space is the return value, while capacity comes back by reference.
				freeSpace = _itunes.iPodInfo(ref capacity);

				if (wait.IsAborting)
					throw new UserStoppedThreadException();
				
				wait.SetText("Finished");
				logString.Append("Finished!" + Environment.NewLine);
				logString.Append("Number of Unique Duplicates Found: " + numSongsWithDup + Environment.NewLine);
				logString.Append("Total Number of Duplicates Found: " + numDups + Environment.NewLine);
				logString.Append("Space to be freed: " + SyncGlobals.convertSizeToString(sizeOfDup) + Environment.NewLine);
				logString.Append("iPod capacity: " + SyncGlobals.convertSizeToString(capacity) + Environment.NewLine);
				logString.Append("iPod free space before removing duplicates: " + SyncGlobals.convertSizeToString(freeSpace) + Environment.NewLine);


			}

			catch (UserStoppedThreadException)
			{
				logString.Append("Process stopped by user" + Environment.NewLine);
			}

			catch (ThreadAbortException)
			{
				//log nothing
			}

			catch (ThreadInterruptedException)
			{
				//log nothing
			}

			catch (Exception e)
			{
				logString.Append("ERROR Finding iPod Duplicates: " + e.Message + Environment.NewLine);
			}
			finally
			{
                TimeSpan spanTaken = DateTime.Now - timeStarted;
                logString.Append("Process took " + spanTaken + "mS" + Environment.NewLine);

				if (wait != null)
                    wait.End();
																
				// Runs on the worker thread; duplicates stays empty unless getDuplicates was
				// reached.
				_OnProcessingFinished(this, new FinishedProcessingEventArgs(logString.ToString(), duplicates, msgAfter, true));
			}

		}
	}
}
