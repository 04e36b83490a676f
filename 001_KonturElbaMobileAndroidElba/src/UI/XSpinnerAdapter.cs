/*
 * Abstract spinner adapter that maps positions to arbitrary values through GetValue and values
 * back to ids through GetId; GetItem always returns null, so the selection listener reads
 * GetValue.
 */
using Android.Widget;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public abstract class XSpinnerAdapter : BaseAdapter
    {
        public abstract object GetValue(int position);

        public abstract int GetId(object value);

        public override Object GetItem(int position)
        {
            return null;
        }
    }
}
