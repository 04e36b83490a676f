/*
 * A spinner with a caption above it, inflated from a layout that holds a hint TextView and an
 * XSpinner. The caption is set once from the XML attribute at construction. The adapter, the
 * selected value, the selection position and change notifications are all forwarded to the inner
 * spinner.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{    
    public class LabeledSpinner : FrameLayout
    {
        private XSpinner spinner;
         
        public LabeledSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LabeledSpinner(Context context) : base(context)
        {
            init(context, null);
        }

        public LabeledSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context, attrs);
        }

        public LabeledSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init(context, attrs);
        }

        public LabeledSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(context, attrs);
        }

        public void SetAdapter(XSpinnerAdapter spinnerAdapter)
        {
            spinner.SetAdapter(spinnerAdapter);
        }
        
        /// <summary>
        /// Hides the base property with new so both the container and the inner spinner change
        /// together. A call through a View or FrameLayout reference reaches only the base property
        /// and leaves the spinner unchanged.
        /// </summary>
        public new bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;
                spinner.Enabled = value;
            }
        }
        
        /// <summary>
        /// Reading or setting passes straight to the inner spinner, which keeps the current
        /// selection.
        /// </summary>
        public object SelectedValue
        {
            get => spinner.SelectedValue;
            set => spinner.SelectedValue = value;
        }

        /// <summary>
        /// The caller's delegate goes straight onto the spinner's event.
        /// </summary>
        public event Action OnItemChangedAction
        {
            add => spinner.OnItemChangedAction += value;
            remove{}
        }

        private void init(Context context, IAttributeSet attributSet)
        {
            // The inflater comes from the constructor's context and attaches the inflated views
            // directly to this FrameLayout.
            var inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            inflater.Inflate(Resource.Layout.control_labeled_spinner, this, true);

            var hintTextView = FindViewById<TextView>(Resource.Id.hintTextView); 
            spinner = FindViewById<XSpinner>(Resource.Id.spinner);

            TypedArray styledAttributes = null;
            try
            {
                styledAttributes = context.ObtainStyledAttributes(attributSet, Resource.Styleable.LabeledSpinner);

                // Index 0 of the LabeledSpinner styleable is the caption. A missing attribute
                // gives null, which leaves the caption empty.
                var hint = styledAttributes.GetString(0);
                hintTextView.Text = hint;
                    
            }
            finally
            {
                styledAttributes?.Recycle();
            }
        }


        public void SetSelection(int position, bool animate)
        {
            spinner.SetSelection(position, animate);
        }
    }
}
