// Stand-in for Android.Views.View (Mono.Android): a view that keeps its state and raises its events when acted on; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
		public const int NoId = -1;

		static int nextGeneratedId = 1;

		readonly Context context;
		ViewStates visibility = ViewStates.Visible;
		bool enabled = true;
		bool clickable;
		bool longClickable;
		bool focusable;
		bool focusableInTouchMode;
		bool focused;
		bool selected;
		Java.Lang.Object tag;
		ViewGroup.LayoutParams layoutParameters;
		Drawable background;
		Drawable foreground;
		IOnClickListener onClickListener;
		IOnLongClickListener onLongClickListener;
		IOnTouchListener onTouchListener;
		IOnFocusChangeListener onFocusChangeListener;
		IOnCreateContextMenuListener onCreateContextMenuListener;
		List<IOnLayoutChangeListener> layoutChangeListeners;
		ViewTreeObserver ownTreeObserver;
		int left, top, right, bottom;
		int measuredWidth, measuredHeight;
		int paddingLeft, paddingTop, paddingRight, paddingBottom;
		int minimumWidth, minimumHeight;
		int scrollX, scrollY;
		Android.Views.Animations.Animation animation;
		ViewPropertyAnimator animator;
		Rect clipBounds;

		internal IViewParent parent;
		internal Window window;

		public View(Context context) : this(context, null, 0, 0)
		{
		}

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		{
			this.context = context;
			if (attrs != null)
				ApplyViewAttributes(attrs);
		}

		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			context = Android.App.Application.Context;
		}

		void ApplyViewAttributes(IAttributeSet attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("id", out value))
				Id = AttributeValues.ResolveId(context, value);
			if (values.TryGetValue("visibility", out value))
				visibility = AttributeValues.ParseVisibility(value);
			if (values.TryGetValue("enabled", out value))
				enabled = AttributeValues.ParseBoolean(value, true);
			if (values.TryGetValue("clickable", out value))
				clickable = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("longClickable", out value))
				longClickable = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("focusable", out value))
				focusable = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("focusableInTouchMode", out value))
				focusableInTouchMode = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("tag", out value))
				tag = new Java.Lang.String(AttributeValues.ResolveString(context, value));
			if (values.TryGetValue("alpha", out value))
				Alpha = AttributeValues.ParseFloat(value, 1);
			if (values.TryGetValue("minHeight", out value))
				minimumHeight = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("minWidth", out value))
				minimumWidth = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("padding", out value))
				paddingLeft = paddingTop = paddingRight = paddingBottom = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("paddingLeft", out value) || values.TryGetValue("paddingStart", out value))
				paddingLeft = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("paddingRight", out value) || values.TryGetValue("paddingEnd", out value))
				paddingRight = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("paddingTop", out value))
				paddingTop = AttributeValues.ParseDimension(context, value);
			if (values.TryGetValue("paddingBottom", out value))
				paddingBottom = AttributeValues.ParseDimension(context, value);
		}

		public Context Context
		{
			get { return context; }
		}

		public virtual Resources Resources
		{
			get { return context != null ? context.Resources : Android.Content.Res.Resources.System; }
		}

		public virtual int Id { get; set; } = NoId;

		public static int GenerateViewId()
		{
			// Each call gives the counter's next value with 0x01000000 set, starting at
			// 0x01000002, and never wraps. Android's generateViewId counts from 1 and wraps back
			// to 1 after 0x00FFFFFF.
			return System.Threading.Interlocked.Increment(ref nextGeneratedId) | 0x01000000;
		}

		// --- state ---

		public virtual ViewStates Visibility
		{
			get { return visibility; }
			set
			{
				if (visibility == value)
					return;
				visibility = value;
				RequestLayout();
			}
		}

		public virtual bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public virtual bool Clickable
		{
			get { return clickable; }
			set { clickable = value; }
		}

		public virtual bool LongClickable
		{
			get { return longClickable; }
			set { longClickable = value; }
		}

		public virtual bool Focusable
		{
			get { return focusable; }
			set
			{
				focusable = value;
				// A view that is focused stays focused when focusable is turned off here, whereas
				// Android clears its focus.
				if (!value)
					focusableInTouchMode = false;
			}
		}

		public virtual bool FocusableInTouchMode
		{
			get { return focusableInTouchMode; }
			set
			{
				focusableInTouchMode = value;
				if (value)
					focusable = true;
			}
		}

		public virtual bool IsFocused
		{
			get { return focused; }
		}

		public virtual bool HasFocus
		{
			get { return focused; }
		}

		public virtual bool Selected
		{
			get { return selected; }
			set { selected = value; }
		}

		public virtual Java.Lang.Object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public virtual ViewGroup.LayoutParams LayoutParameters
		{
			get { return layoutParameters; }
			set
			{
				layoutParameters = value;
				RequestLayout();
			}
		}

		public IViewParent Parent
		{
			get { return parent; }
		}

		public View RootView
		{
			get
			{
				View view = this;
				while (view.parent is View)
					view = (View)view.parent;
				return view;
			}
		}

		public virtual float Alpha { get; set; } = 1;

		public virtual float TranslationX { get; set; }

		public virtual float TranslationY { get; set; }

		public virtual float ScaleX { get; set; } = 1;

		public virtual float ScaleY { get; set; } = 1;

		public virtual StatusBarVisibility SystemUiVisibility { get; set; }

		public virtual bool ClipToOutline { get; set; }

		public virtual Rect ClipBounds
		{
			get { return clipBounds == null ? null : new Rect(clipBounds); }
			set { clipBounds = value == null ? null : new Rect(value); }
		}

		public virtual bool NestedScrollingEnabled { get; set; }

		public string[] AutofillHints { get; private set; } = new string[0];

		public void SetAutofillHints(params string[] autofillHints)
		{
			AutofillHints = autofillHints ?? new string[0];
		}

		// --- geometry (kept, not computed from drawing) ---

		public int Left
		{
			get { return left; }
			set { left = value; }
		}

		public int Top
		{
			get { return top; }
			set { top = value; }
		}

		public int Right
		{
			get { return right; }
			set { right = value; }
		}

		public int Bottom
		{
			get { return bottom; }
			set { bottom = value; }
		}

		public int Width
		{
			get { return right - left; }
		}

		public int Height
		{
			get { return bottom - top; }
		}

		public int MeasuredWidth
		{
			get { return measuredWidth; }
		}

		public int MeasuredHeight
		{
			get { return measuredHeight; }
		}

		public virtual float GetX()
		{
			return left + TranslationX;
		}

		public virtual float GetY()
		{
			return top + TranslationY;
		}

		public int PaddingLeft
		{
			get { return paddingLeft; }
		}

		public int PaddingTop
		{
			get { return paddingTop; }
		}

		public int PaddingRight
		{
			get { return paddingRight; }
		}

		public int PaddingBottom
		{
			get { return paddingBottom; }
		}

		public virtual void SetPadding(int left, int top, int right, int bottom)
		{
			paddingLeft = left;
			paddingTop = top;
			paddingRight = right;
			paddingBottom = bottom;
			RequestLayout();
		}

		public int MinimumHeight
		{
			get { return minimumHeight; }
		}

		public virtual void SetMinimumHeight(int minHeight)
		{
			// No layout is requested here, whereas Android's setMinimumHeight calls requestLayout.
			// A view already measured keeps its old size until something else requests layout.
			minimumHeight = minHeight;
		}

		protected virtual int SuggestedMinimumHeight
		{
			get { return minimumHeight; }
		}

		protected virtual int SuggestedMinimumWidth
		{
			get { return minimumWidth; }
		}

		public int ScrollX
		{
			get { return scrollX; }
			set { ScrollTo(value, scrollY); }
		}

		public int ScrollY
		{
			get { return scrollY; }
			set { ScrollTo(scrollX, value); }
		}

		public virtual void ScrollTo(int x, int y)
		{
			if (x == scrollX && y == scrollY)
				return;
			int oldX = scrollX, oldY = scrollY;
			scrollX = x;
			scrollY = y;
			OnScrollChanged(x, y, oldX, oldY);
			// The event fires even when an override of OnScrollChanged does not call the base. On
			// Android the listener is called from inside View.onScrollChanged, so such an override
			// silences it.
			ScrollChange?.Invoke(this, new ScrollChangeEventArgs(x, y, oldX, oldY));
			ViewTreeObserver.DispatchOnScrollChanged();
		}

		public virtual void ScrollBy(int x, int y)
		{
			ScrollTo(scrollX + x, scrollY + y);
		}

		protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
		}

		public virtual bool CanScrollVertically(int direction)
		{
			return false;
		}

		public virtual bool CanScrollHorizontally(int direction)
		{
			return false;
		}

		public virtual bool GetGlobalVisibleRect(Rect r)
		{
			int[] location = new int[2];
			GetLocationInWindow(location);
			if (r != null)
				r.Set(location[0], location[1], location[0] + Width, location[1] + Height);
			return IsShown && Width > 0 && Height > 0;
		}

		public virtual void GetLocationInWindow(int[] location)
		{
			float x = 0, y = 0;
			View view = this;
			while (view != null)
			{
				x += view.GetX() - (view == this ? 0 : view.scrollX);
				y += view.GetY() - (view == this ? 0 : view.scrollY);
				view = view.parent as View;
			}
			location[0] = (int)x;
			location[1] = (int)y;
		}

		public virtual void GetLocationOnScreen(int[] location)
		{
			// This gives the same result as GetLocationInWindow. Android adds the window's own
			// position on screen, so the two differ there for a window that does not start at the
			// screen's top left.
			GetLocationInWindow(location);
		}

		// --- drawing state (kept; nothing is drawn) ---

		public virtual Drawable Background
		{
			get { return background; }
			set { background = value; }
		}

		public virtual Drawable Foreground
		{
			get { return foreground; }
			set { foreground = value; }
		}

		public virtual void SetBackgroundColor(Color color)
		{
			background = new ColorDrawable(color);
		}

		public virtual void SetBackgroundResource(int resid)
		{
			background = resid == 0 ? null : Resources.GetDrawable(resid);
		}

		public virtual void SetBackgroundDrawable(Drawable background)
		{
			this.background = background;
		}

		public virtual void Invalidate()
		{
		}

		public virtual void Draw(Canvas canvas)
		{
			OnDraw(canvas);
			DispatchDraw(canvas);
		}

		protected virtual void OnDraw(Canvas canvas)
		{
		}

		protected virtual void DispatchDraw(Canvas canvas)
		{
		}

		// Marks the view for layout; at the root of a window this schedules the window's next layout pass.
		public virtual void RequestLayout()
		{
			if (parent != null)
				parent.RequestLayout();
			else
				window?.ScheduleTraversal();
		}

		public void Measure(int widthMeasureSpec, int heightMeasureSpec)
		{
			OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension(GetDefaultSize(SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize(SuggestedMinimumHeight, heightMeasureSpec));
		}

		internal void SetMeasuredDimensionInternal(int measuredWidth, int measuredHeight)
		{
			SetMeasuredDimension(measuredWidth, measuredHeight);
		}

		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
		{
			this.measuredWidth = measuredWidth;
			this.measuredHeight = measuredHeight;
		}

		public static int GetDefaultSize(int size, int measureSpec)
		{
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.AtMost:
				case MeasureSpecMode.Exactly:
					return MeasureSpec.GetSize(measureSpec);
				default:
					return size;
			}
		}

		public static int ResolveSize(int size, int measureSpec)
		{
			int specSize = MeasureSpec.GetSize(measureSpec);
			switch (MeasureSpec.GetMode(measureSpec))
			{
				case MeasureSpecMode.AtMost:
					return Math.Min(size, specSize);
				case MeasureSpecMode.Exactly:
					return specSize;
				default:
					return size;
			}
		}

		public virtual void Layout(int l, int t, int r, int b)
		{
			int oldL = left, oldT = top, oldR = right, oldB = bottom;
			bool changed = l != oldL || t != oldT || r != oldR || b != oldB;
			left = l;
			top = t;
			right = r;
			bottom = b;
			if (changed && (r - l != oldR - oldL || b - t != oldB - oldT))
				OnSizeChanged(r - l, b - t, oldR - oldL, oldB - oldT);
			OnLayout(changed, l, t, r, b);
			if (changed && layoutChangeListeners != null)
				foreach (var listener in layoutChangeListeners.ToArray())
					listener.OnLayoutChange(this, l, t, r, b, oldL, oldT, oldR, oldB);
		}

		protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
		}

		public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener)
		{
			if (layoutChangeListeners == null)
				layoutChangeListeners = new List<IOnLayoutChangeListener>();
			layoutChangeListeners.Add(listener);
		}

		// --- tree ---

		public View FindViewById(int id)
		{
			if (id == NoId)
				return null;
			return FindViewTraversal(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		internal virtual View FindViewTraversal(int id)
		{
			return Id == id ? this : null;
		}

		// The views of this subtree that react to touch (clickable or long-clickable ones), in tree order.
		public virtual IList<View> Touchables
		{
			get
			{
				var result = new List<View>();
				AddTouchables(result);
				return result;
			}
		}

		internal void AddTouchables(List<View> views)
		{
			if (visibility != ViewStates.Visible)
				return;
			if ((clickable || longClickable) && enabled)
				views.Add(this);
			foreach (var child in ChildrenForDispatch())
				child.AddTouchables(views);
		}

		public bool IsShown
		{
			get
			{
				View view = this;
				while (true)
				{
					if (view.visibility != ViewStates.Visible)
						return false;
					var next = view.parent as View;
					if (next == null)
						return view.window != null || view.parent != null;
					view = next;
				}
			}
		}

		public bool IsAttachedToWindow
		{
			get { return RootView.window != null; }
		}

		public IBinder WindowToken
		{
			get
			{
				var root = RootView;
				return root.window != null ? root.window.Token : null;
			}
		}

		public ViewTreeObserver ViewTreeObserver
		{
			get
			{
				var root = RootView;
				if (root.ownTreeObserver == null)
					root.ownTreeObserver = new ViewTreeObserver();
				return root.ownTreeObserver;
			}
		}

		internal void MergeTreeObserverInto(View newRoot)
		{
			if (ownTreeObserver == null || newRoot == this)
				return;
			newRoot.ViewTreeObserver.Merge(ownTreeObserver);
			ownTreeObserver = null;
		}

		internal void DispatchAttachedToWindow()
		{
			OnAttachedToWindow();
			foreach (var child in ChildrenForDispatch())
				child.DispatchAttachedToWindow();
		}

		internal void DispatchDetachedFromWindow()
		{
			foreach (var child in ChildrenForDispatch())
				child.DispatchDetachedFromWindow();
			OnDetachedFromWindow();
		}

		internal virtual IEnumerable<View> ChildrenForDispatch()
		{
			yield break;
		}

		protected virtual void OnAttachedToWindow()
		{
		}

		protected virtual void OnDetachedFromWindow()
		{
		}

		public static View Inflate(Context context, int resource, ViewGroup root)
		{
			return LayoutInflater.From(context).Inflate(resource, root);
		}

		// --- focus ---

		public bool RequestFocus()
		{
			return RequestFocus(FocusSearchDirection.Down, null);
		}

		public virtual bool RequestFocus(FocusSearchDirection direction, Rect previouslyFocusedRect)
		{
			// A disabled view can still take the focus here, and an invisible ancestor does not
			// stop it. On Android, requestFocus returns false in both cases.
			if (!focusable || visibility != ViewStates.Visible)
				return false;
			if (focused)
				return true;
			var root = RootView;
			var previous = root.FindFocus();
			if (previous != null && previous != this)
				previous.ChangeFocus(false);
			ChangeFocus(true);
			return true;
		}

		public virtual void ClearFocus()
		{
			if (focused)
				ChangeFocus(false);
		}

		internal void ChangeFocus(bool gainFocus)
		{
			focused = gainFocus;
			onFocusChangeListener?.OnFocusChange(this, gainFocus);
		}

		public virtual View FindFocus()
		{
			return focused ? this : null;
		}

		// --- clicks and touches ---

		public virtual void SetOnClickListener(IOnClickListener l)
		{
			if (!clickable)
				clickable = true;
			onClickListener = l;
		}

		public virtual void SetOnLongClickListener(IOnLongClickListener l)
		{
			if (!longClickable)
				longClickable = true;
			onLongClickListener = l;
		}

		public virtual void SetOnTouchListener(IOnTouchListener l)
		{
			onTouchListener = l;
		}

		public virtual void SetOnCreateContextMenuListener(IOnCreateContextMenuListener l)
		{
			if (!longClickable)
				longClickable = true;
			onCreateContextMenuListener = l;
		}

		// The C# events stand on the listener slots, as Xamarin's do: adding a handler installs one listener
		// that calls every handler; setting another listener later replaces it.
		ClickRelay clickRelay;
		LongClickRelay longClickRelay;
		TouchRelay touchRelay;
		FocusRelay focusRelay;

		public event EventHandler Click
		{
			add
			{
				if (clickRelay == null || onClickListener != clickRelay)
				{
					clickRelay = new ClickRelay(this);
					SetOnClickListener(clickRelay);
				}
				clickRelay.Handler += value;
			}
			remove
			{
				if (clickRelay != null)
					clickRelay.Handler -= value;
			}
		}

		public event EventHandler<LongClickEventArgs> LongClick
		{
			add
			{
				if (longClickRelay == null || onLongClickListener != longClickRelay)
				{
					longClickRelay = new LongClickRelay(this);
					SetOnLongClickListener(longClickRelay);
				}
				longClickRelay.Handler += value;
			}
			remove
			{
				if (longClickRelay != null)
					longClickRelay.Handler -= value;
			}
		}

		public event EventHandler<TouchEventArgs> Touch
		{
			add
			{
				if (touchRelay == null || onTouchListener != touchRelay)
				{
					touchRelay = new TouchRelay(this);
					SetOnTouchListener(touchRelay);
				}
				touchRelay.Handler += value;
			}
			remove
			{
				if (touchRelay != null)
					touchRelay.Handler -= value;
			}
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange
		{
			add
			{
				if (focusRelay == null || onFocusChangeListener != focusRelay)
				{
					focusRelay = new FocusRelay(this);
					onFocusChangeListener = focusRelay;
				}
				focusRelay.Handler += value;
			}
			remove
			{
				if (focusRelay != null)
					focusRelay.Handler -= value;
			}
		}

		public event EventHandler<ScrollChangeEventArgs> ScrollChange;

		sealed class ClickRelay : Java.Lang.Object, IOnClickListener
		{
			readonly object sender;
			public EventHandler Handler;

			public ClickRelay(object sender)
			{
				this.sender = sender;
			}

			public void OnClick(View v)
			{
				Handler?.Invoke(sender, EventArgs.Empty);
			}
		}

		sealed class LongClickRelay : Java.Lang.Object, IOnLongClickListener
		{
			readonly object sender;
			public EventHandler<LongClickEventArgs> Handler;

			public LongClickRelay(object sender)
			{
				this.sender = sender;
			}

			public bool OnLongClick(View v)
			{
				var handler = Handler;
				if (handler == null)
					return false;
				var args = new LongClickEventArgs(true);
				handler(sender, args);
				return args.Handled;
			}
		}

		sealed class TouchRelay : Java.Lang.Object, IOnTouchListener
		{
			readonly object sender;
			public EventHandler<TouchEventArgs> Handler;

			public TouchRelay(object sender)
			{
				this.sender = sender;
			}

			public bool OnTouch(View v, MotionEvent e)
			{
				var handler = Handler;
				if (handler == null)
					return false;
				var args = new TouchEventArgs(true, e);
				handler(sender, args);
				return args.Handled;
			}
		}

		sealed class FocusRelay : Java.Lang.Object, IOnFocusChangeListener
		{
			readonly object sender;
			public EventHandler<FocusChangeEventArgs> Handler;

			public FocusRelay(object sender)
			{
				this.sender = sender;
			}

			public void OnFocusChange(View v, bool hasFocus)
			{
				Handler?.Invoke(sender, new FocusChangeEventArgs(hasFocus));
			}
		}

		public virtual bool PerformClick()
		{
			if (onClickListener == null)
				return false;
			onClickListener.OnClick(this);
			return true;
		}

		public virtual bool PerformLongClick()
		{
			bool handled = false;
			if (onLongClickListener != null)
				handled = onLongClickListener.OnLongClick(this);
			if (!handled)
				handled = ShowContextMenu();
			return handled;
		}

		public virtual bool ShowContextMenu()
		{
			if (!HasContextMenuListener())
				return false;
			var menu = new ContextMenuBuilder(context);
			CreateContextMenu(menu);
			if (menu.Size() == 0)
				return false;
			// Shown until an item is picked or back is pressed; a picked item goes to the activity, as on a phone.
			menu.ItemSelected = item => (context as Android.App.Activity)?.OnContextItemSelected(item) == true;
			ContextMenuBuilder.Shown = menu;
			return true;
		}

		public void CreateContextMenu(IContextMenu menu)
		{
			OnCreateContextMenu(menu);
			// The menu info passed is always null. Android passes getContextMenuInfo(), which list
			// views fill with the pressed row, so listeners that read it get nothing here.
			onCreateContextMenuListener?.OnCreateContextMenu(menu, this, null);
			(parent as View)?.CreateContextMenu(menu);
		}

		bool HasContextMenuListener()
		{
			for (View view = this; view != null; view = view.parent as View)
				if (view.onCreateContextMenuListener != null)
					return true;
			return false;
		}

		protected virtual void OnCreateContextMenu(IContextMenu menu)
		{
		}

		public virtual bool DispatchTouchEvent(MotionEvent e)
		{
			// A disabled clickable view returns true here without calling OnTouchEvent, so an
			// override never sees the event. Android still passes the event to onTouchEvent, which
			// then consumes it.
			if (!enabled && clickable)
				return true;
			if (enabled && onTouchListener != null && onTouchListener.OnTouch(this, e))
				return true;
			return OnTouchEvent(e);
		}

		long pressedAt = -1;

		// A press and release: a long press (held past the long-press timeout) long-clicks; a short one takes the focus
		// when the view wants it in touch mode, and clicks otherwise.
		public virtual bool OnTouchEvent(MotionEvent e)
		{
			if (!enabled)
				return clickable || longClickable;
			if (!clickable && !longClickable)
				return false;
			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:
					pressedAt = e.EventTime;
					break;
				case MotionEventActions.Up:
					if (pressedAt < 0)
						break;
					// The long press is decided only on release here, while Android fires it on a
					// timer while the finger is still down. For example, Down at EventTime 100 and
					// Up at 100 + LongPressTimeout long-clicks, while Up one millisecond sooner
					// clicks. A long click that returns false also falls through to a click.
					bool longPress = longClickable && e.EventTime - pressedAt >= ViewConfiguration.LongPressTimeout;
					pressedAt = -1;
					if (longPress && PerformLongClick())
						break;
					bool focusTaken = false;
					if (focusable && focusableInTouchMode && !focused)
						focusTaken = RequestFocus();
					if (!focusTaken)
						PerformClick();
					break;
				case MotionEventActions.Cancel:
					pressedAt = -1;
					break;
			}
			return true;
		}

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		// --- animation ---

		public virtual void StartAnimation(Android.Views.Animations.Animation animation)
		{
			this.animation = animation;
			if (animation != null)
				animation.RunOn(this);
		}

		public virtual void ClearAnimation()
		{
			if (animation != null)
				animation.Cancel();
			animation = null;
		}

		public Android.Views.Animations.Animation Animation
		{
			get { return animation; }
			set { animation = value; }
		}

		public ViewPropertyAnimator Animate()
		{
			if (animator == null)
				animator = new ViewPropertyAnimator(this);
			return animator;
		}

		// --- the UI thread ---

		public bool Post(Action action)
		{
			return new Handler(Looper.MainLooper).Post(action);
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			return new Handler(Looper.MainLooper).PostDelayed(action, delayMillis);
		}

		public override string ToString()
		{
			return GetType().FullName + "{" + Id + "}";
		}

		// --- nested types ---

		public static class MeasureSpec
		{
			const int ModeMask = unchecked((int)0xC0000000);

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int)mode & ModeMask);
			}

			public static MeasureSpecMode GetMode(int measureSpec)
			{
				return (MeasureSpecMode)(measureSpec & ModeMask);
			}

			public static int GetSize(int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}
		}

		public interface IOnClickListener : IJavaObject
		{
			void OnClick(View v);
		}

		public interface IOnLongClickListener : IJavaObject
		{
			bool OnLongClick(View v);
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public interface IOnFocusChangeListener : IJavaObject
		{
			void OnFocusChange(View v, bool hasFocus);
		}

		public interface IOnLayoutChangeListener : IJavaObject
		{
			void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
		}

		public interface IOnCreateContextMenuListener : IJavaObject
		{
			void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo);
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }

			public MotionEvent Event { get; }
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs(bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}

		public class ScrollChangeEventArgs : EventArgs
		{
			public ScrollChangeEventArgs(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
			{
				ScrollX = scrollX;
				ScrollY = scrollY;
				OldScrollX = oldScrollX;
				OldScrollY = oldScrollY;
			}

			public int ScrollX { get; }

			public int ScrollY { get; }

			public int OldScrollX { get; }

			public int OldScrollY { get; }
		}
	}
}
