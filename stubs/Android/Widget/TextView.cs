// Stand-in for Android.Widget.TextView (Mono.Android): keeps its text, hint, error, colours and input settings; setting or typing text runs the filters and tells the watchers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
	public class TextView : View, ITextChangeObserver
	{
		static readonly ISpanned emptySpanned = new SpannableString("");

		ICharSequence text = new Java.Lang.String("");
		ICharSequence hint;
		ICharSequence error;
		ColorStateList textColors = ColorStateList.ValueOf(Color.Black);
		ColorStateList hintTextColors;
		float textSize;
		Typeface typeface;
		GravityFlags gravity = GravityFlags.Top | GravityFlags.Start;
		TextUtils.TruncateAt ellipsize;
		int maxLines = int.MaxValue;
		int minLines;
		bool singleLine;
		float lineSpacingExtra;
		float lineSpacingMultiplier = 1;
		IMovementMethod movementMethod;
		InputTypes inputType = InputTypes.Null;
		ImeAction imeOptions = ImeAction.Unspecified;
		IKeyListener keyListener;
		IInputFilter[] filters = new IInputFilter[0];
		readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
		IOnEditorActionListener editorActionListener;
		int selectionStart;
		int selectionEnd;
		bool textIsSelectable;
		bool allCaps;
		readonly Drawable[] compoundDrawables = new Drawable[4];
		int compoundDrawablePadding;

		public TextView(Context context) : this(context, null)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			textSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Resources.DisplayMetrics);
			ApplyTextAttributes(attrs);
		}

		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			textSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, 14, Resources.DisplayMetrics);
			if (DefaultEditable)
				SetText(text, BufferType.Editable);
		}

		void ApplyTextAttributes(IAttributeSet attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("maxLength", out value))
				filters = new IInputFilter[] { new InputFilterLengthFilter(AttributeValues.ParseInt(value, int.MaxValue)) };
			if (values.TryGetValue("digits", out value))
				keyListener = DigitsKeyListener.GetInstance(AttributeValues.ResolveString(Context, value));
			if (values.TryGetValue("inputType", out value))
				inputType = ParseInputType(value);
			if (values.TryGetValue("imeOptions", out value))
				imeOptions = ParseImeOptions(value);
			if (values.TryGetValue("textSize", out value))
				textSize = AttributeValues.ParseDimensionFloat(Context, value);
			if (values.TryGetValue("textColor", out value))
				textColors = ColorStateList.ValueOf(AttributeValues.ParseColor(Context, value, Color.Black));
			if (values.TryGetValue("textColorHint", out value))
				hintTextColors = ColorStateList.ValueOf(AttributeValues.ParseColor(Context, value, Color.Gray));
			if (values.TryGetValue("gravity", out value))
				gravity = AttributeValues.ParseGravity(value, gravity);
			if (values.TryGetValue("maxLines", out value))
				maxLines = AttributeValues.ParseInt(value, int.MaxValue);
			if (values.TryGetValue("lines", out value))
				maxLines = minLines = AttributeValues.ParseInt(value, int.MaxValue);
			if (values.TryGetValue("singleLine", out value))
				singleLine = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("textAllCaps", out value))
				allCaps = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("textIsSelectable", out value))
				textIsSelectable = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("ellipsize", out value))
			{
				switch (value)
				{
					case "start": ellipsize = TextUtils.TruncateAt.Start; break;
					case "middle": ellipsize = TextUtils.TruncateAt.Middle; break;
					case "end": ellipsize = TextUtils.TruncateAt.End; break;
					case "marquee": ellipsize = TextUtils.TruncateAt.Marquee; break;
				}
			}
			if (values.TryGetValue("textStyle", out value))
			{
				var style = TypefaceStyle.Normal;
				if (value.Contains("bold"))
					style |= TypefaceStyle.Bold;
				if (value.Contains("italic"))
					style |= TypefaceStyle.Italic;
				typeface = Typeface.Create(typeface, style);
			}
			// A fontFamily given as a resource reference is skipped and no font is loaded, unlike
			// Android, which resolves font resources.
			if (values.TryGetValue("fontFamily", out value) && !AttributeValues.IsReference(value))
				typeface = Typeface.Create(value, typeface == null ? TypefaceStyle.Normal : typeface.Style);
			if (values.TryGetValue("hint", out value))
				hint = new Java.Lang.String(AttributeValues.ResolveString(Context, value));
			string initial = values.TryGetValue("text", out value) ? AttributeValues.ResolveString(Context, value) : "";
			SetText(new Java.Lang.String(initial), DefaultEditable ? BufferType.Editable : BufferType.Normal);
		}

		static InputTypes ParseInputType(string value)
		{
			InputTypes result = InputTypes.Null;
			// Names not in this switch add no bits, e.g. "textAutoComplete" alone gives Null,
			// while Android knows every inputType name.
			foreach (var part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "text": result |= InputTypes.ClassText; break;
					case "textCapCharacters": result |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
					case "textCapWords": result |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
					case "textCapSentences": result |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
					case "textMultiLine": result |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
					case "textNoSuggestions": result |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
					case "textUri": result |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
					case "textEmailAddress": result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
					case "textPersonName": result |= InputTypes.ClassText | InputTypes.TextVariationPersonName; break;
					case "textPassword": result |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
					case "textVisiblePassword": result |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
					case "number": result |= InputTypes.ClassNumber; break;
					case "numberSigned": result |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
					case "numberDecimal": result |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
					case "numberPassword": result |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
					case "phone": result |= InputTypes.ClassPhone; break;
					case "datetime": result |= InputTypes.ClassDatetime; break;
					case "date": result |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate; break;
					case "time": result |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationTime; break;
				}
			}
			return result;
		}

		static ImeAction ParseImeOptions(string value)
		{
			// Only the part before the first "|" counts: "actionDone|flagNoExtractUi" gives Done,
			// but "flagNoExtractUi|actionDone" gives Unspecified, and flags are dropped; Android
			// reads every part.
			switch (value.Split('|')[0].Trim())
			{
				case "actionGo": return ImeAction.Go;
				case "actionSearch": return ImeAction.Search;
				case "actionSend": return ImeAction.Send;
				case "actionNext": return ImeAction.Next;
				case "actionDone": return ImeAction.Done;
				case "actionPrevious": return ImeAction.Previous;
				case "actionNone": return ImeAction.None;
				default: return ImeAction.Unspecified;
			}
		}

		protected virtual bool DefaultEditable
		{
			get { return false; }
		}

		bool IsEditable
		{
			get { return DefaultEditable || keyListener != null; }
		}

		// --- text ---

		public string Text
		{
			get { return text == null ? "" : text.ToString(); }
			set { SetText(new Java.Lang.String(value ?? ""), BufferType.Normal); }
		}

		public ICharSequence TextFormatted
		{
			get { return text; }
			set { SetText(value, BufferType.Normal); }
		}

		// The filters see the new text against an empty destination, then the watchers hear of the swap.
		public void SetText(ICharSequence text, BufferType type)
		{
			if (text == null)
				text = new Java.Lang.String("");
			foreach (var filter in filters)
			{
				var filtered = filter.FilterFormatted(text, 0, text.Length(), emptySpanned, 0, 0);
				if (filtered != null)
					text = filtered;
			}
			// Upper-cases the stored text itself, so Text and the watchers see "ABC" for "abc";
			// Android keeps the text as given and only shows it in capitals.
			if (allCaps)
				text = new Java.Lang.String(text.ToString().ToUpperInvariant());
			int oldLength = this.text == null ? 0 : this.text.Length();
			var oldEditable = this.text as SpannableStringBuilder;
			SendBeforeTextChanged(this.text ?? new Java.Lang.String(""), 0, oldLength, text.Length());
			if (oldEditable != null)
				oldEditable.Observer = null;
			if (type == BufferType.Editable || IsEditable || watchers.Count > 0)
			{
				var editable = new SpannableStringBuilder(text);
				editable.SetFilters(filters);
				if (type == BufferType.Editable || IsEditable)
					editable.Observer = this;
				this.text = editable;
			}
			else if (type == BufferType.Spannable && !(text is ISpannable))
				this.text = new SpannableString(text);
			else
				this.text = text;
			selectionStart = selectionEnd = IsEditable ? 0 : -1;
			SendOnTextChanged(this.text, 0, oldLength, this.text.Length());
			OnTextChanged(this.text, 0, oldLength, this.text.Length());
			SendAfterTextChanged(this.text as IEditable ?? new SpannableStringBuilder(this.text));
			RequestLayout();
		}

		protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
		{
		}

		void SendBeforeTextChanged(ICharSequence s, int start, int count, int after)
		{
			foreach (var watcher in watchers.ToArray())
				watcher.BeforeTextChanged(s, start, count, after);
		}

		void SendOnTextChanged(ICharSequence s, int start, int before, int count)
		{
			foreach (var watcher in watchers.ToArray())
				watcher.OnTextChanged(s, start, before, count);
		}

		void SendAfterTextChanged(IEditable s)
		{
			foreach (var watcher in watchers.ToArray())
				watcher.AfterTextChanged(s);
		}

		void ITextChangeObserver.BeforeTextChanged(ICharSequence s, int start, int count, int after)
		{
			SendBeforeTextChanged(s, start, count, after);
		}

		void ITextChangeObserver.OnTextChanged(ICharSequence s, int start, int before, int count)
		{
			selectionStart = selectionEnd = start + count;
			SendOnTextChanged(s, start, before, count);
			OnTextChanged(s, start, before, count);
		}

		void ITextChangeObserver.AfterTextChanged(IEditable s)
		{
			SendAfterTextChanged(s);
		}

		public void AddTextChangedListener(ITextWatcher watcher)
		{
			watchers.Add(watcher);
		}

		// The text events share one watcher, added when the first handler comes, as Xamarin's do.
		TextWatcherRelay watcherRelay;

		TextWatcherRelay Relay
		{
			get
			{
				if (watcherRelay == null)
				{
					watcherRelay = new TextWatcherRelay(this);
					AddTextChangedListener(watcherRelay);
				}
				return watcherRelay;
			}
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			add { Relay.Changed += value; }
			remove { Relay.Changed -= value; }
		}

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged
		{
			add { Relay.After += value; }
			remove { Relay.After -= value; }
		}

		sealed class TextWatcherRelay : Java.Lang.Object, ITextWatcher
		{
			readonly object sender;
			public EventHandler<TextChangedEventArgs> Changed;
			public EventHandler<AfterTextChangedEventArgs> After;

			public TextWatcherRelay(object sender)
			{
				this.sender = sender;
			}

			public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
			{
			}

			public void OnTextChanged(ICharSequence s, int start, int before, int count)
			{
				Changed?.Invoke(sender, new TextChangedEventArgs(s.ToString(), start, before, count));
			}

			public void AfterTextChanged(IEditable s)
			{
				After?.Invoke(sender, new AfterTextChangedEventArgs(s));
			}
		}

		public int Length()
		{
			return text == null ? 0 : text.Length();
		}

		// --- hint and error ---

		public string Hint
		{
			get { return hint == null ? null : hint.ToString(); }
			set { hint = value == null ? null : new Java.Lang.String(value); }
		}

		public ICharSequence HintFormatted
		{
			get { return hint; }
			set { hint = value; }
		}

		public string Error
		{
			get { return error == null ? null : error.ToString(); }
			set { SetError(value, null); }
		}

		public void SetError(string error, Drawable icon)
		{
			// Only the message is kept: the icon is ignored and no error popup is shown, unlike
			// Android.
			this.error = error == null ? null : new Java.Lang.String(error);
		}

		// --- appearance ---

		public virtual void SetTextColor(Color color)
		{
			textColors = ColorStateList.ValueOf(color);
		}

		public void SetTextColor(ColorStateList colors)
		{
			textColors = colors ?? throw new ArgumentNullException(nameof(colors));
		}

		public int CurrentTextColor
		{
			get { return textColors.DefaultColor; }
		}

		public void SetHintTextColor(Color color)
		{
			hintTextColors = ColorStateList.ValueOf(color);
		}

		// The size in pixels.
		public float TextSize
		{
			get { return textSize; }
			set { SetTextSize(ComplexUnitType.Sp, value); }
		}

		public void SetTextSize(ComplexUnitType unit, float size)
		{
			textSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);
			RequestLayout();
		}

		public virtual Typeface Typeface
		{
			get { return typeface; }
			set { typeface = value; }
		}

		public virtual void SetTypeface(Typeface tf, TypefaceStyle style)
		{
			typeface = style == TypefaceStyle.Normal && tf != null && tf.Style == TypefaceStyle.Normal ? tf : Typeface.Create(tf, style);
		}

		public GravityFlags Gravity
		{
			get { return gravity; }
			set { gravity = value; }
		}

		public TextUtils.TruncateAt Ellipsize
		{
			get { return ellipsize; }
			set { ellipsize = value; }
		}

		public virtual void SetMaxLines(int maxLines)
		{
			this.maxLines = maxLines;
		}

		public void SetSingleLine(bool singleLine)
		{
			this.singleLine = singleLine;
			if (singleLine)
				maxLines = 1;
			else if (maxLines == 1)
				maxLines = int.MaxValue;
		}

		public int LineHeight
		{
			// Estimated from the text size with a fixed factor: 14sp at a scaled density of 2 is
			// 28px, giving round(28 × 1.17 × 1 + 0) = 33; Android takes the height from the font's
			// metrics.
			get { return (int)System.Math.Round(textSize * 1.17f * lineSpacingMultiplier + lineSpacingExtra); }
		}

		public void SetLineSpacing(float add, float mult)
		{
			lineSpacingExtra = add;
			lineSpacingMultiplier = mult;
		}

		// No text is laid out into lines here.
		public Layout Layout
		{
			get { return null; }
		}

		public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			compoundDrawables[0] = left;
			compoundDrawables[1] = top;
			compoundDrawables[2] = right;
			compoundDrawables[3] = bottom;
		}

		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
		{
			foreach (var d in new[] { left, top, right, bottom })
				d?.SetBounds(0, 0, System.Math.Max(0, d.IntrinsicWidth), System.Math.Max(0, d.IntrinsicHeight));
			SetCompoundDrawables(left, top, right, bottom);
		}

		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
		{
			SetCompoundDrawablesWithIntrinsicBounds(left == 0 ? null : Resources.GetDrawable(left), top == 0 ? null : Resources.GetDrawable(top),
				right == 0 ? null : Resources.GetDrawable(right), bottom == 0 ? null : Resources.GetDrawable(bottom));
		}

		public int CompoundDrawablePadding
		{
			get { return compoundDrawablePadding; }
			set { compoundDrawablePadding = value; }
		}

		public int CompoundPaddingRight
		{
			get { return PaddingRight + (compoundDrawables[2] == null ? 0 : compoundDrawables[2].Bounds.Width() + compoundDrawablePadding); }
		}

		// --- links, selection, input ---

		public IMovementMethod MovementMethod
		{
			get { return movementMethod; }
			set
			{
				movementMethod = value;
				if (value != null && !(text is ISpannable))
					SetText(text, BufferType.Spannable);
				if (value != null)
				{
					Focusable = true;
					Clickable = true;
					LongClickable = true;
				}
			}
		}

		public bool LinksClickable { get; set; } = true;

		// As Android's: the view's own touch handling (a click) first, then the movement method's (a link).
		public override bool OnTouchEvent(MotionEvent e)
		{
			var handled = base.OnTouchEvent(e);
			if (Enabled && movementMethod != null && text is ISpannable spannable && movementMethod.OnTouchEvent(this, spannable, e))
				return true;
			return handled;
		}

		public void SetTextIsSelectable(bool selectable)
		{
			// Only the flags change; Android also gives a selectable view an arrow-key movement
			// method and spannable text.
			textIsSelectable = selectable;
			FocusableInTouchMode = selectable;
			Focusable = selectable;
			Clickable = selectable;
			LongClickable = selectable;
		}

		public int SelectionStart
		{
			get { return selectionStart; }
		}

		internal void SetSelectionInternal(int start, int stop)
		{
			if (start < 0 || stop < 0 || start > Length() || stop > Length())
				throw new Java.Lang.IndexOutOfBoundsException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length());
			selectionStart = start;
			selectionEnd = stop;
		}

		public InputTypes InputType
		{
			get { return inputType; }
			set
			{
				// Sets single-line only for the text class with a variation and never clears it,
				// e.g. plain ClassText leaves it as it was; Android makes every type without the
				// multi-line flag single-line and clears it when the flag is set.
				inputType = value;
				if ((value & InputTypes.MaskClass) == InputTypes.ClassText && (value & InputTypes.TextFlagMultiLine) == 0 && (value & InputTypes.MaskVariation) != 0)
					singleLine = true;
			}
		}

		public ImeAction ImeOptions
		{
			get { return imeOptions; }
			set { imeOptions = value; }
		}

		public IKeyListener KeyListener
		{
			get { return keyListener; }
			set
			{
				keyListener = value;
				if (value != null)
				{
					inputType = value.InputType;
					Focusable = true;
					FocusableInTouchMode = true;
					if (!(text is IEditable))
						SetText(text, BufferType.Editable);
				}
			}
		}

		public void SetFilters(IInputFilter[] filters)
		{
			this.filters = filters ?? throw new ArgumentNullException(nameof(filters));
			(text as IEditable)?.SetFilters(filters);
		}

		public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
		{
			var editable = text as IEditable;
			if (editable != null && Enabled)
			{
				if (keyCode == Keycode.Enter && (inputType & InputTypes.TextFlagMultiLine) == 0)
				{
					OnEditorAction(imeOptions == ImeAction.Unspecified ? ImeAction.Done : imeOptions);
					return true;
				}
				if (keyCode == Keycode.Del)
				{
					int start = System.Math.Min(selectionStart, selectionEnd), end = System.Math.Max(selectionStart, selectionEnd);
					if (start == end && start > 0)
						start--;
					if (end > start)
						editable.Delete(start, end);
					return true;
				}
				if (keyListener != null)
					return keyListener.OnKeyDown(this, editable, keyCode, e);
				char c = (char)e.UnicodeChar;
				if (c != 0)
				{
					int start = System.Math.Max(0, System.Math.Min(selectionStart, selectionEnd)), end = System.Math.Max(0, System.Math.Max(selectionStart, selectionEnd));
					editable.Replace(start, end, new Java.Lang.String(c.ToString()));
					return true;
				}
			}
			return base.OnKeyDown(keyCode, e);
		}

		// --- editor actions ---

		public void SetOnEditorActionListener(IOnEditorActionListener l)
		{
			editorActionListener = l;
		}

		EditorActionRelay editorRelay;

		public event EventHandler<EditorActionEventArgs> EditorAction
		{
			add
			{
				if (editorRelay == null || editorActionListener != editorRelay)
				{
					editorRelay = new EditorActionRelay(this);
					SetOnEditorActionListener(editorRelay);
				}
				editorRelay.Handler += value;
			}
			remove
			{
				if (editorRelay != null)
					editorRelay.Handler -= value;
			}
		}

		sealed class EditorActionRelay : Java.Lang.Object, IOnEditorActionListener
		{
			readonly object sender;
			public EventHandler<EditorActionEventArgs> Handler;

			public EditorActionRelay(object sender)
			{
				this.sender = sender;
			}

			public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
			{
				var handler = Handler;
				if (handler == null)
					return false;
				var args = new EditorActionEventArgs(true, actionId, e);
				handler(sender, args);
				return args.Handled;
			}
		}

		// The keyboard's action key: the listener first; otherwise Next moves the focus on and Done closes the keyboard.
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			if (editorActionListener != null && editorActionListener.OnEditorAction(this, actionCode, null))
				return;
			// Previous does nothing here, unlike Android, which moves the focus backward.
			if (actionCode == ImeAction.Next)
			{
				var next = NextFocusable();
				next?.RequestFocus();
			}
			else if (actionCode == ImeAction.Done)
			{
				var imm = Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
				imm?.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
			}
		}

		View NextFocusable()
		{
			// Picks the first focusable, enabled, shown view after this one in a depth-first walk
			// from the root in child order; Android's focus search goes by position on screen and
			// nextFocus ids instead.
			var all = new List<View>();
			Collect(RootView, all);
			int index = all.IndexOf(this);
			for (int i = index + 1; i < all.Count; i++)
				if (all[i].Focusable && all[i].Enabled && all[i].IsShown)
					return all[i];
			return null;
		}

		static void Collect(View view, List<View> into)
		{
			into.Add(view);
			var group = view as ViewGroup;
			if (group != null)
				for (int i = 0; i < group.ChildCount; i++)
					Collect(group.GetChildAt(i), into);
		}

		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }

			public ImeAction ActionId { get; }

			public KeyEvent Event { get; }
		}

		public sealed class BufferType : Java.Lang.Object
		{
			readonly string name;

			BufferType(string name)
			{
				this.name = name;
			}

			public static BufferType Normal { get; } = new BufferType("NORMAL");
			public static BufferType Spannable { get; } = new BufferType("SPANNABLE");
			public static BufferType Editable { get; } = new BufferType("EDITABLE");

			public override string ToString()
			{
				return name;
			}
		}
	}
}
