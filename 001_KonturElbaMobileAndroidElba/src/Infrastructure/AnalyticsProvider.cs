/*
 * Forwards the app's analytics calls to the static Yandex Metrica implementation: screen
 * appearances and events are reported as events, while exceptions and formatted messages are
 * reported as errors.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using YandexMetricaPCL;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class AnalyticsProvider : IAnalyticsProvider
    {
        public void PageAppear(ViewContext context)
        {
            // The event name is built from the model's ToString.
            YandexMetrica.Implementation.ReportEvent("Screen: " + context.Model);
        }

        public void SendEvent(string category, string action, string label)
        {
            // Each event carries one pair, action → label; a null action would throw when the
            // dictionary is built.
            var values = new Dictionary<string, string>
            {
                { action, label }
            };
            YandexMetrica.Implementation.ReportEvent(category, values);
        }

        public void SendException(string message, Exception exception)
        {
            YandexMetrica.Implementation.ReportError(message, exception);
        }

        public void SendMessage(string format, params object[] args)
        {
            // Messages are reported as errors without an exception; a format string whose
            // placeholders exceed args throws FormatException here.
            YandexMetrica.Implementation.ReportError(string.Format(format, args), null);
        }

        public void SendUserID(string id)
        {
		    YandexMetrica.Implementation.SetUserProfileID(id);
	    }
    }
}
