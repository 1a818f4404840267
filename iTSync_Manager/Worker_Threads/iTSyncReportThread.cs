using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using pridaLia.iTSync_Core.Core;
using pridaLia.iTSync_Core.General;
using pridaLia.iTSync_Manager.Events;

namespace pridaLia.iTSync_Manager.Worker_Threads
{
    public class iTSyncReportThread
    {

        #region Private fields

        private ArrayList _trackCollection;
        private string _historyText;
        private string _fileLocation;
        private FinishedProcessingHandler _OnProcessingFinished;

        #endregion

        #region Constructor
        public iTSyncReportThread(string historyText, ArrayList trackCollection, string fileLocation, FinishedProcessingHandler OnProcessingFinished)
        {
            _OnProcessingFinished = OnProcessingFinished;
            _fileLocation = fileLocation;
            _historyText = historyText;
            _trackCollection = trackCollection;
        }
        #endregion

        #region Start

        public void Start()
        {
            // Runs the report on a pool thread so the caller does not wait on file writing; the
            // state argument is unused.
            ThreadPool.QueueUserWorkItem(this.WriteListboxOutput);
        }

        #endregion  

        #region WriteListboxOutput

        public void WriteListboxOutput(object state)
        {

            //Setup counter for key track information.
            int count = 0;

            //The text writer ojbect for writing to a log file, opened in the try below so that a
            //file that cannot be written is reported like any other error
            StreamWriter textWriter = null;

            //Date Object for printing the current date and time report was created
            DateTime rightnow = DateTime.Now;

            //Setup tabbing needed for displaying summary and other information
            int[] columns = { 0, 0, 0, 0, 0, 0, 0 };
            string dashing = "";
            string listboxLog = "";
            char[] delimiter = { '\r' };
            string[] lines = null;
            string[] header = { "Track Count", "Song Name", "Artist", "Album", "Track Kind", "Date Added", "Size", "Location" };
            //Buffer for the status message
            StringBuilder buffer = new StringBuilder();

            //Put track information into listbox if it exists
            try
            {
                //New File Stream for the log page
                FileStream fileStream = new FileStream(_fileLocation, FileMode.Create);
                textWriter = new StreamWriter(fileStream);

                if (_trackCollection != null)
                    _trackCollection.Sort(new SortBySongNameClass());
                else
                {
                    // The early return still runs the finally block, so the writer is closed and
                    // the caller is notified with this message.
                    buffer.Append("Nothing to Report" + Environment.NewLine);
                   
                    return;
                }


                //Find the longest track information and add dashes under the header properly
                foreach (TrackInfo track in _trackCollection)
                {
                    // Widths are stored negative so the composite format pads on the right, giving
                    // left-aligned columns; Math.Abs compares the true width. Each column is the
                    // longest value plus five spaces, e.g. a 12-character longest song name gives
                    // -17.
                    if (track.songName.Length + 5 > Math.Abs(columns[0])) columns[0] = -(track.songName.Length + 5);
                    if (track.artist.Length + 5 > Math.Abs(columns[1])) columns[1] = -(track.artist.Length + 5);
                    if (track.album.Length + 5 > Math.Abs(columns[2])) columns[2] = -(track.album.Length + 5);
                    if (track.kind.Length + 5 > Math.Abs(columns[3])) columns[3] = -(track.kind.Length + 5);
                    if (track.dateAdded.Length + 5 > Math.Abs(columns[4])) columns[4] = -(track.dateAdded.Length + 5);
                    // Size is measured by its string form, since it is printed through ToString
                    // below.
                    if (Convert.ToString(track.size).Length + 5 > Math.Abs(columns[5])) columns[5] = -(Convert.ToString(track.size).Length + 5);
                    if (track.location.Length + 5 > Math.Abs(columns[6])) columns[6] = -(track.location.Length + 5);
                }

                //Add dashes here
                for (int i = 0; i < columns.Length; i++)
                {
                    // The dash line is the sum of all seven widths; it leaves out the fixed
                    // 20-character count column, so it is shorter than a table row.
                    for (int d = 0; d < Math.Abs(columns[i]); d++)
                        dashing += "-";
                }

                //Clean up history text
                lines = _historyText.Split(delimiter);
                for (int i = lines.Length - 1; i >= 0; i--)
                {
                    // Walking backwards finds the last separator line in the history, so only the
                    // newest entry is kept. Splitting on '\r' alone leaves the '\n' at the start
                    // of each following piece, so both the plain and the "\n"-prefixed separator
                    // must match.
                    if (String.Compare(lines[i], "\n------------------------------") == 0 || String.Compare(lines[i], "------------------------------") == 0)
                    {
                        // Step past the separator so it is not copied; if it was the last piece,
                        // the join count is zero and listboxLog stays empty.
                        i++;
                        listboxLog = String.Join("", lines, i, lines.Length - i);
                        break;
                    }
                }

                // An empty result means no separator was found or nothing followed the last one;
                // the report is then abandoned, leaving a created but empty file.
                if (listboxLog.Length == 0)
                {
                    buffer.Append("Nothing to Report" + Environment.NewLine);
                    return;
                }

                //Write the date report was created
                textWriter.WriteLine("This report was generated on " + rightnow.ToString("g") + " by iTSync \n");

                //Write beginning of Summary and History line
                textWriter.WriteLine(dashing);
                textWriter.WriteLine("iTSync Statistics:");

                //Add in the log from the listbox
                textWriter.WriteLine(listboxLog);

                //Place in track information
                if (_trackCollection.Count > 0)
                {
                    //Write beginning of track information
                    textWriter.WriteLine(dashing + "\n");

                    //Write out the top header
                    textWriter.WriteLine("{0,-20}{1," + columns[0] + "}{2," + columns[1] + "}{3," + columns[2] + "}{4," + columns[3] + "}{5," + columns[4] + "}{6," + columns[5] + "}{7," + columns[6] + "}\n",
                        header[0],
                        header[1],
                        header[2],
                        header[3],
                        header[4],
                        header[5],
                        header[6],
                        header[7]);

                    //Write out the pipe line
                    textWriter.WriteLine(dashing + "\n\n");



                    //Loop thru items and output columns
                    foreach (TrackInfo track in _trackCollection)
                    {

                        //Formatting based upon longest item
                        textWriter.WriteLine("{0,-20}{1," + columns[0] + "}{2," + columns[1] + "}{3," + columns[2] + "}{4," + columns[3] + "}{5," + columns[4] + "}{6," + columns[5] + "}{7," + columns[6] + "}\n",
                        count,
                        track.songName,
                        track.artist,
                        track.album,
                        track.kind,
                        track.dateAdded,
                        track.size.ToString(),
                        track.location);

                        // Count starts at zero, so the first sorted track is numbered 0.
                        count++;
                    }
                }
                buffer.Append("iTSync Report created successfully at: " + _fileLocation + Environment.NewLine);
            }
            catch (Exception ex)
            {
                // Only the exception message goes to the caller; the file keeps whatever was
                // written before the failure.
                buffer.Append("ERROR During Composition of an iTSync Report " + ex.Message + Environment.NewLine);
            }
            finally
            {
                // Closing the writer also closes the underlying file stream, flushing what was
                // written. It is null when the file could not be opened.
                if (textWriter != null)
                    textWriter.Close();
                // The handler is always invoked, on the pool thread, after the file is closed; any
                // form it updates must marshal to the UI thread itself.
                _OnProcessingFinished(this, new FinishedProcessingEventArgs(buffer.ToString(), false));
            }
        }
        #endregion
    }
}
