using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

using Brironix.Social.DataContracts;

using EvreDor.Shared.Social;

using Ice.Core;

using Newtonsoft.Json;

namespace Ice.Lib.Social
{
	/// <summary>
	/// The social site of the session's company: its address from the sysconfig (SocialUrl).
	/// </summary>
	public class SocialSettings
	{
		private SocialSettings(string socialUrl, Session session)
		{
			this.SocialUrl = socialUrl;
			this.UserID = session.UserID;
		}

		public string SocialUrl { get; }

		internal string UserID { get; }

		public static bool HasSettings(Session session)
		{
			return !string.IsNullOrEmpty(Url());
		}

		public static SocialSettings Current(Session session)
		{
			return new SocialSettings(Url(), session);
		}

		/// <summary>
		/// Throws when no social site is set up for the session.
		/// </summary>
		public void Validate(Session session)
		{
			if (string.IsNullOrEmpty(this.SocialUrl))
			{
				throw new InvalidOperationException("Social site is not set up for company " + session.CompanyID + ".");
			}
		}

		private static string Url()
		{
			var url = AppSettingsHandler.GetValue("SocialUrl", string.Empty);
			return url.Length == 0 || url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/";
		}
	}

	/// <summary>
	/// Calls the social site for the session's user (JSON over HTTP with the user's Windows credentials).
	/// </summary>
	public class SocialHelper
	{
		private readonly SocialSettings settings;
		private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseDefaultCredentials = true });

		public SocialHelper(SocialSettings settings)
		{
			this.settings = settings;
			this.CurrentUser = new SocialUser { UserId = settings.UserID };
		}

		public string SocialUrl
		{
			get { return this.settings.SocialUrl; }
		}

		public SocialUser CurrentUser { get; private set; }

		/// <summary>
		/// Logs on to the social site; true when it knows the user.
		/// </summary>
		public bool EnsureLogin()
		{
			var user = this.Get<SocialUser>("api/users/current");
			if (user == null)
			{
				return false;
			}

			this.CurrentUser = user;
			return true;
		}

		public MessageThumbnail[] GetHomeFeed(int count, bool unreadOnly)
		{
			return this.Get<MessageThumbnail[]>("api/feeds/home?count=" + count + "&unreadOnly=" + unreadOnly.ToString().ToLowerInvariant()) ?? new MessageThumbnail[0];
		}

		public SocialUserProfile GetUserProfile(string userId)
		{
			return this.Get<SocialUserProfile>("api/users/" + Uri.EscapeDataString(userId ?? string.Empty) + "/profile") ?? new SocialUserProfile { UserId = userId };
		}

		/// <summary>
		/// The key that lets others open a conversation the user shares: the message and user
		/// hashed (base-64).
		/// </summary>
		public string GetShareKey(string messageId, string userId)
		{
			using (var sha = SHA256.Create())
			{
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(messageId + "|" + userId)));
			}
		}

		private T Get<T>(string path)
		{
			var response = this.client.GetAsync(this.settings.SocialUrl + path).GetAwaiter().GetResult();
			if (!response.IsSuccessStatusCode)
			{
				return default(T);
			}

			return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
		}
	}
}
