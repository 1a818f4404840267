using System;
using System.IO;
using System.Text;
using iTunesLib;
using pridaLia.iTSync_Core.General;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace iTSync.Tests
{
	/// <summary>
	/// A progress sink that can ask for an abort.
	/// </summary>
	public class Wait : IWaitCallback
	{
		public bool aborting;
		public void Begin(int minimum, int maximum) {}
		public void Begin() {}
		public void SetRange(int minimum, int maximum) {}
		public void SetText(string text) {}
		public void StepTo(int val) {}
		public void Increment(int val) {}
		public bool IsAborting { get { return aborting; } }
		public void End() {}
	}

	public static class Music
	{
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "itsync-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Writes a file of the given size whose last 128 bytes are an ID3v1 tag.
		/// </summary>
		public static string Write(string folder, string file, string title, string artist, string album, int size)
		{
			byte[] data = new byte[Math.Max(size, 128)];
			byte[] tag = new byte[128];
			Encoding.ASCII.GetBytes("TAG").CopyTo(tag, 0);
			Encoding.ASCII.GetBytes(title).CopyTo(tag, 3);
			Encoding.ASCII.GetBytes(artist).CopyTo(tag, 33);
			Encoding.ASCII.GetBytes(album).CopyTo(tag, 63);
			tag.CopyTo(data, data.Length - 128);
			string path = Path.Combine(folder, file);
			File.WriteAllBytes(path, data);
			return path;
		}

		/// <summary>
		/// Empties the one library that every iTunes client shares.
		/// </summary>
		public static void ClearLibrary()
		{
			IITLibraryPlaylist library = new iTunesAppClass().LibraryPlaylist;
			while (library.Tracks.Count > 0)
				library.Tracks.get_Item(1).Delete();
		}
	}
}
