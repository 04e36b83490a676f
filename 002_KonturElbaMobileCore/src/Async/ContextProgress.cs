using System;
using System.Collections.Generic;
using System.Threading;

namespace Kontur.Elba.Mobile.Core.Async
{
    public static class ContextProgress
    {
        //на Android синхронизационный контекст отсутствует если выполнять ф-ию с await на background-потоке
        public static readonly SynchronizationContext DefaultContext = new SynchronizationContext();
    }

    ///<remarks>
    ///Аналог <see cref="Progress{T}"/>: обработчик вызывается в контексте синхронизации, захваченном при подписке, подписку можно отменить.
    ///<br />
    ///Пример использования: <br />
    ///var progress = new ContextProgress&lt;int&gt;();<br />
    ///Action&lt;int&gt; handler = n => textView.Text = n.ToString();<br />
    ///progress.OnProgress += handler;<br />
    ///progress.OnProgress -= handler;  - ок<br />
    ///progress.OnProgress -= n => textView.Text = n.ToString();  - не сработает, нужно хранить лямбду в локальной переменной
    ///</remarks>
    public class ContextProgress<T>
    {
        /// <summary>
        /// Maps each handler to its context-posting wrapper, so removal needs the same delegate
        /// instance; adding the same one twice throws.
        /// </summary>
        readonly Dictionary<Action<T>, Action<T>> subscribers = new Dictionary<Action<T>, Action<T>>();
        readonly object subscribersLock = new object();
        
        public event Action<T> OnProgress
        {
            add
            {
                lock (subscribersLock)
                {
                    // The context is captured at subscription time, not at Report, so a handler
                    // runs on the subscriber's thread.
                    var capturedContext = SynchronizationContext.Current ?? ContextProgress.DefaultContext;
                    subscribers.Add(value, t => capturedContext.Post(_ => value(t), t));
                }
            }
            remove
            {
                lock (subscribersLock)
                {
                    subscribers.Remove(value);
                }
            }
        }

        public void Report(T progress)
        {
            lock (subscribersLock)
            {
                // Report posts work and holds the lock only while queuing, so the handlers
                // themselves run outside it.
                foreach (var subscriber in subscribers.Values)
                {
                    subscriber(progress);
                }
            }
        }
    }
}
