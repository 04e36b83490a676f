/*
 * Base for simple text spinners. Subclasses supply only GetTextByPosition, and this class draws
 * both the closed spinner and its dropdown rows from it. Each view reuses the convertView the
 * spinner passes back, inflates the matching layout only when none is given, and then writes the
 * position's text into its text view.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public abstract class XStandardSpinnerAdapter : XSpinnerAdapter
    {
        protected readonly LayoutInflater layoutInflater;

        protected abstract string GetTextByPosition(int position);

        protected XStandardSpinnerAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = layoutInflater.Inflate(Resource.Layout.x_standard_simple_spinner_item, parent, attachToRoot: false);
            }
            convertView.FindViewById<TextView>(Resource.Id.text).Text = GetTextByPosition(position);
            return convertView;
        }

        /// <summary>
        /// Works like GetView but uses the dropdown layout, so open-list rows can look different
        /// from the closed field.
        /// </summary>
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = layoutInflater.Inflate(
                    Resource.Layout.x_standard_simple_spinner_dropdown_item, parent, attachToRoot: false);
            }
            convertView.FindViewById<TextView>(Resource.Id.text).Text = GetTextByPosition(position);
            return convertView;
        }
    }
}
