/*
 * Builds read-only rows for custom placeholders. Each call inflates a new row with no parent,
 * casts the item to MobileCustomPlaceholder and shows the formatted placeholder name as the hint
 * and its value as the text.
 */
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    public class CustomPlaceholdersQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public CustomPlaceholdersQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.custom_placeholder_item, null, false);
            // Items must be MobileCustomPlaceholder; any other object throws InvalidCastException.
            var customPlaceholder = (MobileCustomPlaceholder)item;
            var customPlaceholderLabeledTextView = view.FindViewById<LabeledTextView>(Resource.Id.custom_placeholders_text);
            customPlaceholderLabeledTextView.Hint = DocumentHelpers.FormatCustomPlaceholderName(customPlaceholder.Name);
            customPlaceholderLabeledTextView.Text = customPlaceholder.Value;

            return view;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }
    }
}
