using System.IO;

namespace System.IO
{
	public static class PathEx
	{
		public static string GetFullPath(string path, string currentDirectory)
		{
			// Rooted paths come back unnormalized; only relative ones pass through GetFullPath.
			if (Path.IsPathRooted(path))
			{
				return path;
			}
			return Path.GetFullPath(Path.Combine(currentDirectory, path));
		}

		/// <summary>
		/// Creates an <see cref="Uri"/> using the specified path.
		/// A path can be absolute or relative, hence this method internally uses <see cref="Uri.TryCreate(string, UriKind, out Uri)"/>.
		/// </summary>
		/// <param name="path">The path to be used in the <see cref="Uri"/></param>
		public static Uri CreateUriFromPath(string path)
		{
			// Whitespace-only paths also throw ArgumentNullException.
			if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));

			Uri uri = null;
			// Absolute is tried first; anything else becomes a relative URI.
			if(!Uri.TryCreate(path, UriKind.Absolute, out uri))
			{
				uri = new Uri(path, UriKind.Relative);
			}

			return uri;
		}

		public static bool IsSlash(char c)
		{
			return c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar;
		}

		public static bool EndsWithSlash(string fileSpec)
		{
			return fileSpec.Length > 0 && IsSlash(fileSpec[fileSpec.Length - 1]);
		}

		/// <summary>
		/// Ensures the fileSpec given ends with <c>DirectorySeparatorChar</c> if
		/// there are any non-zero characters in fileSpec.
		/// </summary>
		public static string EnsureTrailingSlash(string fileSpec)
		{
			// Empty input stays empty rather than becoming a bare separator.
			if (fileSpec.Length > 0 && !EndsWithSlash(fileSpec))
			{
				fileSpec += Path.DirectorySeparatorChar;
			}
			return fileSpec;
		}

		/// <summary>
		/// This method is expected to be functionally equivalent to <c>PathUtility.RelatePath</c> in NuGet source code, see
		/// https://github.com/NuGet/NuGet.Client/blob/release-2.x/src/Core/CoreUtility/PathUtility.cs#L174
		/// </summary>
		public static string MakeRelative(string basePath, string path)
		{
			if (string.IsNullOrWhiteSpace(basePath)) throw new ArgumentNullException(nameof(basePath));
			if (string.IsNullOrWhiteSpace(path)) throw new ArgumentNullException(nameof(path));

			if (basePath.Length == 0) return path;

			// The trailing slash makes the base count as a directory. Without it the last segment
			// is dropped when relating, so base C:\a\b with C:\a\b\c.txt would give "b/c.txt"
			// instead of "c.txt".
			var baseUri = new Uri(EnsureTrailingSlash(basePath), UriKind.Absolute);

			var targetUri = CreateUriFromPath(path);
			if (!targetUri.IsAbsoluteUri)
			{
				// A relative target is taken as relative to the base.
				targetUri = new Uri(baseUri, targetUri);
			}

			var relativeUri = baseUri.MakeRelativeUri(targetUri);

			// Unescaping undoes URI encoding such as %20. When no relative form exists, the
			// absolute local path is returned.
			return Uri.UnescapeDataString(relativeUri.IsAbsoluteUri ? relativeUri.LocalPath : relativeUri.ToString())
				.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Splits the specified directory as an array of names while ensuring each name ends with <see cref="Path.DirectorySeparatorChar"/>.
		/// </summary>
		public static string[] SplitDirectory(string directory)
		{
			// Trailing separators are trimmed first so there is no empty last name. Only the
			// primary separator splits, and a leading one yields a lone separator as the first
			// name.
			var names = directory.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
			for (var i = 0; i < names.Length; ++ i)
			{
				names[i] += Path.DirectorySeparatorChar;
			}
			return names;
		}

		/// <summary>
		/// Splits the specified path into root, directory and file name components.
		/// </summary>
		/// <param name="path">The original path to be split.</param>
		/// <param name="root">The root part: it is either a base path, a volume or an empty string if none of the latter is specified.</param>
		/// <param name="directory">The directory part of <paramref name="path"/>: it always ends with <see cref="Path.DirectorySeparatorChar"/> and never starts with anything - it is relative to <paramref name="root"/>.</param>
		/// <param name="fileName">The file name part of <paramref name="path"/>: if the original pat is a directory, it resolves to an empty string.</param>
		/// <seealso cref="Path.GetPathRoot"/>
		public static void Split(string path, out string root, out string directory, out string fileName)
		{
			// Empty input is handled up front so the Path calls never see it.
			if (path.Length == 0)
			{
				root = directory = fileName = string.Empty;
				return;
			}
			// On Windows, "C:\dir\file.txt" gives root "C:\", directory "dir\" and file name
			// "file.txt". A trailing separator leaves the file name empty.
			root = Path.GetPathRoot(path);
			directory = Path.GetDirectoryName(path) ?? root;
			if(directory.Length > 0 && !EndsWithSlash(directory))
			{
				directory += Path.DirectorySeparatorChar;
			}
			// Taken before the root is stripped, because the length must include the root.
			fileName = path.Substring(directory.Length);
			if (root.Length > 0)
			{
				directory = directory.Substring(root.Length);
			}
		}
	}
}
