/*
 * Renders each combobox item as one text row. Subclasses supply only GetTitle; GetContent reuses a
 * recycled view when one is given, else inflates ItemComboboxSimpleText, then writes the title
 * into its text view.
 */
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox
{
    public abstract class SimpleTextComboboxAdapter<TData> : SimpleComboboxAdapter<TData>
    {
        protected override View GetContent(LayoutInflater layoutInflater, View convertView, ViewGroup root, TData data)
        {
            // attachToRoot is false because the list attaches the returned row itself.
            if (convertView == null)
                convertView = layoutInflater.Inflate(Resource.Layout.ItemComboboxSimpleText, root, false);
            
            var textView = convertView.FindViewById<SpecialTextView>(Resource.Id.itemComboboxSimpleTextView);
            textView.Text = GetTitle(data);
            return convertView;
        }

        protected abstract string GetTitle(TData item);
    }
}
