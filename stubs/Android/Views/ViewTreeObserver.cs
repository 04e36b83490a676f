// Stand-in for Android.Views.ViewTreeObserver (Mono.Android): listeners of a view tree, called when a layout pass or a runner dispatches to them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
	public sealed class ViewTreeObserver : Java.Lang.Object
	{
		readonly List<IOnGlobalLayoutListener> globalLayout = new List<IOnGlobalLayoutListener>();
		readonly List<IOnPreDrawListener> preDraw = new List<IOnPreDrawListener>();
		readonly List<IOnScrollChangedListener> scrollChanged = new List<IOnScrollChangedListener>();
		readonly List<IOnGlobalFocusChangeListener> globalFocus = new List<IOnGlobalFocusChangeListener>();
		readonly List<EventHandler> globalLayoutHandlers = new List<EventHandler>();
		readonly List<EventHandler<PreDrawEventArgs>> preDrawHandlers = new List<EventHandler<PreDrawEventArgs>>();
		readonly List<EventHandler> scrollChangedHandlers = new List<EventHandler>();

		internal ViewTreeObserver()
		{
		}

		internal void Merge(ViewTreeObserver other)
		{
			globalLayout.AddRange(other.globalLayout);
			preDraw.AddRange(other.preDraw);
			scrollChanged.AddRange(other.scrollChanged);
			globalFocus.AddRange(other.globalFocus);
			globalLayoutHandlers.AddRange(other.globalLayoutHandlers);
			preDrawHandlers.AddRange(other.preDrawHandlers);
			scrollChangedHandlers.AddRange(other.scrollChangedHandlers);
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
			foreach (var listener in globalLayout.ToArray())
				listener.OnGlobalLayout();
			foreach (var handler in globalLayoutHandlers.ToArray())
				handler(this, EventArgs.Empty);
		}

		// True when no listener cancels the drawing pass.
		public bool DispatchOnPreDraw()
		{
			bool cancel = false;
			foreach (var listener in preDraw.ToArray())
				cancel |= !listener.OnPreDraw();
			foreach (var handler in preDrawHandlers.ToArray())
			{
				var args = new PreDrawEventArgs(true);
				handler(this, args);
				cancel |= !args.Handled;
			}
			return !cancel;
		}

		internal void DispatchOnScrollChanged()
		{
			foreach (var listener in scrollChanged.ToArray())
				listener.OnScrollChanged();
			foreach (var handler in scrollChangedHandlers.ToArray())
				handler(this, EventArgs.Empty);
		}

		public interface IOnGlobalLayoutListener : IJavaObject
		{
			void OnGlobalLayout();
		}

		public interface IOnPreDrawListener : IJavaObject
		{
			bool OnPreDraw();
		}

		public interface IOnScrollChangedListener : IJavaObject
		{
			void OnScrollChanged();
		}

		public interface IOnGlobalFocusChangeListener : IJavaObject
		{
		}

		public class PreDrawEventArgs : EventArgs
		{
			public PreDrawEventArgs(bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}
	}
}
