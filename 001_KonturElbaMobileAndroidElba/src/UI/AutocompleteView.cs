/*
 * Compound control made of an edit field and a hidden recycler list of suggestions, inflated from
 * layout. The caller supplies the list adapter and listens to text changes through OnTextChanged,
 * which forwards to the edit field. Scrolling the list hides the keyboard. SetVisible(true) shows
 * the control and fades the list in; SetVisible(false) hides the control, the field and the list.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class AutocompleteView : LinearLayout
    {
        private RecyclerView recyclerView;

        private LabeledEditText editText;

        /// <summary>
        /// The JNI constructor skips init, so the inner views stay null on this path.
        /// </summary>
        protected AutocompleteView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public AutocompleteView(Context context)
            : base(context)
        {
            this.init(context);
        }

        public AutocompleteView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.init(context, attrs);
        }

        public AutocompleteView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            this.init(context, attrs);
        }

        public AutocompleteView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.init(context, attrs);
        }

        public event Action OnTextChanged
        {
            // Handlers are attached directly to the inner edit field's event.
            add => this.editText.OnTextChanged += value;
            remove {}
        }

        public string Text => this.editText.Text;

        private void init(Context context, IAttributeSet attributSet = null)
        {
            // Inflating with this as the root adds the layout's children to this LinearLayout, so
            // the lookups below find them.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.control_autocomplete, this);
            this.recyclerView = view.FindViewById<RecyclerView>(Resource.Id.control_autocomplete_frameLayout_recyclerView);
            // Vertical layout manager without a log, so layout errors are caught and not logged.
            var layoutManager = new BaseLinearLayoutManager(context, false);
            this.recyclerView.SetLayoutManager(layoutManager);
            this.recyclerView.AddOnScrollListener(new OnScrollListenerAction(UIHelpersAndroid.HideKeyboard));
            // The list stays hidden until SetVisible(true) fades it in.
            this.recyclerView.Visibility = ViewStates.Gone;
            this.editText = view.FindViewById<LabeledEditText>(Resource.Id.control_autocomplete_editText);
        }

        public void SetAdapter(RecyclerView.Adapter adapter)
        {
            this.recyclerView.SetAdapter(adapter);
        }

        public void SetHint(string text)
        {
            this.editText.Hint = text;
        }

        public void SetText(string text)
        {
            this.editText.Text = text;
        }

        public void Focus()
        {
            this.editText.RequestFocus();
            // Puts the caret after the current text; for example, "abc" gives position 3.
            this.editText.SetSelection(this.editText.Text.Length);
        }

        public void SetVisible(bool isVisible)
        {
            if (isVisible)
            {
                this.Visibility = ViewStates.Visible;
                this.editText.Visibility = ViewStates.Visible;
                // Only the list is faded; the control and the field become visible at once.
                UIHelpersAndroid.FadeInFast(this.recyclerView);
            }
            else
            {
                this.Visibility = ViewStates.Gone;
                this.editText.Visibility = ViewStates.Gone;
                this.recyclerView.Visibility = ViewStates.Gone;
            }
        }
    }
}
