using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for accurate destination matching.
	/// </summary>
	public class CompareByLocationClass : IComparer
	{
		public int Compare(Object x, Object y)
		{
			TrackInfo info = (TrackInfo) x;
			string destination = (string) y;

			// x must be a TrackInfo and y a string, so this cannot be used as a sort comparer
			// between two TrackInfo objects.
			return string.Compare (info.location, destination);
		}//end fn
	}//end class
}//end namespace
