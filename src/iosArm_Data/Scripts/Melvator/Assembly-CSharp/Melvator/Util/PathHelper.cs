/*
 * Path helpers: chaining Path.Combine over several segments, and expressing an absolute file path
 * relative to a folder.
 */
using System;
using System.IO;

namespace Melvator.Util
{
	public class PathHelper
	{
		public PathHelper()
		{
		}

		public static string Combine(string basePath, params string[] paths)
		{
			string res = basePath;
			foreach (var path in paths)
			{
				res = Path.Combine(res, path);
			}
			return res;
		}

		public static string GetRelativePath(string filespec, string folder)
		{
			// Both arguments must be absolute for Uri; the trailing separator makes the folder
			// itself, not its parent, the base, and unescaping restores characters such as spaces.
			var pathUri = new Uri(filespec);
			// Folders must end in a slash
			if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				folder += Path.DirectorySeparatorChar;
			}
			var folderUri = new Uri(folder);
			return Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString().Replace('/', Path.DirectorySeparatorChar));
		}
	}
}
