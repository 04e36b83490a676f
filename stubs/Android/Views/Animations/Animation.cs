// Stand-in for Android.Views.Animations (Mono.Android): view animations that keep their settings and report start and end through the UI thread's queue; nothing moves on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views.Animations
{
	public interface IInterpolator : Android.Animation.ITimeInterpolator
	{
	}

	public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
	{
		public abstract float GetInterpolation(float input);
	}

	public class LinearInterpolator : BaseInterpolator
	{
		public override float GetInterpolation(float input)
		{
			return input;
		}
	}

	public class AccelerateDecelerateInterpolator : BaseInterpolator
	{
		public AccelerateDecelerateInterpolator()
		{
		}

		public override float GetInterpolation(float input)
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
			if (values.TryGetValue("fillBefore", out value))
				FillBefore = AttributeValues.ParseBoolean(value, true);
			if (values.TryGetValue("repeatCount", out value))
				RepeatCount = value == "infinite" ? Infinite : AttributeValues.ParseInt(value, 0);
		}

		public const int Infinite = -1;

		public virtual long Duration { get; set; }

		public virtual long StartOffset { get; set; }

		public virtual bool FillAfter { get; set; }

		public virtual bool FillBefore { get; set; } = true;

		public virtual int RepeatCount { get; set; }

		public virtual bool HasStarted { get; private set; }

		public virtual bool HasEnded { get; private set; }

		public void SetAnimationListener(IAnimationListener listener)
		{
			this.listener = listener;
		}

		public event EventHandler<AnimationStartEventArgs> AnimationStart;

		public event EventHandler<AnimationEndEventArgs> AnimationEnd;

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
				AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
				if (RepeatCount == Infinite)
					return;
				pendingEnd = () => Finish(view);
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
			AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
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
				AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
			}
			HasEnded = true;
		}

		public interface IAnimationListener : IJavaObject
		{
			void OnAnimationEnd(Animation animation);

			void OnAnimationRepeat(Animation animation);

			void OnAnimationStart(Animation animation);
		}

		public class AnimationStartEventArgs : EventArgs
		{
			public AnimationStartEventArgs(Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}

		public class AnimationEndEventArgs : EventArgs
		{
			public AnimationEndEventArgs(Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; }
		}
	}

	public class AlphaAnimation : Animation
	{
		public AlphaAnimation(float fromAlpha, float toAlpha)
		{
			FromAlpha = fromAlpha;
			ToAlpha = toAlpha;
		}

		public AlphaAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			FromAlpha = values.TryGetValue("fromAlpha", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
			ToAlpha = values.TryGetValue("toAlpha", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
		}

		public float FromAlpha { get; }

		public float ToAlpha { get; }
	}

	public class TranslateAnimation : Animation
	{
		public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
			FromXDelta = fromXDelta;
			ToXDelta = toXDelta;
			FromYDelta = fromYDelta;
			ToYDelta = toYDelta;
		}

		public TranslateAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			FromXDelta = values.TryGetValue("fromXDelta", out value) ? ParseDelta(value) : 0;
			ToXDelta = values.TryGetValue("toXDelta", out value) ? ParseDelta(value) : 0;
			FromYDelta = values.TryGetValue("fromYDelta", out value) ? ParseDelta(value) : 0;
			ToYDelta = values.TryGetValue("toYDelta", out value) ? ParseDelta(value) : 0;
		}

		static float ParseDelta(string value)
		{
			return AttributeValues.ParseFloat(value.TrimEnd('%', 'p'), 0);
		}

		public float FromXDelta { get; }

		public float ToXDelta { get; }

		public float FromYDelta { get; }

		public float ToYDelta { get; }
	}

	public class ScaleAnimation : Animation
	{
		public ScaleAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			FromX = values.TryGetValue("fromXScale", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
			ToX = values.TryGetValue("toXScale", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
			FromY = values.TryGetValue("fromYScale", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
			ToY = values.TryGetValue("toYScale", out value) ? AttributeValues.ParseFloat(value, 1) : 1;
		}

		public float FromX { get; }

		public float ToX { get; }

		public float FromY { get; }

		public float ToY { get; }
	}

	public class RotateAnimation : Animation
	{
		public RotateAnimation(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			FromDegrees = values.TryGetValue("fromDegrees", out value) ? AttributeValues.ParseFloat(value, 0) : 0;
			ToDegrees = values.TryGetValue("toDegrees", out value) ? AttributeValues.ParseFloat(value, 0) : 0;
		}

		public float FromDegrees { get; }

		public float ToDegrees { get; }
	}

	public class AnimationSet : Animation
	{
		readonly List<Animation> animations = new List<Animation>();

		public AnimationSet(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public void AddAnimation(Animation a)
		{
			animations.Add(a);
		}

		public override long Duration
		{
			get { return base.Duration > 0 ? base.Duration : animations.Count == 0 ? 0 : animations.Max(a => a.StartOffset + a.Duration); }
			set { base.Duration = value; }
		}
	}

	public static class AnimationUtils
	{
		// Reads an animation resource (alpha, translate, scale, rotate, set) from Resources/anim.
		public static Animation LoadAnimation(Context context, int id)
		{
			var document = Android.Views.XmlResources.Load(context, id, "anim");
			return Create(context, document.Root);
		}

		static Animation Create(Context context, XElement element)
		{
			var attrs = new XmlAttributeSet(element.Name.LocalName, "anim");
			foreach (var attribute in element.Attributes())
				if (!attribute.IsNamespaceDeclaration)
					attrs.Add(attribute.Name.NamespaceName, attribute.Name.LocalName, attribute.Value);
			switch (element.Name.LocalName)
			{
				case "set":
					var set = new AnimationSet(context, attrs);
					foreach (var child in element.Elements())
						set.AddAnimation(Create(context, child));
					return set;
				case "alpha":
					return new AlphaAnimation(context, attrs);
				case "translate":
					return new TranslateAnimation(context, attrs);
				case "scale":
					return new ScaleAnimation(context, attrs);
				case "rotate":
					return new RotateAnimation(context, attrs);
				default:
					throw new Java.Lang.RuntimeException("Unknown animation name: " + element.Name.LocalName);
			}
		}
	}
}
