/*
 * Maps a URI scheme to a creator delegate and builds the matching StreamHelperBase. The file
 * scheme goes to FileStreamHelper, and ftp, http and https go to WebStreamHelper. Callers can add
 * or replace entries through the public dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Ice.Lib.Utilities
{
	public static class StreamHelperFactory
	{
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public delegate StreamHelperBase StreamHelperCreator(Uri uri);

		private static IDictionary<string, StreamHelperCreator> streamHelpers;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static IDictionary<string, StreamHelperCreator> StreamHelpers
		{
            get
            {
                // Built with the four default schemes on first access; because the table is
                // static, entries added later stay for the life of the process.
                if (streamHelpers == null)
                {
                    streamHelpers = new Dictionary<string, StreamHelperCreator>();

                    streamHelpers.Add("file", uri => new FileStreamHelper(uri));
                    streamHelpers.Add("ftp", uri => new WebStreamHelper(uri));
                    streamHelpers.Add("http", uri => new WebStreamHelper(uri));
                    streamHelpers.Add("https", uri => new WebStreamHelper(uri));
                }

                return streamHelpers;
            }
		}

		public static StreamHelperBase Create(Uri uri)
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}

			StreamHelperCreator creator;
			// Keys compare case-sensitively, but Uri.Scheme is always lower-case, so an HTTP URI
			// written in capitals still matches.
			if (!StreamHelpers.TryGetValue(uri.Scheme, out creator))
			{
				throw new NotSupportedException(
					UtilitiesResources.UsupportedUriScheme);
			}

			return creator(uri);
		}

		/// <summary>
		/// Takes the raw string, so matching is case-sensitive here: "http" is supported, "HTTP" is
		/// not.
		/// </summary>
		public static bool IsSupportedScheme(string scheme)
		{
			return StreamHelpers.ContainsKey(scheme);
		}
	}
}
