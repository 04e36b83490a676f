// Stand-in for the platform's activity manager (the activity task of the app process): starts, finishes and orders activities.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	internal static class ActivityStack
	{
		static readonly object sync = new object();
		static readonly List<Activity> stack = new List<Activity>();

		/// <summary>Forgets every activity (the process is gone).</summary>
		public static void Reset()
		{
			lock (sync)
			{
				stack.Clear();
				pendingResults.Clear();
			}
		}

		/// <summary>The activities of the task, bottom first (finished ones removed).</summary>
		public static IReadOnlyList<Activity> Activities
		{
			get
			{
				lock (sync)
					return stack.ToArray();
			}
		}

		/// <summary>The top activity that is not finishing, or null.</summary>
		public static Activity Top
		{
			get
			{
				lock (sync)
					return stack.LastOrDefault(a => !a.IsFinishing);
			}
		}

		/// <summary>
		/// Starts and finishes go by way of the activity manager and come back later: what the app posts to the UI queue in
		/// the same turn runs first (hence two hops), and starts and finishes keep their order among themselves.
		/// </summary>
		static void Post(Action action)
		{
			var handler = new Handler(Looper.MainLooper);
			handler.Post(() => handler.Post(action));
		}

		/// <summary>Starts the activity an intent names (on the UI queue, as Android does); an intent no activity of the app handles goes outside the app.</summary>
		public static void Start(Context from, Intent intent, int requestCode, Activity caller)
		{
			if (intent == null)
				throw new ArgumentNullException(nameof(intent));
			var type = Components.ResolveActivity(intent);
			if (type == null)
			{
				Platform.RecordExternalIntent(intent, requestCode >= 0 ? caller : null, requestCode);
				return;
			}
			Post(() => Launch(type, intent, requestCode >= 0 ? caller : null, requestCode));
		}

		static void Launch(Type type, Intent intent, Activity caller, int requestCode)
		{
			var flags = intent.Flags;
			var previous = Top;
			List<Activity> cleared = new List<Activity>();

			if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
			{
				lock (sync)
				{
					foreach (var a in stack)
					{
						a.IsFinishing = true;
						cleared.Add(a);
					}
				}
			}
			else
			{
				Activity existing;
				lock (sync)
					existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
				if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0 && (flags & ActivityFlags.ClearTop) == 0)
				{
					// The new intent reaches the top activity as on Android: paused, then resumed.
					PauseIfResumed(previous);
					if (existing == previous)
					{
						BringUp(existing);
						return;
					}
					lock (sync)
					{
						stack.Remove(existing);
						stack.Add(existing);
					}
					BringUp(existing);
					StopIfNotFinishing(previous);
					return;
				}
				if (existing != null && (flags & ActivityFlags.ClearTop) != 0)
				{
					lock (sync)
					{
						int index = stack.IndexOf(existing);
						for (int i = stack.Count - 1; i > index; i--)
						{
							stack[i].IsFinishing = true;
							cleared.Add(stack[i]);
						}
					}
					if ((flags & ActivityFlags.SingleTop) != 0)
					{
						PauseIfResumed(previous);
						BringUp(existing);
						DestroyAll(cleared);
						return;
					}
					existing.IsFinishing = true;
					cleared.Add(existing);
				}
				else if (previous != null && previous.GetType() == type && (flags & ActivityFlags.SingleTop) != 0)
					return;
			}

			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			activity.ResultTo = caller;
			activity.RequestCode = requestCode;

			PauseIfResumed(previous);
			lock (sync)
				stack.Add(activity);
			activity.PerformCreate(null);
			if (!activity.IsFinishing)
				BringUp(activity);
			StopIfNotFinishing(previous);
			DestroyAll(cleared);
			// An activity that finished in OnCreate goes on the UI queue, as on Android: what the one below posted while
			// pausing runs before it comes back.
			if (activity.IsFinishing && activity.LifecycleState != Activity.State.Destroyed)
				Post(() => FinishNow(activity));
		}

		static void PauseIfResumed(Activity activity)
		{
			if (activity != null && activity.LifecycleState == Activity.State.Resumed)
				activity.PerformPause();
		}

		static void StopIfNotFinishing(Activity activity)
		{
			if (activity != null && !activity.IsFinishing && activity != Top && activity.LifecycleState == Activity.State.Paused)
				activity.PerformStop();
		}

		static void BringUp(Activity activity)
		{
			if (activity.LifecycleState != Activity.State.Started && activity.LifecycleState != Activity.State.Resumed && activity.LifecycleState != Activity.State.Paused)
				activity.PerformStart();
			DeliverResults(activity);
			if (activity.LifecycleState != Activity.State.Resumed && !activity.IsFinishing)
				activity.PerformResume();
		}

		static readonly Dictionary<Activity, List<int>> pendingResults = new Dictionary<Activity, List<int>>();

		static void DeliverResults(Activity activity)
		{
			List<int> requestCodes;
			lock (sync)
			{
				if (!pendingResults.TryGetValue(activity, out requestCodes))
					return;
				pendingResults.Remove(activity);
			}
			foreach (var requestCode in requestCodes)
				activity.DispatchActivityResult(requestCode);
		}

		/// <summary>Hands an activity result to the activity that asked for it (now if it is on top and resumed, else when it resumes).</summary>
		static void SendResult(Activity target, int requestCode)
		{
			if (target == null || target.LifecycleState == Activity.State.Destroyed)
				return;
			if (target == Top && target.LifecycleState == Activity.State.Resumed)
			{
				target.DispatchActivityResult(requestCode);
				return;
			}
			lock (sync)
			{
				List<int> requestCodes;
				if (!pendingResults.TryGetValue(target, out requestCodes))
					pendingResults[target] = requestCodes = new List<int>();
				requestCodes.Add(requestCode);
			}
		}

		static void DestroyAll(List<Activity> activities)
		{
			for (int i = activities.Count - 1; i >= 0; i--)
				Destroy(activities[i]);
		}

		static void Destroy(Activity activity)
		{
			if (activity.LifecycleState == Activity.State.Destroyed)
				return;
			lock (sync)
				stack.Remove(activity);
			PauseIfResumed(activity);
			if (activity.LifecycleState == Activity.State.Started || activity.LifecycleState == Activity.State.Paused)
				activity.PerformStop();
			if (activity.ResultTo != null && activity.RequestCode >= 0)
				SendResult(activity.ResultTo, activity.RequestCode);
			activity.PerformDestroy();
			lock (sync)
				pendingResults.Remove(activity);
		}

		/// <summary>Marks the activity finishing at once and takes it down on the UI queue; the one below comes back.</summary>
		public static void Finish(Activity activity)
		{
			if (activity.IsFinishing || activity.LifecycleState == Activity.State.Destroyed)
				return;
			activity.IsFinishing = true;
			Post(() => FinishNow(activity));
		}

		static void FinishNow(Activity activity)
		{
			if (activity.LifecycleState == Activity.State.Destroyed || activity.LifecycleState == Activity.State.New)
				return;
			bool wasTop;
			lock (sync)
			{
				if (!stack.Contains(activity))
					return;
				wasTop = stack.LastOrDefault() == activity;
			}
			PauseIfResumed(activity);
			lock (sync)
				stack.Remove(activity);
			if (activity.ResultTo != null && activity.RequestCode >= 0)
			{
				SendResult(activity.ResultTo, activity.RequestCode);
				activity.RequestCode = -1;
			}
			if (wasTop)
			{
				var next = Top;
				if (next != null)
				{
					lock (sync)
					{
						stack.Remove(next);
						stack.Add(next);
					}
					BringUp(next);
				}
			}
			// A task left empty waits for what the app starts next: Android stops and destroys a finishing activity once the
			// next one shows, so that one starts while this one still counts as started.
			if (wasTop && Top == null)
				Post(() => Destroy(activity));
			else
				Destroy(activity);
		}

		/// <summary>Finishes the activity and every activity below it in the task.</summary>
		public static void FinishAffinity(Activity activity)
		{
			List<Activity> below;
			lock (sync)
			{
				int index = stack.IndexOf(activity);
				below = index < 0 ? new List<Activity> { activity } : stack.Take(index + 1).Reverse().ToList();
			}
			foreach (var a in below)
				Finish(a);
		}

		/// <summary>The home button: the task goes to the background, its top activity paused and stopped (the activities stay).</summary>
		public static void MoveTaskToBack()
		{
			var top = Top;
			if (top == null)
				return;
			PauseIfResumed(top);
			if (top.LifecycleState == Activity.State.Started || top.LifecycleState == Activity.State.Paused)
				top.PerformStop();
		}

		/// <summary>The launcher icon with the task alive: its top activity comes back (restart, start, resume); false when the task has no activity.</summary>
		public static bool MoveTaskToFront()
		{
			var top = Top;
			if (top == null)
				return false;
			if (top.LifecycleState != Activity.State.Resumed)
				BringUp(top);
			return true;
		}
	}
}
