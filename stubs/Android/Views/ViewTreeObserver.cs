// Stand-in for Android.Views.ViewTreeObserver (Mono.Android): listeners of a view tree, called when a layout pass or a runner dispatches to them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnPreDrawListener> preDraw = new List<IOnPreDrawListener>();
		readonly List<IOnScrollChangedListener> scrollChanged = new List<IOnScrollChangedListener>();
		readonly List<EventHandler> globalLayoutHandlers = new List<EventHandler>();

		internal ViewTreeObserver()
		{
		}

		internal void Merge(ViewTreeObserver other)
		{
			preDraw.AddRange(other.preDraw);
			scrollChanged.AddRange(other.scrollChanged);
			globalLayoutHandlers.AddRange(other.globalLayoutHandlers);
		}

		public void AddOnPreDrawListener(IOnPreDrawListener listener)
		{
			preDraw.Add(listener);
		}

		public void RemoveOnPreDrawListener(IOnPreDrawListener victim)
		{
			preDraw.Remove(victim);
		}

		public void AddOnScrollChangedListener(IOnScrollChangedListener listener)
		{
			scrollChanged.Add(listener);
		}

		public event EventHandler GlobalLayout
		{
			add { globalLayoutHandlers.Add(value); }
			remove { globalLayoutHandlers.Remove(value); }
		}

		public void DispatchOnGlobalLayout()
		{
			foreach (var handler in globalLayoutHandlers.ToArray())
				handler(this, EventArgs.Empty);
		}

		public void DispatchOnPreDraw()
		{
			// Listener results are ignored, so a false from OnPreDraw cancels no draw, unlike on
			// the platform.
			foreach (var listener in preDraw.ToArray())
				listener.OnPreDraw();
		}

		internal void DispatchOnScrollChanged()
		{
			foreach (var listener in scrollChanged.ToArray())
				listener.OnScrollChanged();
		}

		public interface IOnPreDrawListener : IJavaObject
		{
			bool OnPreDraw();
		}

		public interface IOnScrollChangedListener : IJavaObject
		{
			void OnScrollChanged();
		}
	}
}
