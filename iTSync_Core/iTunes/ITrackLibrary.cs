using System.Collections;

using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.iTunes
{
	/// <summary>
	/// Interface for an iTunes or an iPod library interface with an library.
	/// </summary>
	public interface ITrackLibrary
	{
		void GetLibraryTracks(ref ArrayList tracks, IWaitCallback callback);
		/// <summary>
		/// freedSpace is a running total passed by reference, like in findMissingSongs.
		/// </summary>
		bool RemoveTrackFromLibrary(TrackInfo trkInfo, ref double freedSpace);
		bool AddTrackToLibrary(string file, ref TrackInfo trkInfo);
		/// <summary>
		/// deadTrackCount is passed by reference so the caller receives the count beside the
		/// returned list.
		/// </summary>
		ArrayList RemoveDeadTracks(ref int deadTrackCount, IWaitCallback callback);
		ArrayList GetTracksFromPlaylist(int playlistIndex);
		void AddPlaylist(string playlistName);
		void PlayTrack(TrackInfo trkInfo);
	}
}
