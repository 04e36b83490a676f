// Stand-in for Android.Views.Window, IWindowManager, Display and WindowManagerLayoutParams (Mono.Android): a window is a decor view whose content frame holds the inflated layout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class Window : Java.Lang.Object
	{
		// Android.Resource.Id.Content, the frame that SetContentView fills.
		public const int IdAndroidContent = 0x01020002;

		readonly Context context;
		readonly Binder token = new Binder();
		FrameLayout decor;
		FrameLayout contentParent;
		readonly List<WindowFeatures> features = new List<WindowFeatures>();

		public Window(Context context)
		{
			this.context = context;
			Attributes = new WindowManagerLayoutParams();
		}

		internal IBinder Token
		{
			get { return token; }
		}

		// The root of every view this window shows; a runner walks it from here.
		public View DecorView
		{
			get
			{
				EnsureDecor();
				return decor;
			}
		}

		void EnsureDecor()
		{
			if (decor != null)
				return;
			decor = new FrameLayout(context);
			decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			decor.window = this;
			contentParent = new FrameLayout(context);
			contentParent.Id = IdAndroidContent;
			decor.AddView(contentParent, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(context); }
		}

		public virtual void SetContentView(int layoutResID)
		{
			EnsureDecor();
			contentParent.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, contentParent, true);
		}

		public virtual void SetContentView(View view)
		{
			SetContentView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			EnsureDecor();
			contentParent.RemoveAllViews();
			contentParent.AddView(view, @params);
		}

		public View FindViewById(int id)
		{
			return DecorView.FindViewById(id);
		}

		public View CurrentFocus
		{
			get { return decor == null ? null : decor.FindFocus(); }
		}

		public bool RequestFeature(WindowFeatures featureId)
		{
			if (!features.Contains(featureId))
				features.Add(featureId);
			return true;
		}

		public WindowManagerLayoutParams Attributes { get; set; }

		public void SetSoftInputMode(SoftInput mode)
		{
			Attributes.SoftInputMode = mode;
		}

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
		{
			Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
		}

		public Color StatusBarColor { get; private set; }

		public void SetStatusBarColor(Color color)
		{
			StatusBarColor = color;
		}

		// How long after a change the next layout pass runs: one frame.
		const long FrameMillis = 16;

		bool traversalScheduled;

		internal void ScheduleTraversal()
		{
			if (traversalScheduled)
				return;
			traversalScheduled = true;
			new Handler(Looper.MainLooper).PostDelayed(() =>
			{
				traversalScheduled = false;
				PerformLayoutPass();
			}, FrameMillis);
		}

		// One layout pass over the window: measure and place every view at the screen size, tell the tree's observers, then
		// draw the frame on an inert canvas (what views and item decorations draw themselves is kept by nothing).
		public void PerformLayoutPass()
		{
			EnsureDecor();
			var metrics = context != null ? context.Resources.DisplayMetrics : new DisplayMetrics();
			decor.Measure(View.MeasureSpec.MakeMeasureSpec(metrics.WidthPixels, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(metrics.HeightPixels, MeasureSpecMode.Exactly));
			decor.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);
			decor.ViewTreeObserver.DispatchOnGlobalLayout();
			decor.ViewTreeObserver.DispatchOnPreDraw();
			decor.Draw(new Canvas(null));
		}
	}

	public class WindowManagerLayoutParams : ViewGroup.LayoutParams
	{
		public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
		{
		}

		public WindowManagerFlags Flags { get; set; }

		public SoftInput SoftInputMode { get; set; }

		public GravityFlags Gravity { get; set; }
	}

	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		readonly DisplayMetrics metrics;

		public Display(DisplayMetrics metrics)
		{
			this.metrics = metrics;
		}

		public void GetSize(Point outSize)
		{
			outSize.Set(metrics.WidthPixels, metrics.HeightPixels);
		}
	}

	// The window manager of a context: the display's size.
	public class WindowManagerImpl : Java.Lang.Object, IWindowManager
	{
		readonly Context context;

		public WindowManagerImpl(Context context)
		{
			this.context = context;
		}

		public Display DefaultDisplay
		{
			get { return new Display(context != null ? context.Resources.DisplayMetrics : new DisplayMetrics()); }
		}
	}
}
