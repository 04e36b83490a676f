// Stand-in for YandexMetricaPCL.YandexMetrica, IYandexMetrica and YandexMetricaConfig (YandexMetrica SDK): analytics events are kept in memory, nothing is sent.
using System;
using System.Collections.Generic;

namespace YandexMetricaPCL
{
	public interface IYandexMetrica
	{
		void ReportEvent(string message);

		void ReportEvent(string message, IDictionary<string, string> parameters);

		void ReportError(string message, Exception exception);

		void SetUserProfileID(string userProfileID);
	}

	public sealed class YandexMetricaConfig
	{
		public YandexMetricaConfig(string apiKey)
		{
			ApiKey = apiKey;
		}

		public string ApiKey { get; }
	}

	public static class YandexMetrica
	{
		/// <summary>The reporter the app uses; it records, it does not send.</summary>
		public static IYandexMetrica Implementation { get; set; } = new Recorder();

		/// <summary>The reporter that keeps what the app reported, in order.</summary>
		public sealed class Recorder : IYandexMetrica
		{
			readonly List<string> reports = new List<string>();

			public IReadOnlyList<string> Reports
			{
				get
				{
					lock (reports)
						return reports.ToArray();
				}
			}

			public string UserProfileID { get; private set; }

			void Add(string report)
			{
				lock (reports)
					reports.Add(report);
			}

			public void ReportEvent(string message)
			{
				Add("event: " + message);
			}

			public void ReportEvent(string message, IDictionary<string, string> parameters)
			{
				var pairs = new List<string>();
				if (parameters != null)
				{
					foreach (var pair in parameters)
						pairs.Add(pair.Key + "=" + pair.Value);
				}
				Add("event: " + message + " {" + string.Join(", ", pairs) + "}");
			}

			public void ReportError(string message, Exception exception)
			{
				Add("error: " + message + (exception == null ? "" : " (" + exception.GetType().Name + ": " + exception.Message + ")"));
			}

			public void SetUserProfileID(string userProfileID)
			{
				UserProfileID = userProfileID;
			}
		}
	}
}
