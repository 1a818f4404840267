namespace pridaLia.iTSync_Core.General
{
	/// <summary>
	/// Definition of the possible criteria used to determine the uniqueness of a song.
	/// Each member names the combination of properties that two songs must share
	/// to be considered duplicates.
	/// </summary>
	public enum DuplicateCriteria
	{
		/// <summary>
		/// Remove by Dir, in inlines.
		/// </summary>
		Path,

		/// <summary>Introducing only one property: Song name.</summary>
		Song,

		/// <summary>Introducing two properties: Song name & Artist.</summary>
		SongArtist,
		
		/// <summary>Introducing two properties: Song name & Size.</summary>
		SongSize,
		
		/// <summary>Introducing two properties: Artist & Size.</summary>
		ArtistSize,
		
		/// <summary>Introducing tree properties: Song name & Artist & Kind.</summary>
		SongArtistKind,
		
		/// <summary>Introducing tree properties: Song name & Artist & Album.</summary>
		SongArtistAlbum,
		
		/// <summary>Introducing tree properties: Song name & Artist & Size.</summary>
		SongArtistSize,
		
		/// <summary>Introducing tree properties: Song name & Size & Kind.</summary>
		SongSizeKind,
		
		/// <summary>Introducing four properties: Song name & Artist & Size & Kind.</summary>
		SongArtistSizeKind,
		
		/// <summary>Introducing four properties: Song name & Artist & Album & Kind.</summary>
		SongArtistAlbumKind,
		
		/// <summary>Introducing four properties: Song name & Artist & Album & Size.</summary>
		SongArtistAlbumSize,
		
		/// <summary>Introducing five properties: Song name & Artist & Album & Size & Kind</summary>
		SongArtistAlbumSizeKind
	}


	/// <summary>
	/// Definition determining our selecion criteria.
	/// </summary>
	public enum DuplicateSelectionCriteria
	{
		/// <summary>
		/// Removes duplicates by smallest filesize (most likely to be the short versions).
		/// </summary>
		Size,

		/// <summary>
		/// Removes duplicates by highest bitrate.
		/// </summary>
		BitRate,
		
		/// <summary>
		/// Removes duplicates by song name length.
		/// </summary>
		SongNameLength,

		/// <summary>
		/// Removes duplicates by lowest Rating. 
		/// </summary>
		Rating,

		/// <summary>
		/// Removes duplicates by lowest Playcount. (topmost on the list are next to be removed).
		/// </summary>
		PlayedCount
	}
	
	/// <summary>
	/// Interface for a progress bar.
	/// </summary>
	public interface IWaitCallback
	{
		/// <summary>
		/// Begin, SetRange and StepTo take values in the same units. Synchronize uses track counts
		/// or folder counts.
		/// </summary>
		void Begin(int minimum, int maximum);
		void Begin();
		void SetRange(int minimum, int maximum);
		void SetText(string text);
		void StepTo(int val);
		void Increment(int val);
		/// <summary>
		/// Polled between units of work; a true value makes long loops return early with partial
		/// results.
		/// </summary>
		bool IsAborting { get; }
		void End();
	}
	
	/// <summary>
	/// Extensive is the broadest scan. MyMusic adds the My Music tree but per-track matching does
	/// nothing at that depth.
	/// </summary>
	public enum SyncSearchDepth
	{
		Extensive,
		Deep,
		Shallow,
		iTunes,
		MyMusic
	}
}
