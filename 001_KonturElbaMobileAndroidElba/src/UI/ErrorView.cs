/*
 * Shows a list of error strings in one inflated text view and hides itself when there is nothing
 * to show. Setting Errors copies the list, renders it and updates visibility. SingleError and
 * ShowNumberForOne both go through that setter, so the text follows the current list and numbering
 * mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class ErrorView : FrameLayout
    {
        private TextView textView;

        private bool showNumberForOne { get; set; }

        public bool ShowNumberForOne
        {
            get => showNumberForOne;
            set
            {
                showNumberForOne = value;

                // Reassigns the current errors to render them again in the new numbering mode.
                Errors = Errors.ToArray();
            }
        }

        private string[] errors = new string[0];

        public ErrorView(Context context) : base(context)
        {
            Init(context);
        }

        public ErrorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public ErrorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        public ErrorView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context);
        }

        public int ErrorCount => errors.Length;

        private void Init(Context context)
        {
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.errorlist, this);
            textView = view.FindViewById<TextView>(Resource.Id.errorlist_error_text);
            FontHelpers.SetRobotoLight(textView);
            Visibility = ViewStates.Gone;
        }

        public string SingleError
        {
            get => Errors == null ? null : string.Join('\n', Errors);
            // Setting null gives a one-element list holding null, which renders as empty text and
            // hides the view.
            set => Errors = new[] { value };
        }

        public IEnumerable<string> Errors
        {
            get => errors;
            set
            {
                errors = value.ToArray();

                string errorString;
                // A single error is shown bare unless ShowNumberForOne is set; otherwise lines are
                // numbered from 1. Example: ["a","b"] gives "1. a\n2. b", and an empty list gives
                // "" and hides the view.
                if (errors.Length == 1 && !ShowNumberForOne)
                {
                    errorString = value.Single();
                }
                else
                {
                    var builder = new StringBuilder();

                    for (int i = 0; i < errors.Length; i++)
                        builder.Append(string.Format("{0}{1}. {2}", i == 0 ? "" : "\n", i + 1, errors[i]));

                    errorString = builder.ToString();
                }

                textView.Text = errorString.EmptyIfNull();
                textView.Gravity = GravityFlags.CenterVertical;
                textView.SetLineSpacing(6, 1);
                Visibility = errorString.IsFilled().ToVisible();
            }
        }
    }
}
