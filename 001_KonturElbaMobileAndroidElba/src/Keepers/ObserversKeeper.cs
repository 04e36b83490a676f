/*
 * Static slots for the four view lifecycle observer sets: will appear, did appear, will disappear
 * and did disappear. They stay null until code assigns them, and readers see whatever collection
 * was last assigned.
 */
using System.Collections.Generic;

using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.AndroidElba.Keepers
{
    public static class ObserversKeeper
    {
        public static IEnumerable<IObserveViewDidAppear> DidAppearObservers { get; set; }

        public static IEnumerable<IObserveViewWillAppear> WillAppearObservers { get; set; }

        public static IEnumerable<IObserveViewWillDisappear> WillDisappearingObservers { get; set; }

        public static IEnumerable<IObserveViewDidDisappear> DidDisappearingObservers { get; set; }
    }
}
