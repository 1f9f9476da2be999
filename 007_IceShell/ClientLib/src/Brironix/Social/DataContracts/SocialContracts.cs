using System;

namespace Brironix.Social.DataContracts.ActivityStreams
{
	/// <summary>
	/// The content of a social message (XHTML).
	/// </summary>
	public class MessageThumbnailBase
	{
		public string Content { get; set; }
	}
}

namespace Brironix.Social.DataContracts
{
	/// <summary>
	/// A user of the social site.
	/// </summary>
	public class SocialUser
	{
		public string UserId { get; set; }
	}

	/// <summary>
	/// A user's profile on the social site, with the picture as base-64.
	/// </summary>
	public class SocialUserProfile
	{
		public string UserId { get; set; }

		public string Base64Thumbnail { get; set; }
	}
}

namespace EvreDor.Shared.Social
{
	/// <summary>
	/// A message of a social feed.
	/// </summary>
	public class MessageThumbnail : Brironix.Social.DataContracts.ActivityStreams.MessageThumbnailBase
	{
		public long Id { get; set; }

		public long RootMessageId { get; set; }

		public long ReplyToId { get; set; }

		public long RepostOfId { get; set; }

		public int ConversationLevel { get; set; }

		public int RefCount { get; set; }

		public int AttachmentCount { get; set; }

		public string PostedBy { get; set; }

		public string PostedToUser { get; set; }

		public string PostedToGroup { get; set; }

		public bool PostedToUserRead { get; set; }

		public int Recommendations { get; set; }

		public bool RecommendedByMe { get; set; }

		public DateTime UtcDate { get; set; }
	}
}
