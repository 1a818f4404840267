/*
 * Holds process-wide settings as static fields, filled once by the static constructor before first
 * use. These are folder paths under the user's music, documents, application data and desktop
 * folders, the config and log file paths built from them, and the shared errorLog buffer. It also
 * formats byte counts for display and appends timestamped error text to a file.
 */
using System;
using System.IO;
using System.Text;

namespace pridaLia.iTSync_Core.General
{
	public class SyncGlobals
	{
		public const string VERSION = "1.3";
		public const int EVALUATION_DAYS = 1;
		public const int SIZE_OF_SEARCH_ARRAY = 100;
		public static StringBuilder errorLog;
		public static string errorLogLocation, iTSyncAppFolder, iTSyncSystem, defaultBackUpFolder, desktopLoc;
		public static string myMusicFolder;
		public static string programConfigName, programConfig, programConfigLoc, bgConfigName, BGConfig;
		
		/// <summary>
		/// Public variables used for error logs
		/// </summary>
		public static string computerName, OS, stackTrace;

		public static string websiteLink, webStoreLink, supportLink, enhancementLink;
		public static string historyLogName, historyLog;

		static SyncGlobals()
		{
            myMusicFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
			defaultBackUpFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + @"\iTSync_Back_Up";
            historyLogName = "HistoryLog.txt";
			programConfigName = "Settings.xml";
			bgConfigName = "BGSettings.xml";
            // programConfigLoc ends with a backslash, so programConfig, BGConfig and historyLog
            // are built by appending the file name directly.
            programConfigLoc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\iTSync\";
			programConfig = programConfigLoc + programConfigName;
			BGConfig = programConfigLoc + bgConfigName;
			historyLog = programConfigLoc + historyLogName;
			desktopLoc = Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
			errorLog = new StringBuilder();
			// The folder the program runs from, wherever it was started.
			iTSyncAppFolder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			// The base directory had its trailing separator trimmed, so this concatenation does
			// not produce a doubled separator.
			iTSyncSystem = iTSyncAppFolder + @"\System";

			//variables for error logs
			computerName = Environment.UserName;
			OS = Environment.OSVersion.Platform.ToString();
			// This holds the stack as it was when the static constructor ran, not the stack at the
			// time an error is later logged.
			stackTrace = Environment.StackTrace;

			//position new errorLog file here
			errorLogLocation = iTSyncSystem + @"\error_log.dat";

			//web links
			webStoreLink = "http://store.eSellerate.net/s.aspx?s=STORE_ID";
			websiteLink = "http://www.product.example";
			supportLink = "http://www.product.example/support.htm";
			enhancementLink = "http://www.product.example/enhancement.htm";
		}

		public static string convertSizeToString(double bytes)
		{
			string sizeString = "";

			// Units step by 1000, not 1024, and each result is rounded to one decimal with decimal
			// Math.Round, which rounds midpoints to even. For example, 1,536,000 gives 1.536 and
			// "1.5 MB", and 1,250 gives 1.25 and "1.2 KB". A NaN input matches no branch and
			// returns an empty string.
			if (bytes < 1000)
			{
				sizeString = Convert.ToString(bytes) + " Bytes";
			}
			else if (bytes >= 1000 && bytes < 1000000)
			{
				decimal result = Math.Round((decimal)(bytes / 1000), 1);
				sizeString = result.ToString() + " KB";
			}
			else if (bytes >= 1000000 && bytes < 1000000000)
			{
				decimal result = Math.Round((decimal)(bytes / 1000000), 1);
				sizeString = result.ToString() + " MB";
			}
			else if (bytes >= 1000000000)
			{
				decimal result = Math.Round((decimal)(bytes / 1000000000), 1);
				sizeString = result.ToString() + " GB";
			}

			return sizeString;
		}

		public static void writeToFile(string data, string file)
		{
			// FileMode.Append creates the file if it is missing and otherwise writes after the
			// existing content, so each call adds a new block headed by a short date and time
			// stamp.
			FileStream fs = new FileStream(file, FileMode.Append);
			StreamWriter sw = new StreamWriter(fs);

			DateTime date = DateTime.Now;
			sw.WriteLine("\n\n\nError Log Time Stamp " + date.ToString("g") + "\n");
			sw.Write(data);
			sw.Close();
		}
	}
}
