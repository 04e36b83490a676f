/*
 * Adapts an Animator listener to a single Action that runs when the animation ends. Because
 * Android calls OnAnimationEnd after OnAnimationCancel, the Action also runs for a cancelled
 * animator. The cancel, repeat and start callbacks do nothing.
 */
using System;
using Android.Animation;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class SimpleAnimatiorListener : Java.Lang.Object, Animator.IAnimatorListener
	{
		private readonly Action onAnimationEnd;

		public SimpleAnimatiorListener(Action onAnimationEnd) => this.onAnimationEnd = onAnimationEnd;

		public void OnAnimationCancel(Animator animation)
		{
		}

		public void OnAnimationEnd(Animator animation)
		{
			onAnimationEnd();
		}

		public void OnAnimationRepeat(Animator animation)
		{
		}

		public void OnAnimationStart(Animator animation)
		{
		}
	}
}
