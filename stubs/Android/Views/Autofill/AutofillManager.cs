// Stand-in for Android.Views.Autofill.AutofillManager (Mono.Android): no autofill service is present, so a commit or cancel has nothing to do.
using Android.Content;

namespace Android.Views.Autofill
{
	public sealed class AutofillManager : Java.Lang.Object
	{
		internal AutofillManager(Context context)
		{
		}

		public void Commit()
		{
		}

		public void Cancel()
		{
		}
	}
}
