/*
 * Cancels every notification the app has shown, using the NotificationManager system service from
 * the given context.
 */
using Android.App;
using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class PushNotitifcationHelpers
    {
        public static void CloseAll(Context context)
        {
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).CancelAll();
        }
    }
}
