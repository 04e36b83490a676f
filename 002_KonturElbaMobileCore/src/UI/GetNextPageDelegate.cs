using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.UI
{
    /// <summary>
    /// Returns up to take items after the first skip ones.
    /// </summary>
    public delegate IEnumerable<T> GetNextPageDelegate<T>(int skip, int take);
}
