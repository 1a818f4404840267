/*
 * Writes a list of TrackInfo objects to a user-chosen HTML file as one table, with a header row
 * and then one row per track, and then opens the finished page. writeOutput does the whole job. It
 * reports progress and polls for abort through the IWaitCallback, and it passes each text field
 * through encode so that track data cannot break the markup.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Security;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Summary description for HTML.
	/// </summary>
	public class HTML
	{
		private string outputFile = "";

		public HTML(string userSelectedFile)
		{
			outputFile = userSelectedFile;
		}

		/// <summary>
		/// Writes the HTML output
		/// </summary>
		public void writeOutput(ArrayList outputSource, string title, IWaitCallback callback)
		{
			DateTime time = DateTime.Now;
			// Append is false, so any existing file at the path is replaced rather than extended.
			using (StreamWriter sw = new StreamWriter(outputFile, false))
			{
				sw.WriteLine("<html>" + "\n" + "<head>" + "\n" + "	<meta http-equiv='Content-Type' content='text/html; charset=utf-8'>");
				sw.WriteLine("	<title>" + encode(title) + " Created by iTSync on " + time.ToString() + "</title>" + "\n" + "</head>");
				sw.WriteLine("<body>" + "\n" + "	<table border = '1' width = '100%'>");

				sw.WriteLine("		<tr>");
				sw.WriteLine("			<td align = 'center'><h4>Song Count</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Song Name</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Artist</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Album</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Track Kind</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Date Added</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Time</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Size</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Play Count</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Bit Rate</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Genre</h4></td>");
				sw.WriteLine("			<td align = 'center'><h4>Location</h4></td>");
				sw.Write("		</tr>");

				// An abort here, or inside the loop, returns from within the using block. The
				// writer is disposed, the page is left without its closing tags, and it is never
				// opened.
				if (callback.IsAborting)
					return;

				callback.SetRange(0, outputSource.Count);
				callback.SetText("Writing HTML");

				for (int index = 0; index < outputSource.Count; index++)
				{
					TrackInfo trackInfo = (TrackInfo)outputSource[index];
					// Rows alternate by index parity: index 0 gets a plain row, index 1 a silver
					// row, and index 2 a plain row again.
					if ((index & 0x1) == 0)
						sw.WriteLine("		<tr>");
					else
						sw.WriteLine("		<tr bgcolor = 'silver'>");

					// The count column is one-based, so the track at index 0 shows as 1.
					sw.WriteLine("			<td align = 'center'>" + (index + 1) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.songName) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.artist) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.album) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.kind) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.dateAdded) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.playTime) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + SyncGlobals.convertSizeToString(trackInfo.size) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + trackInfo.playedCount + "</td>");
					sw.WriteLine("			<td align = 'center'>" + trackInfo.bitRate + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.genre) + "</td>");
					sw.WriteLine("			<td align = 'center'>" + encode(trackInfo.location) + "</td>");
					sw.WriteLine("		</tr>");

					if (callback.IsAborting)
						return;

					callback.StepTo(index);

					System.Threading.Thread.Sleep(10);
				}

				sw.WriteLine("	</table>" + "\n" + "</body>" + "\n" + "</html>");

				// Closed first, so the program set for the file reads the whole page.
				sw.Close();
				Process.Start(outputFile);
			}
		}

		/// <summary>
		/// Convert.ToString turns a null field into an empty string, and SecurityElement.Escape
		/// replaces &lt;, &gt;, &amp;, quote and apostrophe with entities, so a title like "Rock
		/// &amp; Roll" is written as Rock &amp;amp; Roll.
		/// </summary>
		private static string encode(object value)
		{
			return SecurityElement.Escape(Convert.ToString(value));
		}
	}
}
