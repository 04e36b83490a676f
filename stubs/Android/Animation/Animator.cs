// Stand-in for Android.Animation (Mono.Android): animators that keep their settings, run on the UI thread's queue and jump to their end values when their time is up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Runtime;

namespace Android.Animation
{
	public interface ITimeInterpolator : IJavaObject
	{
	}

	public abstract class Animator : Java.Lang.Object
	{
		Action pendingEnd;
		Handler handler;

		protected Animator()
		{
		}

		public abstract long Duration { get; }

		public abstract Animator SetDuration(long duration);

		public virtual long StartDelay { get; set; }

		public virtual ITimeInterpolator Interpolator { get; private set; }

		public virtual void SetInterpolator(ITimeInterpolator value)
		{
			Interpolator = value;
		}

		public virtual bool IsStarted { get; private set; }

		public virtual Java.Lang.Object Target { get; set; }

		public event EventHandler AnimationEnd;

		// Starts now; the end comes after the delay and duration, through the UI thread's queue.
		public virtual void Start()
		{
			if (IsStarted)
				Cancel();
			IsStarted = true;
			handler = new Handler(Looper.MainLooper);
			pendingEnd = Finish;
			// No start event fires and no in-between values are set; only the end values are
			// applied when this one posted callback runs, whereas Android updates animated values
			// every frame.
			handler.PostDelayed(pendingEnd, StartDelay + Math.Max(0, Duration));
		}

		internal virtual void ApplyEnd()
		{
		}

		void Finish()
		{
			if (!IsStarted)
				return;
			pendingEnd = null;
			ApplyEnd();
			IsStarted = false;
			AnimationEnd?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Cancel()
		{
			if (!IsStarted)
				return;
			if (pendingEnd != null)
				handler.RemoveCallbacks(pendingEnd);
			pendingEnd = null;
			IsStarted = false;
			AnimationEnd?.Invoke(this, EventArgs.Empty);
		}

		public virtual void End()
		{
			if (!IsStarted)
				Start();
			if (pendingEnd != null)
				handler.RemoveCallbacks(pendingEnd);
			Finish();
		}

		/// <summary>
		/// This stub interface has only the end and start callbacks; Android's
		/// Animator.IAnimatorListener also declares cancel and repeat.
		/// </summary>
		public interface IAnimatorListener : IJavaObject
		{
			void OnAnimationEnd(Animator animation);

			void OnAnimationStart(Animator animation);
		}
	}

	public class ValueAnimator : Animator
	{
		long duration = 300;
		float[] floatValues;
		int[] intValues;

		public ValueAnimator()
		{
		}

		public static ValueAnimator OfFloat(params float[] values)
		{
			return new ValueAnimator { floatValues = values };
		}

		public void SetFloatValues(params float[] values)
		{
			floatValues = values;
			intValues = null;
		}

		public void SetIntValues(params int[] values)
		{
			intValues = values;
			floatValues = null;
		}

		internal float[] FloatValues
		{
			get { return floatValues; }
		}

		internal int[] IntValues
		{
			get { return intValues; }
		}

		public override long Duration
		{
			get { return duration; }
		}

		public override Animator SetDuration(long duration)
		{
			this.duration = duration;
			return this;
		}

	}

	public sealed class ObjectAnimator : ValueAnimator
	{
		public string PropertyName { get; set; }

		public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
		{
			var animator = new ObjectAnimator { PropertyName = propertyName };
			animator.Target = target;
			animator.SetFloatValues(values);
			return animator;
		}

		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values)
		{
			var animator = new ObjectAnimator { PropertyName = propertyName };
			animator.Target = target;
			animator.SetIntValues(values);
			return animator;
		}

		public new ObjectAnimator SetDuration(long duration)
		{
			base.SetDuration(duration);
			return this;
		}

		// The target's property ("scaleX" is ScaleX) takes the last value.
		internal override void ApplyEnd()
		{
			if (Target == null || string.IsNullOrEmpty(PropertyName))
				return;
			string name = char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1);
			var property = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (property != null && property.CanWrite)
			{
				if (FloatValues != null && FloatValues.Length > 0 && property.PropertyType == typeof(float))
					property.SetValue(Target, FloatValues[FloatValues.Length - 1]);
				else if (IntValues != null && IntValues.Length > 0 && property.PropertyType == typeof(int))
					property.SetValue(Target, IntValues[IntValues.Length - 1]);
				return;
			}
			var setter = Target.GetType().GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Instance, null, new[] { FloatValues != null ? typeof(float) : typeof(int) }, null);
			if (setter != null)
				setter.Invoke(Target, new object[] { FloatValues != null ? (object)FloatValues[FloatValues.Length - 1] : IntValues[IntValues.Length - 1] });
		}
	}

	public sealed class AnimatorSet : Animator
	{
		readonly List<List<Animator>> sequence = new List<List<Animator>>();
		long duration = -1;

		public AnimatorSet()
		{
		}

		public IList<Animator> ChildAnimations
		{
			get { return sequence.SelectMany(s => s).ToList(); }
		}

		public override long Duration
		{
			// With no duration set, this stub totals each Play step's longest delay plus duration
			// as if the steps ran in turn, where Android's AnimatorSet reports -1 and starts
			// animations from separate Play calls together.
			get { return duration >= 0 ? duration : sequence.Sum(step => step.Count == 0 ? 0 : step.Max(a => a.StartDelay + a.Duration)); }
		}

		public override Animator SetDuration(long duration)
		{
			this.duration = duration;
			foreach (var animator in ChildAnimations)
				animator.SetDuration(duration);
			return this;
		}

		public Builder Play(Animator anim)
		{
			var step = new List<Animator> { anim };
			sequence.Add(step);
			return new Builder(this, step);
		}

		internal override void ApplyEnd()
		{
			foreach (var animator in ChildAnimations)
				animator.End();
		}

		public sealed class Builder : Java.Lang.Object
		{
			readonly AnimatorSet set;
			readonly List<Animator> step;

			internal Builder(AnimatorSet set, List<Animator> step)
			{
				this.set = set;
				this.step = step;
			}

			public Builder With(Animator anim)
			{
				step.Add(anim);
				return this;
			}
		}
	}
}
