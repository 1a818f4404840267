using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for matching a track against a song name.
	/// </summary>
	public class CompareBySongNameClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo info = (TrackInfo) x;
			string destination = (string) y;

			// x must be a TrackInfo and y a string, so it fits searching a list that is sorted by
			// song name.
			return string.Compare (info.songName, destination);
		}//end fn
	}//end class
}//end namespace
