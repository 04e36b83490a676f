/*
 * Builds one editable field per placeholder key and keeps the typed text in a dictionary keyed by
 * that string. Rows can be inflated again, and a new row gets its text back from the dictionary.
 * SetValues fills the dictionary from model placeholders through CustomPlaceholderHelpers, and
 * GetValues turns it back into MobileCustomPlaceholder objects.
 */
using System.Collections.Generic;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    public class CustomPlaceholdersEditQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;
        /// <summary>
        /// Shared by every row this adapter builds. Its keys are the item strings passed to
        /// GetView.
        /// </summary>
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public CustomPlaceholdersEditQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            var view = layoutInflater.Inflate(Resource.Layout.custom_placeholder_edit_item, null, false);
            // Items must be strings; any other object throws InvalidCastException.
            string key = (string)item;
            var labeledEditText = view.FindViewById<LabeledEditText>(Resource.Id.custom_placeholders_edit_text);
            labeledEditText.Hint = DocumentHelpers.FormatCustomPlaceholderName(key);
            // Each typed change overwrites the stored value for this key.
            labeledEditText.OnTextChanged += () =>
            {
                values[key] = labeledEditText.Text;
            };
            // A key seen for the first time is stored as an empty string, so the dictionary handed
            // to GetValues holds it even if the user never types into that field.
            if (values.ContainsKey(key))
                labeledEditText.Text = values[key];
            else
                values[key] = "";

            return view;
        }

        public int? GetDividerLayoutId()
        {
            return null;
        }

        public void SetValues(MobileCustomPlaceholder[] modelCustomPlaceholdersValues)
        {
           CustomPlaceholderHelpers.SetValues(values, modelCustomPlaceholdersValues);
        }

        public MobileCustomPlaceholder[] GetValues()
        {
            return CustomPlaceholderHelpers.GetValues(values);
        }
    }
}
