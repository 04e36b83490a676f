/*
 * Abstraction over an analytics backend: page views, categorized events, exceptions, formatted
 * messages and the user id events are reported under.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public interface IAnalyticsProvider
	{
		void PageAppear(ViewContext context);
		void SendEvent(string category, string action, string label);
		void SendException(string message, System.Exception exception);
		void SendMessage(string format, params object[] args);
		void SendUserID(string id);
	}
}
