/*
 * Contract for a browser-hosted home page. The shell notifies it of company and plant changes,
 * closed forms and favorite changes, and adds form-link tiles to it. Groups are requested through
 * a callback, and the shell exchanges messages, registered JavaScript functions and evaluated
 * script with the page.
 */
using System.Collections.Generic;
using System;

namespace IceShell.Apps.HomePageWeb
{
	public interface IWebHomePage
	{
		void ChangeCompanyOnHomePage(string newCompanyId, string newCompanyName, string newPlantId, string newPlantName);
		void NotifyFormClosed(string menuID, string program);
		void NotifyFavoritesChanged();
		void AddFormLinkTile(int groupID, string groupTitle, string color, string title, string path, string appServer, string company, string plant, Guid imageRowId);
		void RequestGroups(Action<Dictionary<int, string>, int?> callback);
		object PostMessageToHomePage(string action, string args);
		void RegisterJavascriptFunction(string jsFunctionName, EO.WebBrowser.JSExtInvokeHandler handler);
		void RegisterJavascriptFunction(string jsFunctionName, Func<object, object[], object> handler);
		object EvaluateJavascript(string code);
	}
}
