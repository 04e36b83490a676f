/*
 * Wraps an ordinary Dictionary with a ReaderWriterLockSlim so several threads can share one map:
 * lookups take the read lock and changes take the write lock. An operation that may add a key
 * first checks under the read lock and then checks again under the write lock, because another
 * thread may add the key between the two locks. Values and enumeration hand out copies made under
 * the read lock, so callers iterate without holding the lock and do not see later changes. Every
 * keyed member rejects a null key with ArgumentNullException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class ConcurrentDictionary<TKey, TValue> 
        : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly Dictionary<TKey, TValue> impl = new Dictionary<TKey, TValue>();
        /// <summary>
        /// Created with the default policy, which forbids recursion, so a thread that already holds
        /// this lock must not enter it again.
        /// </summary>
        private readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim();

        public int Length => impl.Count;

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> creator)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterReadLock();
            bool got = impl.TryGetValue(key, out var result);
            locker.ExitReadLock();
            if (got)
            {
                return result;
            }
            // The factory runs outside any lock, so concurrent callers that miss the same key may
            // each run it; only the first value stored is kept and the others are discarded.
            var newValue = creator.Invoke(key);
            locker.EnterWriteLock();
            if (impl.TryGetValue(key, out result) == false)
            {
                impl.Add(key, newValue);
                result = newValue;
            }
            locker.ExitWriteLock();
            return result;
        }

        public void AddOrUpdate(TKey key, TValue addValue, Func<TKey, TValue, TValue> update)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterWriteLock();
            try
            {
                // The update delegate runs while the write lock is held, so it must not call back
                // into this dictionary.
                if (impl.TryGetValue(key, out TValue value))
                {
                    impl[key] = update(key, value);
                }
                else
                {
                    impl[key] = addValue;
                }
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        public bool ContainsKey(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterReadLock();
            var contains = impl.ContainsKey(key);
            locker.ExitReadLock();
            return contains;
        }

        /// <summary>
        /// Попробует достать, если значения нет в кэше, то вернёт false, value = null
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterReadLock();
            var got = impl.TryGetValue(key, out value);
            locker.ExitReadLock();
            return got;
        }

        /// <summary>
        /// Returns true only when this call added the value; if the key already exists, the stored
        /// value stays unchanged.
        /// </summary>
        public bool TryAdd(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterReadLock();
            var contains = impl.ContainsKey(key);
            locker.ExitReadLock();
            if (contains == false)
            {
                locker.EnterWriteLock();
                contains = impl.ContainsKey(key);
                if (contains == false)
                {
                    impl.Add(key, value);
                }
                locker.ExitWriteLock();
            }
            return contains == false;
        }

        public bool TryRemove(TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            locker.EnterWriteLock();
            var removed = impl.Remove(key);
            locker.ExitWriteLock();
            return removed;
        }

        /// <summary>
        /// Works slow, because copying
        /// </summary>
        public IEnumerable<TValue> Values
        {
            get
            {
                locker.EnterReadLock();
                // The array is sized from Count under the same read lock, so it always fits the
                // values copied into it.
                var copy = new TValue[impl.Count];
                impl.Values.CopyTo(copy, 0);
                locker.ExitReadLock();
                return copy;
            }
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            locker.EnterReadLock();
            var listSnapshot = impl.ToList();
            locker.ExitReadLock();
            return listSnapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
