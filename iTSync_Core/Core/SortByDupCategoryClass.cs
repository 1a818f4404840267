using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for sorting by duplicate category.
	/// </summary>
	public class SortByDupCategoryClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo trkInfo1 = (TrackInfo) x;
			TrackInfo trkInfo2 = (TrackInfo) y;

			// Sorts by the integer category in ascending order.
			return trkInfo1.dupCategory.CompareTo (trkInfo2.dupCategory);
		}//end fn
	}//end class
}//end namespace
