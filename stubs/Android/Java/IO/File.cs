// Stand-in for Java.IO.File (Mono.Android): a file path over the host file system.
using System;
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		static readonly Random random = new Random();

		public File(string pathname)
		{
			if (pathname == null)
				throw new ArgumentNullException(nameof(pathname));
			Path = pathname;
		}

		public File(File parent, string child)
		{
			Path = parent == null ? child : System.IO.Path.Combine(parent.Path, child);
		}

		public File(string parent, string child)
		{
			Path = parent == null ? child : System.IO.Path.Combine(parent, child);
		}

		public string Path { get; }

		public string AbsolutePath
		{
			get { return System.IO.Path.GetFullPath(Path); }
		}

		public string Name
		{
			get { return System.IO.Path.GetFileName(Path); }
		}

		public string Parent
		{
			get { return System.IO.Path.GetDirectoryName(AbsolutePath); }
		}

		public bool Exists()
		{
			return System.IO.File.Exists(Path) || Directory.Exists(Path);
		}

		public bool IsDirectory
		{
			get { return Directory.Exists(Path); }
		}

		public long Length()
		{
			return System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;
		}

		public bool Mkdirs()
		{
			if (Directory.Exists(Path))
				return false;
			Directory.CreateDirectory(Path);
			return true;
		}

		public bool Delete()
		{
			if (System.IO.File.Exists(Path))
			{
				System.IO.File.Delete(Path);
				return true;
			}
			if (Directory.Exists(Path) && Directory.GetFileSystemEntries(Path).Length == 0)
			{
				Directory.Delete(Path);
				return true;
			}
			return false;
		}

		/// <summary>Creates an empty file named prefix + random digits + suffix (".tmp" when null) in directory (the temp folder when null).</summary>
		public static File CreateTempFile(string prefix, string suffix, File directory)
		{
			if (prefix == null || prefix.Length < 3)
				throw new ArgumentException("Prefix string too short", nameof(prefix));
			var folder = directory != null ? directory.Path : System.IO.Path.GetTempPath();
			Directory.CreateDirectory(folder);
			while (true)
			{
				long number;
				lock (random)
					number = (long)(random.NextDouble() * long.MaxValue);
				var path = System.IO.Path.Combine(folder, prefix + number + (suffix ?? ".tmp"));
				try
				{
					using (new FileStream(path, FileMode.CreateNew))
					{
					}
					return new File(path);
				}
				catch (IOException) when (System.IO.File.Exists(path))
				{
				}
			}
		}

		public override string ToString()
		{
			return Path;
		}

		public override bool Equals(object obj)
		{
			return obj is File other && other.Path == Path;
		}

		public override int GetHashCode()
		{
			return Path.GetHashCode();
		}
	}
}
