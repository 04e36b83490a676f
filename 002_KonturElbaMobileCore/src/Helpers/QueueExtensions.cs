/*
 * TryPeek returns false and default(T) for an empty queue; otherwise it gives the front item,
 * which stays in the queue.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System.Collections.Generic;

    public static class QueueExtensions
    {
        public static bool TryPeek<T>(this Queue<T> queue, out T item)
        {
            item = default(T);
            if (queue.IsEmpty()) {
                return false;
            }
            item = queue.Peek();
           return true;
        }
    }
}
