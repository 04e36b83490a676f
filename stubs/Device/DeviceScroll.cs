// Stand-in for the phone that runs the app: the user's swipe through a list or a pager.
using System.Globalization;
using Android.Support.V4.View;
using Android.Support.V7.Widget;

namespace DeviceRunner
{
	public sealed partial class Device
	{
		/// <summary>The user swipes the list until item n shows first, and lets go: the list settles there (a pager selects that page).</summary>
		void Scroll(string argument)
		{
			string number;
			var id = Split(argument, out number);
			var view = FindView(id);
			var recycler = view as RecyclerView;
			var pager = view as ViewPager;
			if (recycler == null && pager == null)
				throw new CommandException("'" + id + "' is not a list");
			var count = recycler != null ? recycler.GetAdapter()?.ItemCount : pager.Adapter?.Count;
			int n;
			if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || count == null || n < 0 || n >= count)
				throw new CommandException("'" + id + "' has no item " + number);
			if (recycler != null)
				recycler.SmoothScrollToPosition(n);
			else
				pager.CurrentItem = n;
		}
	}
}
