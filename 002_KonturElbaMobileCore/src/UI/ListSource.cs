/*
 * An observable list that fills itself in pages of 50 from a delegate given a skip and a count.
 * LoadNextPage appends after the items already held, while Reload replaces everything from offset
 * zero. Both share one in-progress flag, so a call made while a load runs is dropped. A short page
 * marks the list complete, which stops LoadNextPage until Reload clears the mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Kontur.Elba.Mobile.Core.UI
{
    public class ListSource<T> : ObservableRangeCollection<T>
    {
        private const int PageSize = 50;

        private readonly GetNextPageDelegate<T> getNextPageDelegate;

        private bool loadNextInProgress;
        private bool allItemsLoaded;

        public Func<Collection<T>, int> GetSkipItemsFunction;

        public ListSource(GetNextPageDelegate<T> getNextPageDelegate)
        {
            this.getNextPageDelegate = getNextPageDelegate;
        }

        public T GetByNumber(int number)
        {
            // An out-of-range number returns the first item, or default when the list is empty;
            // a negative one (no row on screen: an emptied list) returns default.
            if (number < 0)
                return default(T);
            if (number >= Items.Count)
            {
                return Items.FirstOrDefault();
            }
            return Items[number];
        }

        public async Task LoadNextPage()
        {
            if (loadNextInProgress || allItemsLoaded)
                return;

            // Skip defaults to the current count, so 100 loaded items fetch from offset 100;
            // GetSkipItemsFunction can supply a different offset.
            var skipItemsCount = GetSkipItemsFunction?.Invoke(this) ?? Count;

            await LoadNextPageInternal(skipItemsCount, AddRange);
        }

        public async Task Reload()
        {
            if (loadNextInProgress)
                return;

            allItemsLoaded = false;

            await LoadNextPageInternal(0, ReplaceRange);
        }

        private async Task LoadNextPageInternal(int skip, Action<IEnumerable<T>> onLoad)
        {
            try
            {
                loadNextInProgress = true;
                // The delegate runs off the calling thread; onLoad runs back on the calling
                // context.
                var page = await Task.Run(() => getNextPageDelegate(skip, PageSize).ToArray());


                // Example: a page of 50 means more may follow and a page of 37 marks the end; a
                // last page of exactly 50 costs one further empty fetch.
                if (page.Length == 0 || page.Length < PageSize)
                {
                    allItemsLoaded = true;
                }

                onLoad(page);
            }
            finally
            {
                // Resetting the flag in finally keeps a throwing delegate from blocking every
                // later load.
                loadNextInProgress = false;
            }
        }
    }
}
