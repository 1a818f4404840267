using System;
using System.Collections;

namespace pridaLia.iTSync_Manager.Events
{
	/// <summary>
	/// How a worker thread reports back to the window that started it. It is called on the worker
	/// thread.
	/// </summary>
	public delegate void FinishedProcessingHandler(object sender, FinishedProcessingEventArgs e);

	/// <summary>
	/// What a worker thread hands back when it is done.
	/// </summary>
	public class FinishedProcessingEventArgs : EventArgs
	{
		private string _logString;
		private ArrayList _tracks;
		private string _msgAfter;
		private bool _showTracks;

		public FinishedProcessingEventArgs(string logString, ArrayList tracks, string msgAfter, bool showTracks)
		{
			_logString = logString;
			_tracks = tracks;
			_msgAfter = msgAfter;
			_showTracks = showTracks;
		}

		public FinishedProcessingEventArgs(string logString, bool showTracks)
			: this(logString, null, String.Empty, showTracks)
		{
		}

		/// <summary>
		/// The text for the window's log.
		/// </summary>
		public string LogString
		{
			get { return _logString; }
		}

		/// <summary>
		/// The tracks found, or null where the thread finds none to show.
		/// </summary>
		public ArrayList Tracks
		{
			get { return _tracks; }
		}

		/// <summary>
		/// The message to show afterwards, as its text and its caption joined by '&amp;'; empty
		/// when there is none.
		/// </summary>
		public string MsgAfter
		{
			get { return _msgAfter; }
		}

		/// <summary>
		/// True when Tracks holds tracks for the window to show.
		/// </summary>
		public bool ShowTracks
		{
			get { return _showTracks; }
		}
	}
}
