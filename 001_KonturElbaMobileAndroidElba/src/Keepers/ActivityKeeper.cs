/*
 * Holds the current activity in a process-wide singleton through a weak reference, so it can still
 * be garbage-collected. The getter returns null once the activity is collected or its managed
 * wrapper is disposed. Setting the activity also saves it in ContextKeeper under the Activity
 * slot.
 */
using System;

using Android.Support.V7.App;

namespace Kontur.Elba.Mobile.AndroidElba.Keepers
{
    public class ActivityKeeper
    {
        private static ActivityKeeper instance;

        private WeakReference<AppCompatActivity> weakReference;

        private ActivityKeeper()
        {
        }

        public static ActivityKeeper Instance => instance ?? (instance = new ActivityKeeper());

        public AppCompatActivity Activity
        {
            get
            {
                // Null when nothing was ever set or the target has already been collected.
                if (this.weakReference == null || !this.weakReference.TryGetTarget(out var activity))
                {
                    return null;
                }

                try
                {
                    // Reading ApplicationContext on a disposed wrapper throws
                    // ObjectDisposedException, which the catch below turns into null.
                    _ = activity.ApplicationContext;
                    return activity;
                }
                catch (ObjectDisposedException)
                {
                    return null;
                }
            }
            set
            {
                this.weakReference = new WeakReference<AppCompatActivity>(value);
                ContextKeeper.Instance.Save(value, ContextSave.Activity);
            }
        }
    }
}
