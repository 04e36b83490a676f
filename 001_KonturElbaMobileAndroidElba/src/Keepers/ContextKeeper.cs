/*
 * Keeps a weak reference to the last context saved for each ContextSave kind and hands one out for
 * an intended use named by ContextGet. UI uses get only the saved activity. Other uses fall back
 * through service, content provider, the application context and, for some, a broadcast receiver.
 * Each saved context is checked for disposal before it is returned, so callers get either a usable
 * context or null.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.Keepers
{
    public class ContextKeeper
    {
        private static ContextKeeper instance;
        /// <summary>
        /// One entry per kind; saving a kind again replaces its entry.
        /// </summary>
        private readonly Dictionary<ContextSave, WeakReference<Context>> contexts;

        private ContextKeeper()
        {
            this.contexts = new Dictionary<ContextSave, WeakReference<Context>>();
        }

        public static ContextKeeper Instance => instance ?? (instance = new ContextKeeper());

        public void Save(Context context, ContextSave save)
        {
            // The old entry is removed first because Dictionary.Add throws on an existing key.
            if (this.contexts.ContainsKey(save))
            {
                this.contexts.Remove(save);
            }

            this.contexts.Add(save, new WeakReference<Context>(context));
        }

        public Context SafetyGet(ContextGet get)
        {
            Context context = null;
            // A ContextGet value not listed here leaves the result null.
            switch (get)
            {
                case ContextGet.UIAction:
                case ContextGet.ShowDialog:
                case ContextGet.StartActivity:
                case ContextGet.LayoutInflation:
                    context = this.GetItemOrDefault(ContextSave.Activity);
                    break;
                case ContextGet.StartService:
                case ContextGet.SendBroadcast:
                case ContextGet.LoadResourceValues:
                    context = this.GetAnyContext();
                    break;
                case ContextGet.NonUIAction:
                    // Uses the application context directly and ignores the saved contexts.
                    context = Application.Context;
                    break;
                case ContextGet.BindService:
                case ContextGet.RegisterReceiver:
                    context = this.GetAnyContextWithoutReceiver();
                    break;
            }

            return context;
        }

        private Context GetAnyContext()
        {
            // Tries Activity, Service, ContentProvider, the application context, and only then
            // BroadcastReceiver. For example, with no live activity but a saved service, the
            // service is returned.
            return this.GetItemOrDefault(ContextSave.Activity) ??
                   this.GetItemOrDefault(ContextSave.Service) ??
                   this.GetItemOrDefault(ContextSave.ContentProvider) ??
                   Application.Context ??
                   this.GetItemOrDefault(ContextSave.BroadcastReceiver);
        }

        /// <summary>
        /// Same chain without the receiver step; this is the one used for binding services and
        /// registering receivers.
        /// </summary>
        private Context GetAnyContextWithoutReceiver()
        {
            return this.GetItemOrDefault(ContextSave.Activity) ??
                   this.GetItemOrDefault(ContextSave.Service) ??
                   this.GetItemOrDefault(ContextSave.ContentProvider) ??
                   Application.Context;
        }

        private Context GetItemOrDefault(ContextSave save)
        {
            Context result = null;
            if (this.contexts.TryGetValue(save, out var context))
            {
                _ = context.TryGetTarget(out var resultContext);
                result = resultContext;
            }

            try
            {
                if (result != null)
                {
                    // Probe only: a disposed wrapper throws ObjectDisposedException here, and the
                    // catch turns that into null.
                    _ = result.ApplicationContext;
                }

                return result;
            }
            catch (System.ObjectDisposedException)
            {
                return null;
            }
        }
    }
}
