namespace pridaLia.iTSync_Core.General
{
	/// <summary>
	/// Metadata of a single track.
	/// </summary>
	public class TrackInfo
	{
		/// <summary>
		/// Song name
		/// </summary>
		public string songName;
		/// <summary>
		/// artist name
		/// </summary>
		public string artist;
		/// <summary>
		/// Date this song was added - written as a string. This is to allow easy sorting with the grid.
		/// </summary>
		public string dateAdded;
		/// <summary>
		/// Playtime
		/// </summary>
		public string playTime;
		/// <summary>
		/// track kind
		/// </summary>
		public string kind;
		/// <summary>
		/// Album name
		/// </summary>
		public string album;
		/// <summary>
		/// Track size
		/// </summary>
		public int size;
		/// <summary>
		/// iTunes index number - this will change everytime a new track is added.
		/// </summary>
		public string iTunesIndex;
		/// <summary>
		/// Number of time this was played
		/// </summary>
		public int playedCount;
		/// <summary>
		/// Bit rate
		/// </summary>
		public int bitRate;
		/// <summary>
		/// Genre
		/// </summary>
		public string genre;
		/// <summary>
		/// Format eg mp3
		/// </summary>
		public string format;
		/// <summary>
		/// Rating
		/// </summary>
		public int rating;
		/// <summary>
		/// location of the track
		/// </summary>
		public string location;
		//bool to mark if this track has been selected in a grid.
		public bool itemChecked;
		//iPodDuplicate Cateogry 
		public int dupCategory;

		/// <summary>
		/// Set on a track that a search marks: a duplicate, or a file that the library lacks.
		/// </summary>
		public bool show;
	}
}
