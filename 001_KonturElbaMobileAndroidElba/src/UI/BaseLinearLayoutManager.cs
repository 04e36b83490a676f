/*
 * LinearLayoutManager that catches Java exceptions thrown while laying out children and logs them
 * as warnings when a log was given. The flag selects horizontal or vertical orientation.
 */
using System;

using Android.Content;
using Android.Support.V7.Widget;

using Kontur.Elba.Mobile.Core.Logging;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class BaseLinearLayoutManager : LinearLayoutManager
    {
        private readonly ILog log;

        public BaseLinearLayoutManager(Context context, bool horizontal = false, ILog log = null)
            : base(context)
        {
            this.log = log;
            this.Orientation = horizontal ? Horizontal : Vertical;
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            try
            {
                // When the base layout throws, the exception is not rethrown and the children stay
                // as the base left them.
                base.OnLayoutChildren(recycler, state);
            }
            catch (Java.Lang.Exception exception)
            {
                this.log?.Warning("Occurs unexpected error in BaseLinearLayoutManager", exception);
            }
        }
    }
}
