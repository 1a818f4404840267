using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for sorting by song name.
	/// </summary>
	public class SortBySongNameClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo trkInfo1 = (TrackInfo) x;
			TrackInfo trkInfo2 = (TrackInfo) y;

			// Culture-aware and case-sensitive; null names sort first.
			return string.Compare (trkInfo1.songName, trkInfo2.songName);
		}//end fn
	}//end class
}//end namespace
