/*
 * Keeps an adapter's Items list in step with a ListSource by handling its CollectionChanged
 * events. Add appends, Remove takes out one item, Reset copies the whole source, and Replace and
 * Move are ignored. Items changes on the thread that raised the event, while view notifications
 * are posted to the activity's UI thread. After any event, an empty Items list triggers
 * OnEmptyInvoke.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Android.App;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    /// <summary>
    /// Адаптер,
    /// который может обрабатывать изменения в своем ListSource (Add, Remove, Clear)
    /// </summary>
    public abstract class ListSourceBaseListAdapter<T> : BaseListAdapter<T>
    {
        /// <param name="activity">Здесь ОБЯЗАТЕЛЬНО должна быть Main Activity</param>
        protected ListSourceBaseListAdapter(Activity activity, ListSource<T> listSource, ILog log) : base(activity, listSource)
        {
            // Subscribed in the constructor; the local handler captures activity, listSource and
            // log.
            listSource.CollectionChanged += ListSourceCollectionChanged;

            void ListSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Example: with 3 items and 2 added, the view is told that positions 3 and
                        // 4 were inserted.
                        var insertStart = ItemCount;
                        Items.AddRange(args.NewItems.Cast<T>().ToList());
                        // ItemCount is read before AddRange, so the insert start is the first
                        // new item.
                        activity.RunOnUiThread(() =>
                            NotifyItemRangeInserted(insertStart, args.NewItems.Count));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // Remove always refreshes the cache and clears needRefreshCash, whereas
                        // Reset refreshes only when the flag is set.
                        needRefreshCash = false;
                        OnCacheRefresh();
                        // Remove takes the item from OldItems; a missing item gives
                        // index -1, which RemoveAt rejects, and that is only logged.
                        var index = Items.IndexOf(args.OldItems.Cast<T>().First());
                        try
                        {
                            Items.RemoveAt(index);
                            // The lambda captures index, so the view is notified of the position
                            // the item had before it was removed.
                            activity.RunOnUiThread(() => NotifyItemRemoved(index));
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            log?.Warning($"{nameof(ListSourceBaseListAdapter<T>)} -> ArgumentOutOfRangeException {typeof(T)} [{index}]");
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Reset replaces Items with a new list copied from the source rather than
                        // editing the old one.
                        Items = listSource.ToList();
                        if (needRefreshCash)
                        {
                            needRefreshCash = false;
                            OnCacheRefresh();
                        }

                        activity.RunOnUiThread(NotifyDataSetChanged);
                        // OnAfterReset receives whether the reloaded list has any items.
                        OnAfterReset(Items.Any());
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        // Replace and Move leave Items and the view unchanged, though the empty
                        // check below still runs.
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                    default:
                        Console.WriteLine("Stange action " + args.Action);
                        break;
                }

                // Runs after every action, so an empty list after Remove or Reset calls
                // OnEmptyInvoke.
                if (Items.Count == 0)
                    OnEmptyInvoke();
            }
        }
    }
}
