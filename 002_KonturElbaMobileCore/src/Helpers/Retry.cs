/*
 * Runs a synchronous or asynchronous action repeatedly until it succeeds, configured through
 * RetryBuilder with a delay strategy, an attempt limit and the exception types that allow another
 * attempt. Retry.AnyException and Retry.Exception<T> create a builder with one registered type,
 * and And adds more. Each run keeps its own Context counter, so one builder can be reused across
 * runs. After a failure, ThrowIfNoMoreRetries either rethrows or lets Delay wait before the next
 * attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	public class Retry
	{
	    public class RetryBuilder
	    {
	        private class Context
	        {
	            public int retryCount = 0;
	        }

	        private DelayStrategy delayStrategy;
	        private int maxRetryCount;
	        private readonly List<Type> exceptionTypes = new List<Type>();

	        public RetryBuilder()
	        {
	            // With this default limit the number of attempts is effectively unbounded.
	            maxRetryCount = int.MaxValue;
	        }

	        public RetryBuilder WithDelay(TimeSpan delay)
	        {
	            return WithDelayStrategy(_ => delay);
	        }

	        public RetryBuilder WithDelayStrategy(params TimeSpan[] delays)
	        {
	            // The index is clamped to the last entry: with delays of 1s and 5s, the waits are
	            // 1s, 5s, 5s, 5s.
	            return WithDelayStrategy(retry => delays[Math.Min(retry, delays.Length - 1)]);
	        }

	        public RetryBuilder WithDelayStrategy(DelayStrategy thedelayStrategy)
	        {
	            delayStrategy = thedelayStrategy;
	            return this;
	        }

            /// <summary>
            /// Задает максимальное количество попыток.
            /// </summary>
            /// <param name="retryCount">Количество попыток.</param>
            /// <returns>Экземпляр <see cref="RetryBuilder"/>.</returns>
	        public RetryBuilder WithMaxRetryCount(int retryCount)
	        {
	            // This counts attempts, not extra retries. With 3, the third failure is rethrown,
	            // so the action runs at most three times.
	            maxRetryCount = retryCount;
	            return this;
	        }

	        public RetryBuilder And<TException>()
	        {
	            exceptionTypes.Add(typeof(TException));
	            return this;
	        }

            /// <summary>
            /// Выполнить действие с количеством попыток, определенных в билдере
            /// </summary>
	        public void Action(Action action)
	        {
	            var context = new Context();
	            while (true)
	            {
	                try
	                {
	                    action();
	                    break;
	                }
	                catch (Exception e)
	                {
	                    ThrowIfNoMoreRetries(context, e);
	                }
                    // Reached only after a failure that was allowed to retry, since success breaks
                    // out first. Wait blocks the calling thread.
                    Delay(context).Wait();
                }
	        }

            /// <summary>
            /// Выполнить действие с количеством попыток, определенных в билдере
            /// </summary>
	        public async Task AsyncAction(Func<Task> action)
	        {
	            var context = new Context();
	            while (true)
	            {
	                try
	                {
	                    await action();
	                    break;
	                }
	                catch (Exception e)
	                {
	                    ThrowIfNoMoreRetries(context, e);
	                }
                    await Delay(context);
	            }
	        }

	        private async Task Delay(Context context)
	        {
                if (delayStrategy != null)
                {
                    // retryCount is already incremented by this point, so the first wait gets
                    // strategy index 0. Without a strategy, the next attempt starts at once.
                    await Task.Delay(delayStrategy(context.retryCount - 1));
                }
            }
	        
            /// <summary>
            /// Выполнить действие с количеством попыток, определенных в билдере
            /// </summary>
	        public async Task<T> AsyncAction<T>(Func<Task<T>> action)
	        {
	            T result = default(T);
	            // The closure keeps the value from the successful attempt; failed attempts never
	            // assign it.
	            await AsyncAction(async () =>
	            {
	                result = await action();
	            });
	            return result;
	        }

            /// <summary>
            /// Выполнить действие с количеством попыток, определенных в билдере
            /// </summary>
	        public T Action<T>(Func<T> action)
	        {
	            T result = default(T);
	            Action(() =>
	            {
	                result = action();
	            });
	            return result;
	        }

            /// <summary>
            /// Проверит, можно ли сдлеать попытку повторно.
            /// Если нельзя - пробросит исключение.
            /// </summary>
	        private void ThrowIfNoMoreRetries(Context context, Exception ex)
	        {
	            context.retryCount++;
	            // The limit is checked before the type, so reaching it rethrows even a registered
	            // exception type. A builder with no registered types rethrows on the first
	            // failure, while And<Exception>() matches every exception.
	            if (context.retryCount >= maxRetryCount)
	                throw ex;
	            if (!exceptionTypes.Any(t => t.IsInstanceOfType(ex)))
	            {
	                throw ex;
	            }
	        }
	    }

	    public static RetryBuilder AnyException()
	    {
	        return new RetryBuilder()
	            .And<Exception>();
	    }

	    public static RetryBuilder Exception<TException>() 
	    {
	        return new RetryBuilder()
	            .And<TException>();
	    }
	}
}
