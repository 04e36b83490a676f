// Stand-in for Android.Views.ViewPropertyAnimator, ViewAnimationUtils and ViewConfiguration (Mono.Android): property animations of a view that land on their end values when their time is up.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.OS;

namespace Android.Views
{
	public class ViewPropertyAnimator : Java.Lang.Object
	{
		readonly View view;
		readonly List<Action> pendingValues = new List<Action>();
		long duration = 300;
		Animator.IAnimatorListener listener;
		bool scheduled;

		internal ViewPropertyAnimator(View view)
		{
			this.view = view;
		}

		ViewPropertyAnimator Queue(Action apply)
		{
			pendingValues.Add(apply);
			Schedule();
			return this;
		}

		void Schedule()
		{
			if (scheduled)
				return;
			scheduled = true;
			new Handler(Looper.MainLooper).Post(() =>
			{
				if (scheduled)
					Start();
			});
		}

		public ViewPropertyAnimator Alpha(float value)
		{
			return Queue(() => view.Alpha = value);
		}

		public ViewPropertyAnimator ScaleX(float value)
		{
			return Queue(() => view.ScaleX = value);
		}

		public ViewPropertyAnimator ScaleY(float value)
		{
			return Queue(() => view.ScaleY = value);
		}

		public ViewPropertyAnimator SetDuration(long duration)
		{
			this.duration = duration;
			return this;
		}

		public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener)
		{
			this.listener = listener;
			return this;
		}

		// Starts what was queued: the listener hears the start now and the end, with the values set, after the duration.
		public void Start()
		{
			scheduled = false;
			var values = pendingValues.ToArray();
			pendingValues.Clear();
			var currentListener = listener;
			// The listener gets null for the animator, while the platform passes the running
			// animator.
			currentListener?.OnAnimationStart(null);
			new Handler(Looper.MainLooper).PostDelayed(() =>
			{
				foreach (var apply in values)
					apply();
				currentListener?.OnAnimationEnd(null);
			}, duration);
		}
	}

	public static class ViewAnimationUtils
	{
		public static Animator CreateCircularReveal(View view, int centerX, int centerY, float startRadius, float endRadius)
		{
			// The center is unused, and nothing here clips the view as the platform reveal does.
			var animator = ValueAnimator.OfFloat(startRadius, endRadius);
			animator.Target = view;
			return animator;
		}
	}

	public class ViewConfiguration : Java.Lang.Object
	{
		ViewConfiguration()
		{
		}

		public static ViewConfiguration Get(Context context)
		{
			return new ViewConfiguration();
		}

		public bool HasPermanentMenuKey
		{
			get { return false; }
		}

		public static int LongPressTimeout
		{
			get { return 500; }
		}

		public static int DoubleTapTimeout
		{
			get { return 300; }
		}
	}
}
