/*
 * Declares iPod access: connecting, loading library or playlist tracks into a caller's list with
 * progress through IWaitCallback, removing tracks, reading capacity, updating and ejecting.
 */
using System.Collections;

using iTunes = iTunesLib;
using pridaLia.iTSync_Core;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.iTunes
{
	/// <summary>
	/// Interface for an iPod libary
	/// </summary>
	public interface Iipod
	{
		void         GetiPodTracks(ref ArrayList tracks, IWaitCallback callback);
		void         GetiPodPlaylistTracks(ref ArrayList tracks, IWaitCallback callback);
		bool         ConnectToIpod();
		bool         RemoveTrackFromIpod(TrackInfo trkInfo, string playlistName, ref double freedSpace);
		/// <summary>
		/// Returns a double and can also set capacity through the reference.
		/// </summary>
		double       iPodInfo(ref double capacity);
		void         UpdateiPod();
		void         EjectiPod();
	}
}
