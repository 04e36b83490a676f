/*
 * Posts actions to the main thread through a cached Handler, and ignores null. Post always queues
 * the action, so even on the main thread it runs later, never inline.
 */
using System;
using Android.OS;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class UiThreadInvoker : IUiThread
    {
        private Handler handler;

        private Handler CurrentHandler
        {
            get
            {
                var mainLooper = Looper.MainLooper;
                // The handler is rebuilt when there is none or when its looper thread is not the
                // main looper's thread.
                if (handler == null ||
                    handler.Looper.Thread.Id != mainLooper.Thread.Id)
                {
                    handler = new Handler(mainLooper);
                }

                return handler;
            }
        }

        public void Invoke(Action action)
        {
            if (action == null) return;
            CurrentHandler.Post(action);
        }
    }
}
