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

		public string Path { get; }

		public string AbsolutePath
		{
			get { return System.IO.Path.GetFullPath(Path); }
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
