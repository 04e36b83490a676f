// Stand-in for Android.Support.Transitions (Xamarin.Android.Support.Transition): transitions and sets of them, kept as settings; nothing is animated.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Support.Transitions
{
	public abstract class Transition : Java.Lang.Object
	{
		protected Transition()
		{
		}

		public long Duration { get; private set; } = -1;

		public virtual Transition SetDuration(long duration)
		{
			Duration = duration;
			return this;
		}
	}

	public abstract class Visibility : Transition
	{
	}

	public class Fade : Visibility
	{
		public const int In = 1;
		public const int Out = 2;

		public Fade()
		{
		}

		public Fade(int fadingMode)
		{
			Mode = fadingMode;
		}

		public int Mode { get; } = In | Out;
	}

	public class TransitionSet : Transition
	{
		public const int OrderingTogether = 0;

		readonly List<Transition> transitions = new List<Transition>();

		public int Ordering { get; private set; } = OrderingTogether;

		public TransitionSet SetOrdering(int ordering)
		{
			Ordering = ordering;
			return this;
		}

		public TransitionSet AddTransition(Transition transition)
		{
			transitions.Add(transition);
			return this;
		}

		public TransitionSet RemoveTransition(Transition transition)
		{
			transitions.Remove(transition);
			return this;
		}

		public int TransitionCount
		{
			get { return transitions.Count; }
		}

		public Transition GetTransitionAt(int index)
		{
			return index < 0 || index >= transitions.Count ? null : transitions[index];
		}
	}
}
