using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for sorting by location.
	/// </summary>
	public class SortByLocationClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo trkInfo1 = (TrackInfo) x;
			TrackInfo trkInfo2 = (TrackInfo) y;

			// Both separators are made the same and case is ignored, so C:/a and c:\A sort as
			// equal.
			return string.Compare (trkInfo1.location.Replace ('/', '\\'),trkInfo2.location.Replace ('/', '\\'), true);
		}//end fn
	}//end class
}//end namespace
