// Stand-in for Android.Views.MotionEvent, KeyEvent and InputEvent (Mono.Android): input events a runner can build and dispatch.
using System;

namespace Android.Views
{
	public abstract class InputEvent : Java.Lang.Object
	{
		public virtual long EventTime { get; protected set; }
	}

	public sealed class MotionEvent : InputEvent
	{
		float x, y;
		float rawX, rawY;

		MotionEvent()
		{
		}

		/// <summary>A new touch event at (x, y) in window coordinates (the raw position too), with one pointer.</summary>
		public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
		{
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y, rawX = x, rawY = y };
		}

		public static MotionEvent Obtain(MotionEvent other)
		{
			return new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y, rawX = other.rawX, rawY = other.rawY };
		}

		public long DownTime { get; private set; }

		public MotionEventActions Action { get; set; }

		public MotionEventActions ActionMasked
		{
			get { return Action & MotionEventActions.Mask; }
		}

		public float RawX
		{
			get { return rawX; }
		}

		public float RawY
		{
			get { return rawY; }
		}

		public float GetX()
		{
			return x;
		}

		public float GetY()
		{
			return y;
		}

		public void OffsetLocation(float deltaX, float deltaY)
		{
			x += deltaX;
			y += deltaY;
		}
	}

	public class KeyEvent : InputEvent
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
			EventTime = Environment.TickCount64;
		}

		public KeyEventActions Action { get; }

		public Keycode KeyCode { get; }

		/// <summary>
		/// Only digits and a few keys map to a character here, and letters give 0. Android maps
		/// them through the key character map, so Keycode.A gives 'a'.
		/// </summary>
		public int UnicodeChar
		{
			get
			{
				if (KeyCode >= Keycode.Num0 && KeyCode <= Keycode.Num9)
					return '0' + (KeyCode - Keycode.Num0);
				switch (KeyCode)
				{
					case Keycode.Space: return ' ';
					case Keycode.Enter: return '\n';
					case Keycode.Comma: return ',';
					case Keycode.Period: return '.';
					case Keycode.Minus: return '-';
				}
				return 0;
			}
		}
	}
}
