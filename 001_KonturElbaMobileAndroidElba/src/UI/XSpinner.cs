/*
 * A Spinner bound to an XSpinnerAdapter that exposes the selection as a value and raises
 * OnItemChangedAction on each item selection. Its own Enabled flag dims the view to 10% opacity
 * and swallows touches through the spinner's own touch listener.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class XSpinner : Spinner, View.IOnTouchListener
    {
        /// <summary>
        /// Set only by SetAdapter; SelectedValue uses it, so SetAdapter must be called first.
        /// </summary>
        private XSpinnerAdapter SpinnerAdapter;

        private bool enabled;
        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                UpdateEnabledState();
            }
        }

        private void UpdateEnabledState()
        {
            Clickable = enabled;
            Alpha = enabled ? 1f : 0.1f;
        }
        
        public object SelectedValue
        {
            // With no selection (-1), the first item's value is returned.
            get => SpinnerAdapter.GetValue(SelectedItemPosition == -1 ? 0 : SelectedItemPosition);
            set
            {
                // A value the adapter reports as not found (-1) selects the first item instead.
                int position = SpinnerAdapter.GetId(value);
                SetSelection(position == -1 ? 0 : position);
            }
        }

        public void SetAdapter(XSpinnerAdapter spinnerAdapter)
        {
            SpinnerAdapter = spinnerAdapter;
            Adapter = spinnerAdapter;
            // SpinnerAdapter, Adapter and the selection listener are set together here, so the
            // adapter should be set through this method.
            OnItemSelectedListener = new AdapterViewOnItemSelectedListener(spinnerAdapter, _ => OnItemChangedAction());
        }

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event Action OnItemChangedAction = () => { };

        public XSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }
        
        public XSpinner(Context context) : base(context)
        {
            Init();
        }

        public XSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }
        
        public XSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }
        
        public XSpinner(Context context, IAttributeSet attrs, int defStyleAttr, [GeneratedEnum] SpinnerMode mode) :
            base(context, attrs, defStyleAttr, mode)
        {
            Init();
        }

        public XSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, [GeneratedEnum] SpinnerMode mode) :
            base(context, attrs, defStyleAttr, defStyleRes, mode)
        {
            Init();
        }

        public XSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, [GeneratedEnum] SpinnerMode mode, Resources.Theme popupTheme) :
            base(context, attrs, defStyleAttr, defStyleRes, mode, popupTheme)
        {
            Init();
        }

        public XSpinner(Context context, [GeneratedEnum] SpinnerMode mode) : base(context, mode)
        {
            Init();
        }

        /// <summary>
        /// Every constructor calls this, so the control starts enabled, fully opaque and listening
        /// to its own touches.
        /// </summary>
        private void Init()
        {
            enabled = true;
            SetOnTouchListener(this);
            UpdateEnabledState();
        }

        public bool OnTouch(View v, MotionEvent e)
        {    
            // While disabled, returning true consumes the touch so the spinner does not open;
            // while enabled, false lets normal handling proceed.
            return !enabled;
        }
    }
}
