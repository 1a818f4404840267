using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for sorting by artist.
	/// </summary>
	public class SortByArtistClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo trkInfo1 = (TrackInfo) x;
			TrackInfo trkInfo2 = (TrackInfo) y;

			// Culture-aware and case-sensitive; null artists sort first.
			return string.Compare (trkInfo1.artist, trkInfo2.artist);
		}//end fn
	}//end class
}//end namespace
