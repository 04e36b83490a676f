// Stand-in for Android.Support.Transitions (Xamarin.Android.Support.Transition): transitions and sets of them, kept as settings; nothing is animated.
using System.Collections.Generic;

namespace Android.Support.Transitions
{
	public abstract class Transition : Java.Lang.Object
	{
		protected Transition()
		{
		}
	}

	public abstract class Visibility : Transition
	{
	}

	public class Fade : Visibility
	{
		public Fade()
		{
		}
	}

	public class TransitionSet : Transition
	{
		public const int OrderingTogether = 0;

		readonly List<Transition> transitions = new List<Transition>();

		public int Ordering { get; private set; } = OrderingTogether;

		public TransitionSet SetOrdering(int ordering)
		{
			// Any value is kept here; the real set accepts only together or sequential and throws
			// AndroidRuntimeException for anything else.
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
