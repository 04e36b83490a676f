// Stand-in for the phone that runs the app: the user's swipe through a list or a pager.
using System.Globalization;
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
			var recycler = FindView(id) as RecyclerView;
			int n;
			if (recycler == null)
				throw new CommandException("'" + id + "' is not a list");
			if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) || recycler.GetAdapter() == null || n < 0 || n >= recycler.GetAdapter().ItemCount)
				throw new CommandException("'" + id + "' has no item " + number);
			recycler.SmoothScrollToPosition(n);
		}
	}
}
