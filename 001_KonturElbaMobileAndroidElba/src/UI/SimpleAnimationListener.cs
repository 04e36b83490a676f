/*
 * Adapts a view Animation listener to a single Action that runs when the animation ends. The start
 * and repeat callbacks do nothing, and the Action must not be null.
 */
using System;
using Android.Views.Animations;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class SimpleAnimationListener : Java.Lang.Object , Animation.IAnimationListener
	{
		private readonly Action onAnimationEnd;

		public SimpleAnimationListener(Action onAnimationEnd) => this.onAnimationEnd = onAnimationEnd;

		public void OnAnimationEnd(Animation animation)
		{
			onAnimationEnd();
		}

		public void OnAnimationRepeat(Animation animation)
		{
		}

		public void OnAnimationStart(Animation animation)
		{
		}
	}
}
