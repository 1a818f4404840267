// STAND-IN: this is not the iTunes application's COM library. iTunes is a host program and is
// not rebuilt; this file holds only the types and members that iTSync_Core's iTunes wrapper calls,
// over one in-process music library shared by every iTunesAppClass, with one iPod beside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace iTunesLib
{
	public enum ITSourceKind { ITSourceKindLibrary, ITSourceKindIPod }
	public enum ITPlaylistKind { ITPlaylistKindLibrary, ITPlaylistKindUser }
	public enum ITTrackKind { ITTrackKindFile }
	public enum ITPlaylistSearchField { ITPlaylistSearchFieldSongNames }

	public interface IITObject
	{
		string Name { get; }
	}

	public interface IITTrackCollection : IEnumerable
	{
		int Count { get; }
		IITTrack get_Item(int index);
		IITTrack get_ItemByName(string name);
	}

	public interface IITPlaylistCollection : IEnumerable
	{
		int Count { get; }
		IITPlaylist get_Item(int index);
		IITPlaylist get_ItemByName(string name);
	}

	public interface IITSourceCollection : IEnumerable
	{
	}

	public interface IITSource : IITObject
	{
		ITSourceKind Kind { get; }
		IITPlaylistCollection Playlists { get; }
	}

	public interface IITIPodSource : IITSource
	{
		double Capacity { get; }
		double FreeSpace { get; }
		void UpdateIPod();
		void EjectIPod();
	}

	public interface IITPlaylist : IITObject
	{
		ITPlaylistKind Kind { get; }
		IITTrackCollection Tracks { get; }
		IITTrackCollection Search(string searchText, ITPlaylistSearchField searchFields);
	}

	public interface IITUserPlaylist : IITPlaylist
	{
		bool Smart { get; }
		IITTrack AddTrack(ref object iTrackToAdd);
	}

	public interface IITLibraryPlaylist : IITPlaylist
	{
		IITOperationStatus AddFile(string filePath);
	}

	public interface IITTrack : IITObject
	{
		ITTrackKind Kind { get; }
		string Artist { get; }
		string Album { get; }
		string Genre { get; }
		string Time { get; }
		string KindAsString { get; }
		int Size { get; }
		int Index { get; }
		int PlayedCount { get; }
		int BitRate { get; }
		int Rating { get; }
		DateTime DateAdded { get; }
		IITPlaylist Playlist { get; }
		void Delete();
		void Play();
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Location { get; }
	}

	public interface IITOperationStatus
	{
		bool InProgress { get; }
		IITTrackCollection Tracks { get; }
	}

	public interface IiTunes
	{
		string LibraryXMLPath { get; }
		IITSource LibrarySource { get; }
		IITLibraryPlaylist LibraryPlaylist { get; }
		IITSourceCollection Sources { get; }
		IITPlaylist CreatePlaylist(string playlistName);
	}

	/// <summary>
	/// Every instance is a client of the one running library. Each new instance connects the iPod
	/// again, until the iPod is ejected.
	/// </summary>
	public class iTunesAppClass : IiTunes
	{
		internal static readonly Source library = new Source("Library", ITSourceKind.ITSourceKindLibrary);
		internal static readonly Source ipod = new Source("iPod", ITSourceKind.ITSourceKindIPod);
		internal static bool ipodConnected;

		/// <summary>
		/// Every new instance marks the iPod as connected again, so an ejection here lasts only
		/// until the next client is made.
		/// </summary>
		public iTunesAppClass()
		{
			ipodConnected = true;
		}

		public string LibraryXMLPath
		{
			get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes"), "iTunes Music Library.xml"); }
		}

		public IITSource LibrarySource
		{
			get { return library; }
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return (IITLibraryPlaylist) library.playlists[0]; }
		}

		public IITSourceCollection Sources
		{
			get { return new SourceCollection(ipodConnected ? new IITSource[] {library, ipod} : new IITSource[] {library}); }
		}

		public IITPlaylist CreatePlaylist(string playlistName)
		{
			Playlist playlist = new UserPlaylist(library, playlistName, new Song[0]);
			library.playlists.Add(playlist);
			return playlist;
		}
	}

	class Items<T> : IEnumerable where T : IITObject
	{
		List<T> list;

		public Items(IEnumerable<T> items)
		{
			list = new List<T>(items);
		}

		public int Count
		{
			get { return list.Count; }
		}

		/// <summary>
		/// 1-based, as in iTunes.
		/// </summary>
		public T get_Item(int index)
		{
			return list[index - 1];
		}

		public T get_ItemByName(string name)
		{
			return list.Find(delegate(T item) { return item.Name == name; });
		}

		public IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}
	}

	class TrackCollection : Items<IITTrack>, IITTrackCollection
	{
		public TrackCollection(IEnumerable<IITTrack> tracks) : base(tracks) {}
	}

	class PlaylistCollection : Items<IITPlaylist>, IITPlaylistCollection
	{
		public PlaylistCollection(IEnumerable<IITPlaylist> playlists) : base(playlists) {}
	}

	class SourceCollection : Items<IITSource>, IITSourceCollection
	{
		public SourceCollection(IEnumerable<IITSource> sources) : base(sources) {}
	}

	/// <summary>
	/// The library or the iPod. Its first playlist is its master playlist, of kind Library.
	/// </summary>
	class Source : IITIPodSource
	{
		internal List<Playlist> playlists = new List<Playlist>();
		string name;
		ITSourceKind kind;

		public Source(string name, ITSourceKind kind)
		{
			this.name = name;
			this.kind = kind;
			playlists.Add(new LibraryPlaylist(this, name, new Song[0]));
		}

		public string Name
		{
			get { return name; }
		}

		public ITSourceKind Kind
		{
			get { return kind; }
		}

		public IITPlaylistCollection Playlists
		{
			get { return new PlaylistCollection(playlists.ToArray()); }
		}

		public double Capacity
		{
			// This stub returns a fixed capacity, unlike iTunes, which reports the connected
			// iPod's own size. FreeSpace is this value minus the sizes of the master playlist's
			// songs.
			get { return 4000000000; }
		}

		public double FreeSpace
		{
			get
			{
				double used = 0;
				foreach (Song song in playlists[0].songs)
					used += song.size;
				return Capacity - used;
			}
		}

		/// <summary>
		/// The iPod takes the library's tracks and user playlists.
		/// </summary>
		public void UpdateIPod()
		{
			// The update here happens at once and copies every library track and user playlist.
			// iTunes instead syncs as the iPod's own settings direct.
			playlists.Clear();
			playlists.Add(new LibraryPlaylist(this, name, iTunesAppClass.library.playlists[0].songs));
			foreach (Playlist playlist in iTunesAppClass.library.playlists)
				if (playlist is UserPlaylist)
					playlists.Add(new UserPlaylist(this, playlist.Name, playlist.songs));
		}

		public void EjectIPod()
		{
			iTunesAppClass.ipodConnected = false;
		}
	}

	abstract class Playlist : IITPlaylist
	{
		internal Source source;
		internal List<Song> songs;
		string name;

		protected Playlist(Source source, string name, IEnumerable<Song> songs)
		{
			this.source = source;
			this.name = name;
			this.songs = new List<Song>(songs);
		}

		public string Name
		{
			get { return name; }
		}

		public abstract ITPlaylistKind Kind { get; }

		public IITTrackCollection Tracks
		{
			get
			{
				List<IITTrack> tracks = new List<IITTrack>();
				for (int i = 0; i < songs.Count; i++)
					tracks.Add(new Track(this, songs[i], i + 1));
				return new TrackCollection(tracks);
			}
		}

		/// <summary>
		/// The tracks whose name holds the text, case ignored; null where none does.
		/// </summary>
		public IITTrackCollection Search(string searchText, ITPlaylistSearchField searchFields)
		{
			List<IITTrack> found = new List<IITTrack>();
			for (int i = 0; i < songs.Count; i++)
				if (songs[i].name.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
					found.Add(new Track(this, songs[i], i + 1));
			return found.Count == 0 ? null : new TrackCollection(found);
		}
	}

	class LibraryPlaylist : Playlist, IITLibraryPlaylist
	{
		public LibraryPlaylist(Source source, string name, IEnumerable<Song> songs) : base(source, name, songs) {}

		public override ITPlaylistKind Kind
		{
			get { return ITPlaylistKind.ITPlaylistKindLibrary; }
		}

		/// <summary>
		/// Adds the file at once; a missing file adds nothing and gives no status.
		/// </summary>
		public IITOperationStatus AddFile(string filePath)
		{
			if (!File.Exists(filePath))
				return null;
			Song song = new Song(filePath);
			songs.Add(song);
			// The file is in the library before the call returns, and InProgress is always false.
			// In iTunes, adding may still be running when AddFile returns.
			return new OperationStatus(new TrackCollection(new IITTrack[] {new Track(this, song, songs.Count)}));
		}
	}

	class UserPlaylist : Playlist, IITUserPlaylist
	{
		public UserPlaylist(Source source, string name, IEnumerable<Song> songs) : base(source, name, songs) {}

		public override ITPlaylistKind Kind
		{
			get { return ITPlaylistKind.ITPlaylistKindUser; }
		}

		public bool Smart
		{
			// Never smart in this stub, where iTunes reports true for smart playlists.
			get { return false; }
		}

		public IITTrack AddTrack(ref object iTrackToAdd)
		{
			songs.Add(((Track) iTrackToAdd).song);
			return new Track(this, ((Track) iTrackToAdd).song, songs.Count);
		}
	}

	class OperationStatus : IITOperationStatus
	{
		IITTrackCollection tracks;

		public OperationStatus(IITTrackCollection tracks)
		{
			this.tracks = tracks;
		}

		public bool InProgress
		{
			get { return false; }
		}

		public IITTrackCollection Tracks
		{
			get { return tracks; }
		}
	}

	/// <summary>
	/// A music file as the library holds it, named from its ID3v1 tag where it has one.
	/// </summary>
	class Song
	{
		internal string name, artist, album, location, kindAsString;
		internal int size, playedCount;
		internal DateTime dateAdded = DateTime.Now;

		public Song(string path)
		{
			FileInfo file = new FileInfo(path);
			location = path;
			size = (int) file.Length;
			name = Path.GetFileNameWithoutExtension(path.Replace('\\', '/'));
			kindAsString = Path.GetExtension(path).TrimStart('.').ToUpper() + " audio file";

			// Name, artist and album come only from an ID3v1 tag in the file's last 128 bytes;
			// iTunes also reads other tag formats.
			if (file.Length >= 128)
			{
				byte[] tag = new byte[128];
				using (FileStream stream = file.OpenRead())
				{
					stream.Seek(-128, SeekOrigin.End);
					stream.Read(tag, 0, 128);
				}
				if (Encoding.ASCII.GetString(tag, 0, 3) == "TAG")
				{
					name = TagField(tag, 3) ?? name;
					artist = TagField(tag, 33);
					album = TagField(tag, 63);
				}
			}
		}

		static string TagField(byte[] tag, int start)
		{
			string field = Encoding.GetEncoding(28591).GetString(tag, start, 30).TrimEnd('\0', ' ');
			return field.Length == 0 ? null : field;
		}
	}

	/// <summary>
	/// A song as one playlist holds it, at its 1-based place in that playlist.
	/// </summary>
	class Track : IITFileOrCDTrack
	{
		Playlist playlist;
		internal Song song;
		int index;

		public Track(Playlist playlist, Song song, int index)
		{
			this.playlist = playlist;
			this.song = song;
			this.index = index;
		}

		public ITTrackKind Kind { get { return ITTrackKind.ITTrackKindFile; } }
		public string Name { get { return song.name; } }
		public string Artist { get { return song.artist; } }
		public string Album { get { return song.album; } }
		/// <summary>
		/// Genre and Time are always null, and BitRate and Rating are always 0. iTunes reports each
		/// track's own values.
		/// </summary>
		public string Genre { get { return null; } }
		public string Time { get { return null; } }
		public string KindAsString { get { return song.kindAsString; } }
		public int Size { get { return song.size; } }
		public int Index { get { return index; } }
		public int PlayedCount { get { return song.playedCount; } }
		public int BitRate { get { return 0; } }
		public int Rating { get { return 0; } }
		public DateTime DateAdded { get { return song.dateAdded; } }
		public IITPlaylist Playlist { get { return playlist; } }

		/// <summary>
		/// The iPod's files are not at the library's paths, so its tracks have no location.
		/// </summary>
		public string Location
		{
			get { return playlist.source.Kind == ITSourceKind.ITSourceKindIPod ? null : song.location; }
		}

		/// <summary>
		/// From a master playlist the track leaves its whole source; from a user playlist, that
		/// playlist alone.
		/// </summary>
		public void Delete()
		{
			if (playlist.Kind == ITPlaylistKind.ITPlaylistKindLibrary)
				foreach (Playlist each in playlist.source.playlists)
					each.songs.RemoveAll(delegate(Song s) { return s == song; });
			else
				playlist.songs.Remove(song);
		}

		public void Play()
		{
			// Only the play count goes up and nothing is played, unlike iTunes, which starts
			// playback.
			song.playedCount++;
		}
	}
}
