/*
 * Immutable tab model pairing a header string with any content object, set only through the
 * constructor.
 */
using System.Windows.Controls;

namespace Brironix.DMT.UI
{
	public class BasicTabViewModel : ITabViewModel
	{
		public string HeaderContent { get; private set; }

		public object Content { get; private set; }

		public BasicTabViewModel(string headerContent, object content)
		{
			HeaderContent = headerContent;
			Content = content;
		}
	}
}
