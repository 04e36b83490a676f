// Stand-in for Android.Views.Animations (Mono.Android): view animations that keep their settings and report start and end through the UI thread's queue; nothing moves on screen.
using System;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views.Animations
{
	public class AccelerateDecelerateInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
	{
		public float GetInterpolation(float input)
		{
			return (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
		}
	}

	public abstract class Animation : Java.Lang.Object
	{
		IAnimationListener listener;
		Action pendingEnd;
		Handler handler;

		protected Animation()
		{
		}

		protected Animation(Context context, IAttributeSet attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("duration", out value))
				Duration = AttributeValues.ParseInt(value, 0);
			if (values.TryGetValue("startOffset", out value))
				StartOffset = AttributeValues.ParseInt(value, 0);
			if (values.TryGetValue("fillAfter", out value))
				FillAfter = AttributeValues.ParseBoolean(value, false);
			if (values.TryGetValue("repeatCount", out value))
				RepeatCount = value == "infinite" ? Infinite : AttributeValues.ParseInt(value, 0);
		}

		public const int Infinite = -1;

		public virtual long Duration { get; set; }

		public virtual long StartOffset { get; set; }

		public virtual bool FillAfter { get; set; }

		public virtual int RepeatCount { get; set; }

		public virtual bool HasStarted { get; private set; }

		public virtual bool HasEnded { get; private set; }

		public void SetAnimationListener(IAnimationListener listener)
		{
			this.listener = listener;
		}

		public virtual long ComputeDurationHint()
		{
			return StartOffset + Duration;
		}

		// Runs on a view: started on the next turn of the UI thread, ended after its offset and duration (one that repeats for ever runs until cancelled).
		internal void RunOn(View view)
		{
			if (handler != null && pendingEnd != null)
				handler.RemoveCallbacks(pendingEnd);
			HasStarted = false;
			HasEnded = false;
			handler = new Handler(Looper.MainLooper);
			handler.Post(() =>
			{
				if (HasStarted || HasEnded)
					return;
				HasStarted = true;
				listener?.OnAnimationStart(this);
				if (RepeatCount == Infinite)
					return;
				pendingEnd = () => Finish(view);
				// In this stub, a single end is posted for all runs together, and
				// OnAnimationRepeat is never called. Android reports each repeat to the listener.
				handler.PostDelayed(pendingEnd, ComputeDurationHint() * (RepeatCount + 1));
			});
		}

		void Finish(View view)
		{
			pendingEnd = null;
			if (HasEnded)
				return;
			HasEnded = true;
			if (view.Animation == this && !FillAfter)
				view.Animation = null;
			listener?.OnAnimationEnd(this);
		}

		public virtual void Cancel()
		{
			if (handler != null && pendingEnd != null)
				handler.RemoveCallbacks(pendingEnd);
			pendingEnd = null;
			if (HasStarted && !HasEnded)
			{
				HasEnded = true;
				listener?.OnAnimationEnd(this);
			}
			HasEnded = true;
		}

		public interface IAnimationListener : IJavaObject
		{
			void OnAnimationEnd(Animation animation);

			void OnAnimationRepeat(Animation animation);

			void OnAnimationStart(Animation animation);
		}
	}

	public class AlphaAnimation : Animation
	{
		/// <summary>
		/// In this stub, fromAlpha and toAlpha are dropped, and the attribute constructor reads no
		/// alpha values. Android's AlphaAnimation applies them to the view's alpha over the run.
		/// </summary>
		public AlphaAnimation(float fromAlpha, float toAlpha)
		{
		}

		public AlphaAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class TranslateAnimation : Animation
	{
		/// <summary>
		/// In this stub, the four deltas are dropped. Android's TranslateAnimation moves the view
		/// by them over the run.
		/// </summary>
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
		}

		public TranslateAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public static class AnimationUtils
	{
		// Reads an animation resource (alpha or translate) from Resources/anim.
		public static Animation LoadAnimation(Context context, int id)
		{
			var document = Android.Views.XmlResources.Load(context, id, "anim");
			return Create(context, document.Root);
		}

		static Animation Create(Context context, XElement element)
		{
			var attrs = Android.Views.XmlResources.AttributesOf(element, "anim");
			switch (element.Name.LocalName)
			{
				case "alpha":
					return new AlphaAnimation(context, attrs);
				case "translate":
					return new TranslateAnimation(context, attrs);
				// In this stub, 'set', 'scale' and 'rotate' elements also land here and throw.
				// Android builds animations for them.
				default:
					throw new Java.Lang.RuntimeException("Unknown animation name: " + element.Name.LocalName);
			}
		}
	}
}
