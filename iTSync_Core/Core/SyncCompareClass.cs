using System;
using System.Collections;
using pridaLia.iTSync_Core.General;

namespace pridaLia.iTSync_Core.Core
{
	/// <summary>
	/// Collection class for matching a track's file name against a song name.
	/// </summary>
	public class SyncCompareClass : IComparer
	{
		public int Compare(Object x, Object y)
		{

			TrackInfo trkInfo1 = (TrackInfo) x;
			TrackInfo trkInfo2 = (TrackInfo) y;

			// Splits on both separators, so library paths and iPod name/playlist locations are
			// handled alike.
			string [] parts  =  trkInfo1.location.Split (new char[]{'\\', '/'});
			string fileName = string.Empty;
			//this is just a safty net
			if ( parts[parts.Length-1] != "")
			{
				fileName = parts[parts.Length-1];
			}
			else
			{
				// With a trailing separator the last part is empty, so the one before it is used;
				// for a/b/ the result is b.
				fileName = parts[parts.Length - 2];

			}
			// The file name still has its extension, so it equals a song name only if that name
			// includes the extension.
			return string.Compare (fileName, trkInfo2.songName);
		
		}//end fn
	}//end class
}//end namespace
