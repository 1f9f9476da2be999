/*
 * Turns a message thumbnail into a display-ready feed entry whose text fields hold XAML inline
 * markup. The constructor copies the message fields, and InitializeMessage must then be called
 * with a SocialHelper. It reads the message XML through the lazily parsed ContentDoc, picks the
 * poster, profile image and title, and sets the reply, repost, delete, share and style flags.
 * Message text goes through ProcessInsertedLinks and Tagify, then the Markdown transform in
 * SocialUtility.GetHtmlContent, then ConvertHtmlToXaml. Tag lookups read Tag elements in the
 * simpleMessage namespace, and Age turns UtcDate into relative text such as "3 hours ago".
 */
using System;
using System.Linq;
using System.Text;
using EvreDor.Shared.Social;
using System.Xml.Linq;
using Brironix.Social.DataContracts.ActivityStreams;
using Brironix.Social.DataContracts;
using System.Text.RegularExpressions;
using System.Web;
using System.Security;
using System.Xml;
using System.Windows.Media.Imaging;
using HTMLConverter;
using System.Windows.Documents;
using System.Xaml;
using System.Windows;
using System.Web.UI.HtmlControls;
using Ice.Lib.Social;
using IceShell.Resources;

namespace IceShell
{
    public class FeedItem : MessageThumbnail
    {
        /// <summary>
        /// Holds XAML inline markup (Run, Bold, LineBreak and similar) or raw activity text,
        /// depending on which InitializeMessage branch filled it.
        /// </summary>
        public string AlternateContent { get;
            internal set; }
        public bool AttachmentThumbnail { get; set; }
        public bool NotificationSource { get; set; }
        public string Subject { get; set; }
        public string TableName { get; set; }
        public BitmapImage ProfilePic { get; set; }
        public string Title { get; set; }
        public string KeyTag { get; set; }
        public string DataTags { get; set; }
        public bool Reply { get; set; }
        public bool Delete { get; set; }
        public bool Repost { get; set; }
        public bool Conversation { get; set; }
        public string PostedByRel { get; set; }

        public bool Share { get; set; }
        public string ShareEmailLink { get; set; }
        public bool Attachments { get; set; }
        public string MessageClass { get; set; }
        public string ListItemStyle { get; set; }

        /// <summary>
        /// Namespace of the Title, Content and Tag elements that InitializeMessage,
        /// getTagValueByType, GetTagHrefValueByType and GetSharedDataTags look up.
        /// </summary>
        XNamespace ns = "urn:epic:simpleMessage";
        XNamespace nsSearch = "urn:brironix:search:result";

        const string urlRegexPattern = "(^|[ \\t\\r\\n])((ftp|http|https|gopher|mailto|news|nntp|telnet|wais|file|prospero|aim|webcal):(([A-Za-z0-9$_.+!*(),;/?:@&~=-])|%[A-Fa-f0-9]{2}){2,}(#([a-zA-Z0-9][a-zA-Z0-9$_.+!*(),;/?:@&~=%-]*))?([A-Za-z0-9$_+!*();/?:~-]))";
        Regex urlRegex = new Regex(urlRegexPattern);
        /// <summary>
        /// A '#' counts only at line start or after whitespace, so a fragment inside a URL that
        /// Tagify has already wrapped is not turned into a hashtag.
        /// </summary>
        Regex tagRegex = new Regex(@"(^|\s)#(\w+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 3 is either a plain id made of word characters, '.', '@' or '-', or a bracketed
        /// name that may contain spaces. ReplaceMentions reads that group.
        /// </summary>
        Regex personRegex = new Regex(@"(^|\s)(@(([\w.@-]+)|\[([\w\s.-]+)\]))", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        Regex groupRegexNumber = new Regex(@"(^|\s)&#9654;\s*(\w+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        Regex groupRegexCharacter = new Regex(@"(^|\s)▶\s*(\w+)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an inserted-link marker pair whose markers are written as numeric entities.
        /// Group 1 is the link text and group 2 is the URL.
        /// </summary>
        Regex insertLinkRegexNumber = new Regex(@"&#9651;[\b]*(.*?)&#8596;(.*?)&#9651;[\b]*", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Same marker pair as the entity form, written with the literal characters.
        /// </summary>
        Regex insertLinkRegexCharacter = new Regex(@"△[\b]*(.*?)↔(.*?)△[\b]*", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 1 is a double-quoted href, group 2 a single-quoted href and group 3 the anchor
        /// text.
        /// </summary>
        Regex insertedLinkRegEx = new Regex(@"<a class=\""insertedLink\"" title=\""Open Url\"" target=\""_new\"" href=(?:\""([^\""]+)\""|'([^']+)').*?>(.*?)</a>", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Cache behind ContentDoc. Once it is filled, later changes to Content are not parsed
        /// again.
        /// </summary>
        XDocument _messageXml;

        /// <summary>
        /// Copies the listed message fields from the thumbnail into this instance. Display fields
        /// stay unset until InitializeMessage runs.
        /// </summary>
        public FeedItem(MessageThumbnail messageThumbnail)
        {
            AttachmentCount = messageThumbnail.AttachmentCount;
            Content = messageThumbnail.Content;
            ConversationLevel = messageThumbnail.ConversationLevel;
            Id = messageThumbnail.Id;
            PostedBy = messageThumbnail.PostedBy;
            PostedToGroup = messageThumbnail.PostedToGroup;
            PostedToUser = messageThumbnail.PostedToUser;
            PostedToUserRead = messageThumbnail.PostedToUserRead;
            Recommendations = messageThumbnail.Recommendations;
            RecommendedByMe = messageThumbnail.RecommendedByMe;
            RefCount = messageThumbnail.RefCount;
            ReplyToId = messageThumbnail.ReplyToId;
            RepostOfId = messageThumbnail.RepostOfId;
            RootMessageId = messageThumbnail.RootMessageId;
            UtcDate = messageThumbnail.UtcDate;
        }

        /// Initialize the Feed item control so it can hold all the required infromation and properly react
        public bool InitializeMessage(SocialHelper helper)
        {
            if (Content != null)
            {
                // Must run before the first ContentDoc access, because ContentDoc caches its parse
                // and would not see this rewrite.
                Content = ReverseProcessInsertedLinks(Content);
            }

            // Becomes MessageClass at the end. It switches to "_system" when the message has no
            // poster.
            string postedBySystem = "person";
            if (PostedBy != null)
            {
                // Looks up the poster's profile and decodes its base64 thumbnail into an image.
                ProfilePic = SocialUtility.BitmapImageFromBase64String(helper.GetUserProfile(PostedBy).Base64Thumbnail);
            }
            else
            {
                // A message with no poster is shown under the fixed name "Data". Later steps
                // compare and split PostedBy, so it must not stay null.
                PostedBy = "Data";
                postedBySystem = "_system";
            }

            if (Content != null)
            {
                if (NotificationSource == true)
                {
                    // Expects the root FeedNode element's first child node to be an element. Its
                    // label and companyName attributes form the title.
                    XElement notification = (XElement)(ContentDoc.Element("FeedNode").FirstNode);
                    Title = notification.Attribute("label").Value + " - " + notification.Attribute("companyName").Value;
                    StringBuilder sb = new StringBuilder("<Run>");
                    bool first = true;

                    foreach (XElement el in notification.Descendants())
                    {
                        // Each descendant of the notification element must carry an alias
                        // attribute, since its value is read without a null check.
                        string alias = el.Attribute("alias").Value;
                        string markedupValue = el.Value.Replace("<b>", "</Run><Run FontWeight='SemiBold'>").Replace("</b>", "</Run><Run>");

                        if (!first)
                        {
                            sb.Append(", ");
                        }

                        // The escaped value's bold markers become Run breaks. For "a <b>x</b>",
                        // escaping gives "a &lt;b&gt;x&lt;/b&gt;", which becomes "a </Run><Run
                        // FontWeight='SemiBold'>x</Run><Run>". Entries are joined with ", ".
                        sb.AppendFormat("{0} = {1}", SecurityElement.Escape(alias), SecurityElement.Escape(el.Value).Replace("&lt;b&gt;", "</Run><Run FontWeight='SemiBold'>").Replace("&lt;/b&gt;", "</Run><Run>"));

                        if (el.Name == "ESE_Subject")
                        {
                            // The subject keeps the plain text, with the bold tags removed instead
                            // of converted.
                            Subject = markedupValue.Replace("<b>", "").Replace("</b>", "");
                        }
                        else if (el.Name == "ESE_TableName")
                        {
                            TableName = markedupValue;
                        }

                        first = false;
                    }

                    // Closes the Run opened by the StringBuilder's initial text, so every inserted
                    // "</Run><Run>" pair stays balanced.
                    sb.Append("</Run>");
                    AlternateContent = sb.ToString();
                }
                else
                {
                    var messageContentDoc = ContentDoc;
                    // Only the first Title and the first Content element in the namespace are
                    // used.
                    var query = from el in messageContentDoc.Descendants(ns + "Title")
                        select el;
                    XElement titleNodeValue = query.FirstOrDefault();

                    var query2 = from el2 in messageContentDoc.Descendants(ns + "Content")
                        select el2;
                    XElement contentNodeValue = query2.FirstOrDefault();

                    string title = null;
                    string content = null;

                    if (titleNodeValue != null)
                    {
                        title = titleNodeValue.Value;
                    }

                    if (contentNodeValue != null)
                    {
                        content = contentNodeValue.Value;
                    }

                    string activityVal = getTagValueByType("Activity");

                    // An Activity tag marks a custom activity. Its text becomes AlternateContent,
                    // and the Content text is shown as the title instead of being converted at the
                    // later content step.
                    if (activityVal != "")
                    {
                        Title = contentNodeValue.Value;
                        AlternateContent = activityVal;
                    }

                    if (title != null)
                    {
                        // The title takes the same Tagify, Markdown and XAML path as the content,
                        // apart from inserted-link processing.
                        title = Tagify(title);
                        title = SocialUtility.GetHtmlContent(title);
                        Title = ConvertHtmlToXaml(title);
                    }

                    KeyTag = getTagValueByType("KeyTag");
                    string notificationSourceId = getTagValueByType("NotificationSourceId");
                    string keyTag = getTagValueByType("KeyTag");
                    string notificationRuleId = getTagValueByType("NotificationRuleId");
                    string companyId = string.Empty;

                    // The company id is the KeyTag prefix before the first underscore. For
                    // example, "C1_Order" gives "C1", and a KeyTag without an underscore leaves it
                    // empty.
                    if (keyTag.IndexOf("_") > -1)
                    {
                        companyId = keyTag.Substring(0, keyTag.IndexOf("_"));
                    }

                    if (!string.IsNullOrWhiteSpace(notificationSourceId) && !string.IsNullOrWhiteSpace(companyId) && !string.IsNullOrWhiteSpace(notificationRuleId))
                    {
                        // The rule image is used only when the source id, company id and rule id
                        // are all non-blank. A Thumbnail tag checked next replaces it.
                        ProfilePic = new BitmapImage(new Uri(helper.SocialUrl + @"images/NotificationRuleImages/" + notificationSourceId + "_" + companyId + "_" + notificationRuleId + ".jpg"));
                    }

                    string thumb = getTagValueByType("Thumbnail");

                    if (!string.IsNullOrEmpty(thumb))
                    {
                        // Thumb is appended to SocialUrl, so it is expected to be a path relative
                        // to that base.
                        ProfilePic = new BitmapImage(new Uri(helper.SocialUrl + thumb, UriKind.Absolute));
                    }

                    //if the feed item corresponds to a custom activity (e.g. email activity), we need to show the correct profile as well as the poster's name
                    string docId = getTagValueByType("docId");

                    if (!string.IsNullOrEmpty(docId))
                    {
                        // A docId tag's text replaces the poster. The href of the same tag, if
                        // present, replaces it again.
                        PostedBy = docId;
                    }
                    
                    string postedByHref = GetTagHrefValueByType("docId");

                    if (!string.IsNullOrEmpty(postedByHref))
                    {
                        // Takes the third "/"-separated segment of the href. For example,
                        // "/users/u1" splits into "", "users" and "u1", giving "u1". Hrefs with
                        // fewer segments throw.
                        PostedBy = postedByHref.Split(new string[] { "/" }, StringSplitOptions.None)[2];
                    }

                    DataTags = GetSharedDataTags();

                    // Inserted-link markers are converted to Markdown before Tagify, so the
                    // Markdown step turns them into anchors.
                    if (content != null && activityVal == "")
                    {
                        content = ProcessInsertedLinks(content);
                        content = Tagify(content);
                        content = SocialUtility.GetHtmlContent(content);
                        AlternateContent = ConvertHtmlToXaml(content);
                    }

                    Repost = true;
                    Reply = true;
                    // Case-insensitive comparison against the current user, using PostedBy after
                    // the docId overrides.
                    Delete = (PostedBy.ToLower()) == helper.CurrentUser.UserId.ToLower();
                    // The message is part of a conversation when it is a reply (root differs from
                    // its own id) or when other messages refer to it.
                    Conversation = RootMessageId != Id || RefCount != 0;
                    Attachments = AttachmentCount > 0;

                    if (postedBySystem == "_system")
                    {
                        // System messages relate to the docId href, which is empty when no such
                        // tag exists. Personal messages relate to the poster id.
                        PostedByRel = postedByHref;
                    }
                    else
                    {
                        PostedByRel = PostedBy;
                    }

                    string shareMessage = GetConversationMessage(helper);

                    // A message addressed to a user cannot be shared or reposted, and its author
                    // cannot reply to it.
                    if (PostedToUser != null && PostedToUser.ToString() != "")
                    {
                        Share = false;
                        Repost = false;

                        if (PostedBy.ToLower() != helper.CurrentUser.UserId.ToLower())
                        {
                            Reply = true;
                        }
                        else
                        {
                            Reply = false;
                        }
                    }
                    else
                    {
                        Share = true;
                        ShareEmailLink = shareMessage;
                    }
                }
            }

            // Applied on both branches, so own messages get the extra "mymessage" class even when
            // Content is null.
            string listItemClass = (PostedBy.ToLower()) == helper.CurrentUser.UserId.ToLower() ? "message mymessage" : "message";
            ListItemStyle = listItemClass;
            MessageClass = postedBySystem;
            return true;
        }

        /// <summary>
        /// Builds the e-mail share text; the time stamp is escaped here, and the link comes
        /// already escaped from GetConversationLink.
        /// </summary>
        private string GetConversationMessage(SocialHelper helper)
        {
            // The mailto has no recipient and a pre-escaped subject. The body text is appended
            // after "body=".
            StringBuilder sb = new StringBuilder("mailto:?subject=Activity%20Stream%20Conversation&body=");
            string timeStamp = Strings.App_Home_ShareConversation(this.PostedBy, FormatDate(this.UtcDate));

            sb.Append(Uri.EscapeDataString(timeStamp));
            sb.Append(GetConversationLink(helper));
            return sb.ToString();
        }

        private string GetConversationLink(SocialHelper helper)
        {
            // Builds SocialUrl plus query parameters, using "&" when SocialUrl already has a query
            // and "?" otherwise.
            StringBuilder sb = new StringBuilder(helper.SocialUrl);

            if (helper.SocialUrl.IndexOf("?") == -1)
            {
                sb.Append("?");
            }
            else
            {
                sb.Append("&");
            }

            sb.Append("messagesource=SharedConversation");

            // The share key's '+' and '/' characters are replaced with "-p" and "-s", so the key
            // passes through the URL without those characters.
            string encodedSphrase = helper.GetShareKey(this.RootMessageId.ToString(), helper.CurrentUser.UserId).Replace("+", "-p").Replace("/", "-s");

            sb.AppendFormat("&searchphrase={0}", encodedSphrase);
            sb.AppendFormat("&sharedby={0}#main", helper.CurrentUser.UserId);

            // The whole link is escaped again, because it sits inside the mailto body.
            return Uri.EscapeDataString(sb.ToString());
        }

        /// <summary>
        /// Computes hash*31 + byte for each character. For example, "ab" gives 97, then 97*31+98 =
        /// 3105, and an empty seed gives "0". Large seeds wrap around int in an unchecked context.
        /// </summary>
        private string GetHashCode(string seed)
        {
            int hash = 0;

            if (seed.Length == 0)
            {
                return hash.ToString();
            }

            // ASCII encoding yields one byte per char, so the loop can index data by seed.Length.
            byte[] data = Encoding.ASCII.GetBytes(seed);

            for (int i = 0; i < seed.Length; i++)
            {
                hash = ((hash << 5) - hash) + data[i];

                hash = hash & hash;
            }

            return hash.ToString();
        }

        private string ReverseProcessInsertedLinks(string str)
        {
            // Turns an inserted-link anchor back into Markdown "[text](url)" using the
            // double-quoted href.
            return insertedLinkRegEx.Replace(str, @"[$3]($1)");
        }

        private string ProcessInsertedLinks(string str)
        {
            // For example, a marker pair with text "Docs" and URL "u" becomes "[Docs](u)", which
            // the later Markdown transform renders as an anchor.
            str = insertLinkRegexNumber.Replace(str, @"[$1]($2)");
            str = insertLinkRegexCharacter.Replace(str, @"[$1]($2)");
            return str;
        }

        private string Tagify(string str)
        {
            // URLs are wrapped first. The mention and hashtag patterns need whitespace before '@'
            // or '#', so characters inside a URL are not tagged again.
            str = urlRegex.Replace(str, " <A title=\"Open Url\" linkTag=\"web\">$&</A> ");
            // Mention anchors carry class and rel but no linkTag or href. ConvertHtmlToXaml
            // therefore gives them the "web" tag and the SocialTag style.
            str = personRegex.Replace(str, new MatchEvaluator(ReplaceMentions));
            // Hashtag anchors get linkTag "hashtag", which ConvertHtmlToXaml renders with the
            // SocialTagLight style.
            str = tagRegex.Replace(str, " <A title=\"Hash Tag Search\" linkTag=\"hashtag\">#$2</A> ");
            str = str.Replace("\n", "<br/>");
            return str;
        }

        private static string ReplaceMentions(Match match)
        {
            // Group 3 holds the id or the bracketed name. For example, "@[Sales Team]" gives rel
            // "Sales Team", while the shown text keeps the brackets as "@[Sales Team]".
            var userid = match.Groups[3].Value.Replace("[", "").Replace("]", "");

            return String.Format("{0}<a class=\"person\" rel=\"{1}\">@{2}</a>", match.Groups[1].Value, userid, match.Groups[3].Value);
        }

        private string FormatDate(DateTime date)
        {
            char[] splitChar = { ' ' };
            // Builds a zone abbreviation from the initials of the standard time zone name. For
            // example, "Pacific Standard Time" gives "PST".
            string[] zoneParts = TimeZone.CurrentTimeZone.StandardName.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            string timezone = string.Empty;

            foreach (string part in zoneParts)
            {
                timezone += part[0].ToString();
            }

            // Produces the weekday, month, day, 24-hour time, zone initials and year, in that
            // order.
            var format = @"ddd MMM d HH:mm:ss " + timezone + @" yyyy";

            return date.ToString(format);
        }

        private string HtmlEncode(string text)
        {
            // Escapes the text first, then rewrites characters above 127, line breaks, tabs and
            // repeated spaces.
            char[] chars = HttpUtility.HtmlEncode(text).ToCharArray();
            StringBuilder result = new StringBuilder(text.Length + (int)(text.Length * 0.1));

            foreach (char c in chars)
            {
                int value = Convert.ToInt32(c);
                
                if (value > 127)
                {
                    result.AppendFormat("&#{0};", value);
                }
                else
                {
                    switch (value)
                    {
                        case 10:
                        case 13:
                            result.Append("<br />");
                            break;
                        case 9:
                            result.Append("&nbsp;&nbsp;&nbsp;&nbsp;");
                            break;
                        case 32:
                            // Only a space right after a space becomes &nbsp;. Since "&nbsp;" ends
                            // in ';', three spaces become " &nbsp; ", keeping the run of spaces
                            // visible in HTML.
                            if (result.Length > 0 && result[result.Length - 1] == ' ')
                            {
                                result.Append("&nbsp;");
                            }
                            else
                            {
                                result.Append(' ');
                            }
                            break;
                        case 11:
                        case 12:
                        default:
                            result.Append(c);
                            break;
                    }
                }
            }

            return result.ToString();
        }

        /// Converts a given string into a XAML typed string
        private string ConvertHtmlToXaml(string htmlString)
        {
            XmlElement htmlElement;

            // if no html is present no need to parse it
            if (!htmlString.Contains("<"))
            {
                return htmlString;
            }

            var resultBuilder = new StringBuilder();

            // Parsing goes through the HTMLConverter library's HtmlParser. Only the top-level
            // child nodes are visited here, and element content is handled by calling this method
            // again on its inner XML.
            htmlElement = HtmlParser.ParseHtml(htmlString);

            foreach (XmlNode node in htmlElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Text)
                {
                    // Each text node becomes its own Run. xml:space keeps the whitespace around
                    // tags.
                    resultBuilder.AppendFormat("<Run xml:space=\"preserve\">{0}</Run>", SecurityElement.Escape(node.InnerText));
                }
                else if (node.NodeType == XmlNodeType.Element)
                {
                    string currentTag = node.Name.ToLower();

                    switch (currentTag)
                    {
                        case "a":
                            if (string.IsNullOrWhiteSpace(node.InnerText))
                            {
                                // Links with blank text are dropped, since a Run with no text
                                // would not be clickable.
                                continue;
                            }

                            string href = node.Attributes["href"] != null ? node.Attributes["href"].Value : null;
                            string tooltip = (node.Attributes["title"] != null) ? " ToolTip=\"" + SecurityElement.Escape(node.Attributes["title"].Value) + "\"" : "";
                            string linkStyle = "SocialTag";

                            // An href marks the link as inserted and keeps the URL in the tag.
                            // Without one, the tag is "web".
                            string tag = !string.IsNullOrEmpty(href) ? "insertedLink:" + SecurityElement.Escape(href) : "web";

                            // A linkTag attribute replaces the tag. Only "person" keeps the darker
                            // SocialTag style, and other values such as "web" or "hashtag" use
                            // SocialTagLight.
                            if (node.Attributes["linkTag"] != null)
                            {
                                tag = SecurityElement.Escape(node.Attributes["linkTag"].Value);
                                string linkTag = node.Attributes["linkTag"].Value;

                                if (linkTag == "person")
                                {
                                    linkStyle = "SocialTag";
                                }
                                else
                                {
                                    linkStyle = "SocialTagLight";
                                }
                            }

                            // The doubled braces make AppendFormat write literal braces. For
                            // example, the output contains Style="{DynamicResource SocialTag}".
                            resultBuilder.AppendFormat("<Run xml:space=\"preserve\" Style=\"{{DynamicResource {0}}}\" Tag=\"{1}\" {2}>{3}</Run>", linkStyle, tag, tooltip, SecurityElement.Escape(node.InnerText));

                            continue;

                        case "img":
                            // check the src attribute for correctness
                            if (node.Attributes["src"] == null)
                            {
                                // An img without a src attribute is skipped entirely.
                                continue;
                            }
                            string imageSource = SecurityElement.Escape(node.Attributes["src"].Value);
                            resultBuilder.AppendFormat("<Image Source=\"{0}\" />", imageSource);
                            continue;

                        case "blockquote":
                            // A blockquote is set off by two line breaks, and its inner HTML is
                            // converted recursively.
                            resultBuilder.Append("<LineBreak/><LineBreak/>");
                            resultBuilder.Append(ConvertHtmlToXaml(node.InnerXml));
                            continue;

                        case "p":
                            resultBuilder.Append("<LineBreak/>");
                            resultBuilder.Append(ConvertHtmlToXaml(node.InnerXml));
                            continue;

                        case "br":
                            // A trailing br is dropped, so the Markdown output's final break adds
                            // no blank line.
                            if (node == htmlElement.LastChild)
                            {
                                continue;
                            }

                            resultBuilder.Append("<LineBreak/>");
                            continue;

                        case "strong":
                            resultBuilder.Append("<Bold>");
                            resultBuilder.Append(ConvertHtmlToXaml(node.InnerXml));
                            resultBuilder.Append("</Bold>");
                            continue;

                        case "em":
                            resultBuilder.Append("<Italic>");
                            resultBuilder.Append(ConvertHtmlToXaml(node.InnerXml));
                            resultBuilder.Append("</Italic>");
                            continue;

                        default:
                            // Unknown elements are unwrapped: their contents are kept and the tag
                            // itself is dropped.
                            resultBuilder.Append(ConvertHtmlToXaml(node.InnerXml));
                            continue;
                    }
                }
            }

            return resultBuilder.ToString();
        }

        private string getTagValueByType(string type)
        {
            string retVal = "";

            if (ContentDoc != null)
            {

                var query = from el in ContentDoc.Descendants(ns + "Tag")
                            where
                                (string) el.Attribute("tagType") == @type
                            select el;

                // When several Tag elements share the type, the last one wins. When none exists,
                // or ContentDoc is null, the result is "".
                XElement tagValue = query.LastOrDefault();

                if (tagValue != null)
                {
                    retVal = tagValue.Value;
                }
            }

            return retVal;
        }

        private string GetTagHrefValueByType(string type)
        {
            string retVal = "";

            if (ContentDoc != null)
            {
                var query = from el in ContentDoc.Descendants(ns + "Tag")
                            where
                                (string)el.Attribute("tagType") == @type
                            select el;

                XElement tagValue = query.LastOrDefault();

                if (tagValue != null)
                {
                    // Takes the href of the last matching Tag. That tag must have an href
                    // attribute, or this line throws.
                    retVal = tagValue.Attributes("href").FirstOrDefault().Value;
                }
            }

            return retVal;
        }

        private string GetSharedDataTags()
        {
            string retVal = "";

            if (ContentDoc != null)
            {
                foreach (XElement el in ContentDoc.Descendants(ns + "Tag"))
                {
                    if (el.Attribute("tagType") != null && (string)el.Attribute("tagType") == "SharedDataTag")
                    {
                        // Each SharedDataTag becomes an HTML anchor followed by a non-breaking
                        // space, in document order. No tags give "".
                        retVal = retVal + "<A class='tag' target=_self>" + el.Value + "</A>&nbsp;";
                    }
                }
            }

            return retVal;
        }

        public string Age
        {
            get
            {
                // we specify it as UTC because it comes over the wire without informartion on TimeZone
                // check which TimeZone it was in and make sure it is UTC beforehand.
                this.UtcDate = DateTime.SpecifyKind(this.UtcDate, DateTimeKind.Utc);

                DateTime created = this.UtcDate;
                // The difference is taken from raw ticks, and Math.Abs makes a future date read
                // like a past one of the same distance.
                TimeSpan diff = new TimeSpan(DateTime.UtcNow.Ticks - created.Ticks);
                double delta = Math.Abs(diff.TotalSeconds);

                if (delta < 0)
                {
                    return "not yet";
                }
                else if (delta < 60)
                {
                    // Uses diff.Seconds, the seconds part of the span, which equals the whole span
                    // below one minute.
                    return (diff.Seconds == 1) ? "one second ago" : diff.Seconds + " seconds ago";
                }
                else if (delta < 120)
                {
                    return "a minute ago";
                }
                else if (delta < 2700) // 45 minutes * 60 seconds
                {
                    // For example, 44 minutes gives "44 minutes ago". From 45 up to 90 minutes the
                    // text is "an hour ago".
                    return diff.Minutes + " minutes ago";
                }
                else if (delta < 5400) // 90 minutes * 60 seconds/minute
                {
                    return "an hour ago";
                }
                else if (delta < 86400) // 24 hours * 60 minutes * 60 seconds
                {
                    // Spans from 90 minutes to 24 hours use the hours part. For example, 5400
                    // seconds gives "1 hours ago".
                    return diff.Hours + " hours ago";
                }
                else if (delta < 172800) // 48 hours * 60 minutes * 60 seconds
                {
                    return "yesterday";
                }
                else if (delta < 2592000) // 30 days * 24 hours * 60 minutes * 60 seconds
                {
                    return diff.Days + " days ago";
                }
                else if (delta < 31104000) // 12 months * 30 days * 24 hours * 60 minutes * 60 seconds
                {
                    // Months count as 30 days. For example, 90 days gives 3 and "3 months ago",
                    // while 35 days gives 1 and "one month ago".
                    int months = Convert.ToInt32(Math.Floor((double)diff.Days / 30));
                    return months > 1 ? months + " months ago" : "one month ago";
                }
                else
                {
                    // Spans from 360 days upward divide by 365. For example, 362 days gives 0,
                    // which still reads "one year ago".
                    int years = Convert.ToInt32(Math.Floor((double)diff.Days / 365));
                    return years > 1 ? years + " years ago" : "one year ago";
                }
            }
        }

        private XDocument ContentDoc
        {
            get
            {
                if (_messageXml == null && Content != null)
                {
                    // Parses Content once on first access. Malformed XML throws here, and a null
                    // Content leaves the result null.
                    _messageXml = XDocument.Parse(Content);
                }

                return _messageXml;
            }
        }

        private string TagValue
        {
            get
            {
                string retVal = null;

                if (ContentDoc != null)
                {
                    // Looks for Tag elements without a namespace, unlike the tag helpers that use
                    // ns. It returns the first match's full XML.
                    var query = from xml2 in ContentDoc.Descendants("Tag")
                                select xml2;

                    retVal = query.FirstOrDefault().ToString();
                }

                return retVal;
            }
        }

        public string Activity
        {
            get
            {
                string retVal = "";

                if (ContentDoc != null)
                {

                    // Checks only the root's direct Tag children without a namespace. It returns
                    // the whole first Activity element's XML, not its text, or "" when none is
                    // found.
                    var query = from el in ContentDoc.Root.Elements("Tag")
                                where
                                    (string) el.Attribute("tagType") == "Activity"
                                select el;

                    XElement tagValue = query.FirstOrDefault();

                    if (tagValue != null)
                    {
                        retVal = tagValue.ToString();
                    }
                }

                return retVal;
            }
        }
    }
}
