// Stand-in for Android.Views.GestureDetector and ScaleGestureDetector (Mono.Android): recognise taps and double taps from the motion events a runner dispatches.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	public class GestureDetector : Java.Lang.Object
	{
		readonly IOnGestureListener listener;
		IOnDoubleTapListener doubleTapListener;
		MotionEvent down;
		MotionEvent previousUp;
		bool moved;

		public GestureDetector(IOnGestureListener listener) : this(null, listener)
		{
		}

		public GestureDetector(Context context, IOnGestureListener listener)
		{
			this.listener = listener;
			doubleTapListener = listener as IOnDoubleTapListener;
		}

		public virtual bool OnTouchEvent(MotionEvent ev)
		{
			bool handled = false;
			switch (ev.ActionMasked)
			{
				case MotionEventActions.Down:
					moved = false;
					if (previousUp != null && doubleTapListener != null && ev.EventTime - previousUp.EventTime <= ViewConfiguration.DoubleTapTimeout)
					{
						handled |= doubleTapListener.OnDoubleTap(ev);
						handled |= doubleTapListener.OnDoubleTapEvent(ev);
						previousUp = null;
						down = null;
						return handled;
					}
					down = MotionEvent.Obtain(ev);
					handled |= listener.OnDown(ev);
					break;
				case MotionEventActions.Move:
					// This stub uses a fixed slop of 24 pixels. Android takes the touch slop from
					// ViewConfiguration for the context's display.
					if (down != null && (Math.Abs(ev.GetX() - down.GetX()) > 24 || Math.Abs(ev.GetY() - down.GetY()) > 24))
					{
						moved = true;
						handled |= listener.OnScroll(down, ev, down.GetX() - ev.GetX(), down.GetY() - ev.GetY());
					}
					break;
				case MotionEventActions.Up:
					if (down != null && !moved)
					{
						// In this stub, a long press is reported only when the finger lifts.
						// Android calls OnLongPress while the finger is still down, once the
						// timeout passes.
						if (ev.EventTime - down.DownTime >= ViewConfiguration.LongPressTimeout)
							listener.OnLongPress(down);
						else
						{
							handled |= listener.OnSingleTapUp(ev);
							// In this stub, OnSingleTapConfirmed fires at once on every short tap,
							// even when a double tap follows. Android delays it until the
							// double-tap timeout passes without a second tap.
							doubleTapListener?.OnSingleTapConfirmed(ev);
						}
					}
					previousUp = MotionEvent.Obtain(ev);
					down = null;
					break;
				case MotionEventActions.Cancel:
					down = null;
					break;
			}
			return handled;
		}

		public interface IOnGestureListener : IJavaObject
		{
			bool OnDown(MotionEvent e);

			void OnLongPress(MotionEvent e);

			bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

			bool OnSingleTapUp(MotionEvent e);
		}

		public interface IOnDoubleTapListener : IJavaObject
		{
			bool OnDoubleTap(MotionEvent e);

			bool OnDoubleTapEvent(MotionEvent e);

			bool OnSingleTapConfirmed(MotionEvent e);
		}

		public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
		{
			public SimpleOnGestureListener()
			{
			}

			public virtual bool OnDown(MotionEvent e)
			{
				return false;
			}

			public virtual void OnLongPress(MotionEvent e)
			{
			}

			public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
			{
				return false;
			}

			public virtual bool OnSingleTapUp(MotionEvent e)
			{
				return false;
			}

			public virtual bool OnDoubleTap(MotionEvent e)
			{
				return false;
			}

			public virtual bool OnDoubleTapEvent(MotionEvent e)
			{
				return false;
			}

			public virtual bool OnSingleTapConfirmed(MotionEvent e)
			{
				return false;
			}
		}
	}

	// Single-pointer events carry no pinch, so a scale gesture never begins here; the detector keeps its last state.
	public class ScaleGestureDetector : Java.Lang.Object
	{
		public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
		{
		}

		public float ScaleFactor { get; private set; } = 1;

		public float FocusX { get; private set; }

		public float FocusY { get; private set; }

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			FocusX = e.GetX();
			FocusY = e.GetY();
			return true;
		}

		public interface IOnScaleGestureListener : IJavaObject
		{
			bool OnScale(ScaleGestureDetector detector);

			bool OnScaleBegin(ScaleGestureDetector detector);
		}

		public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
		{
			public SimpleOnScaleGestureListener()
			{
			}

			public virtual bool OnScale(ScaleGestureDetector detector)
			{
				return false;
			}

			public virtual bool OnScaleBegin(ScaleGestureDetector detector)
			{
				return true;
			}
		}
	}
}
