// Stand-in for the MarkdownSharp converter the shell carries as IceShell.MarkdownSharp.Markdown,
// handing on to Markdig: Transform turns markdown text into HTML. HTML already in the text is
// kept as it is, and bare addresses are not turned into links.
namespace IceShell.MarkdownSharp
{
    /// <summary>
    /// Converts markdown to HTML.
    /// </summary>
    public class Markdown
    {
        /// <summary>
        /// Returns the HTML for the markdown text.
        /// </summary>
        public string Transform(string text)
        {
            return Markdig.Markdown.ToHtml(text ?? string.Empty);
        }
    }
}
