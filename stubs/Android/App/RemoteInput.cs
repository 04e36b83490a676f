// Stand-in for Android.App.RemoteInput (Mono.Android): the inline reply of a notification action, and the text a user typed into it.
using Android.Content;
using Android.OS;

namespace Android.App
{
	public sealed class RemoteInput : Java.Lang.Object
	{
		/// <summary>The extra that carries the answers (a bundle of result key to text).</summary>
		const string ResultsExtra = "android.remoteinput.resultsData";

		RemoteInput(string resultKey, string label)
		{
			ResultKey = resultKey;
			Label = label;
		}

		public string ResultKey { get; }

		public string Label { get; }

		/// <summary>The answers a notification's inline reply put in the intent, or null.</summary>
		public static Bundle GetResultsFromIntent(Intent intent)
		{
			return intent == null ? null : intent.GetBundleExtra(ResultsExtra);
		}

		public sealed class Builder : Java.Lang.Object
		{
			readonly string resultKey;
			string label;

			public Builder(string resultKey)
			{
				this.resultKey = resultKey;
			}

			public Builder SetLabel(string label)
			{
				this.label = label;
				return this;
			}

			public RemoteInput Build()
			{
				return new RemoteInput(resultKey, label);
			}
		}
	}
}
