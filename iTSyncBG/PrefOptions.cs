namespace pridaLia.iTSyncBG
{
	using pridaLia.iTSync_Core.General;

	/// <summary>
	/// The options of iTSyncBG, or those read from the main iTSync program. The search lists end
	/// at their first null entry.
	/// </summary>
	public class PrefOptions
	{
		public UPDATE_FREQ updateFreq;
		public ADD_FILE_SIZES fileSizesToAdd;
		public ACTIVITY_LOG_SIZE logSize;
		public SyncSearchDepth searchDepth;
		public bool removeDeadTracksFirst;
		public bool syncWheniTunesOpen;
		public string[] searchFileTypes = new string[SyncGlobals.SIZE_OF_SEARCH_ARRAY];
		public string[] searchDirectories = new string[SyncGlobals.SIZE_OF_SEARCH_ARRAY];
	}
}
