namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public static class ArrayHelpers
    {
        /// <summary>
        /// Both arrays have the same length and hold the very same object at every position; the
        /// objects are not compared by value.
        /// </summary>
        public static bool IsContentEqualsByReference<T>(this T[] items, T[] other) where T : class
        {
            if (ReferenceEquals(items, other))
                return true;
            if (items == null || other == null || items.Length != other.Length)
                return false;
            for (var i = 0; i < items.Length; i++)
            {
                if (!ReferenceEquals(items[i], other[i]))
                    return false;
            }

            return true;
        }
    }
}
