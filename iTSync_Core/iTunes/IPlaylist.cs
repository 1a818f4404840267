/*
 * Declares the playlist operations on an iTunes library: listing and creating playlists, reading
 * tracks by playlist index, and adding or removing tracks by playlist name.
 */
using System.Collections;
using iTunes = iTunesLib;

using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.iTunes
{
	/// <summary>
	/// The Interface for an iTunes Playlist interface
	/// </summary>
	public interface IPlaylist
	{
		ArrayList GetUserPlaylistCollection();
		void AddPlaylist(string playlistName);
		ArrayList GetTracksFromPlaylist(int playlistIndex);
		/// <summary>
		/// freedSpace is passed by reference so the call can update the caller's value.
		/// </summary>
		bool RemoveTrackFromLibraryPlaylist(TrackInfo trkInfo, string playlistName, ref double freedSpace);
		bool AddTrackToPlaylist(string playlistName, string songName);
	}
}
