namespace pridaLia.iTSyncBG
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Windows API calls. They need Windows' user32.
	/// </summary>
	public class Win32
	{
		[DllImport("user32.dll")]
		public static extern int FindWindow(string className, string windowName);
	}
}
