/*
 * Picks a data template for each item from its owning ViewContents' current view. It returns
 * StringTemplate while that view is ListView, and IconTemplate otherwise, including before any
 * owner has been set.
 */
using System.Windows;
using System.Windows.Controls;

namespace IceShell
{
	public class IconStringTemplateSelector : DataTemplateSelector
	{
		private ViewContents _ownerViewContents;

        public DataTemplate IconTemplate { get; set; }
		public DataTemplate StringTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			if (this._ownerViewContents != null && this._ownerViewContents.CurrentView == ViewContents.ListView)
			{
				return StringTemplate;
			}
			else
			{
				return IconTemplate;
			}
		}

		public ViewContents OwnerViewContents
		{
			set
			{
				this._ownerViewContents = value;
			}
		}
	}

}
