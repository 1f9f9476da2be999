// Stand-in for Azure AD, Microsoft's cloud sign-in service (not reachable here), as the DMT's Azure
// logon uses it: it signs the account that runs the program in to a directory for a client
// application and hands out an access token for the resource application (the application
// server), and tells the resource whose token it is. It shows no sign-in prompt and asks for no
// password: the account is the process's own, as Azure AD's integrated Windows sign-in takes it.
// The tokens it hands out are kept, each for an hour, in a file in the temp folder, so that the
// application-server stand-in in another process on the same machine reads them too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AzureAD
{
	public static class SignInService
	{
		private static readonly string TokenFile = Path.Combine(Path.GetTempPath(), "AzureAD.tokens");
		private static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);
		private static readonly object Gate = new object();

		/// <summary>
		/// An access token for the process's account in the directory, asked for by the client
		/// application for the resource application: the one handed out before while it is valid,
		/// unless a new one is asked for.
		/// </summary>
		public static string AcquireToken(string directoryID, string clientAppID, string resourceAppID, bool forceRefresh)
		{
			if (string.IsNullOrEmpty(directoryID) || string.IsNullOrEmpty(clientAppID) || string.IsNullOrEmpty(resourceAppID))
			{
				throw new ArgumentException("Signing in to Azure AD needs the directory, the client application and the resource application.");
			}

			lock (Gate)
			{
				string[] issued = ValidTokens().LastOrDefault(t => t[1] == Environment.UserName && t[2] == directoryID && t[3] == clientAppID && t[4] == resourceAppID);
				if (issued != null && !forceRefresh)
				{
					return issued[0];
				}

				string token = Guid.NewGuid().ToString("N");
				File.AppendAllText(TokenFile, string.Join("\t", token, Environment.UserName, directoryID, clientAppID, resourceAppID, DateTime.UtcNow.Add(Lifetime).Ticks) + Environment.NewLine);
				return token;
			}
		}

		/// <summary>
		/// The account a valid token was handed out for; null for any other token.
		/// </summary>
		public static string GetUserID(string token)
		{
			lock (Gate)
			{
				return ValidTokens().Where(t => t[0] == token).Select(t => t[1]).FirstOrDefault();
			}
		}

		private static IEnumerable<string[]> ValidTokens()
		{
			if (!File.Exists(TokenFile))
			{
				return Enumerable.Empty<string[]>();
			}

			return File.ReadAllLines(TokenFile).Select(line => line.Split('\t')).Where(t => t.Length == 6 && long.Parse(t[5]) > DateTime.UtcNow.Ticks).ToList();
		}
	}
}
