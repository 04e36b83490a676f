/*
 * Holds an optional value. Instances come only from Some and None because both constructors are
 * private, and only the Some constructor sets HasValue. Some(null) still counts as having a value.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;

    public class Option<T>
    {
        private readonly T value;

        private Option()
        {
        }

        private Option(T value)
        {
            this.value = value;
            this.HasValue = true;
        }

        public static Option<T> Some(T some)
        {
            return new Option<T>(some);
        }

        public static Option<T> None()
        {
            return new Option<T>();
        }

        public bool IsEmpty => !this.HasValue;

        public bool HasValue { get; private set; }

        /// <summary>
        /// Reading Value from None throws InvalidOperationException, so check HasValue or IsEmpty
        /// first.
        /// </summary>
        public T Value
        {
            get
            {
                if (this.HasValue)
                {
                    return this.value;
                }
                throw new InvalidOperationException("value is not defined");
            }
        }

        /// <summary>
        /// Calls map only when a value is present and wraps the result in Some, even a null result;
        /// None gives None&lt;V&gt; without calling map.
        /// </summary>
        public Option<V> Map<V>(Func<T, V> map)
        {
            return this.Bind(v => Option<V>.Some(map(v)));
        }

        private Option<V> Bind<V>(Func<T, Option<V>> bind)
        {
            if (!this.IsEmpty)
            {
                return bind(this.Value);
            }

            return Option<V>.None();
        }
    }
}
