// Stand-in for Android.Support.V4.App.FragmentManager and FragmentTransaction (Xamarin.Android.Support.Fragment): adds, removes, detaches and attaches fragments and keeps them in step with their host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity activity;
		readonly List<Fragment> added = new List<Fragment>();
		readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();

		internal FragmentManager(FragmentActivity activity)
		{
			this.activity = activity;
		}

		internal FragmentActivity HostActivity
		{
			get { return activity; }
		}

		/// <summary>The state the fragments follow: the host activity's.</summary>
		Fragment.State HostState
		{
			get
			{
				switch (activity.LifecycleState)
				{
					case Android.App.Activity.State.New:
						return Fragment.State.Initializing;
					case Android.App.Activity.State.Created:
					case Android.App.Activity.State.Stopped:
						return Fragment.State.ActivityCreated;
					case Android.App.Activity.State.Started:
					case Android.App.Activity.State.Paused:
						return Fragment.State.Started;
					case Android.App.Activity.State.Resumed:
						return Fragment.State.Resumed;
					default:
						return Fragment.State.Initializing;
				}
			}
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		public Fragment FindFragmentByTag(string tag)
		{
			// Fragments whose add is still queued are found here too; the real manager looks only
			// at fragments whose transaction has run, so it gives null right after Commit.
			return added.LastOrDefault(f => f.Tag == tag) ?? PendingAdds().LastOrDefault(f => f.Tag == tag);
		}

		IEnumerable<Fragment> PendingAdds()
		{
			return pending.SelectMany(t => t.Ops).Where(o => o.Kind == FragmentTransaction.OpKind.Add).Select(o => o.Fragment);
		}

		internal int Enqueue(FragmentTransaction transaction)
		{
			pending.Add(transaction);
			new Handler(Looper.MainLooper).Post(() => ExecutePendingTransactions());
			return transaction.AddToStack ? backStack.Count : -1;
		}

		internal void ExecuteNow(FragmentTransaction transaction)
		{
			Run(transaction, false);
		}

		public bool ExecutePendingTransactions()
		{
			bool any = false;
			while (pending.Count > 0)
			{
				var next = pending[0];
				pending.RemoveAt(0);
				Run(next, false);
				any = true;
			}
			return any;
		}

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (backStack.Count == 0)
				return false;
			var last = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			Run(last, true);
			return true;
		}

		void Run(FragmentTransaction transaction, bool reverse)
		{
			var ops = reverse ? transaction.Ops.AsEnumerable().Reverse() : transaction.Ops;
			foreach (var op in ops)
			{
				var kind = op.Kind;
				if (reverse)
				{
					switch (kind)
					{
						case FragmentTransaction.OpKind.Add: kind = FragmentTransaction.OpKind.Remove; break;
						case FragmentTransaction.OpKind.Remove: kind = FragmentTransaction.OpKind.Add; break;
						case FragmentTransaction.OpKind.Detach: kind = FragmentTransaction.OpKind.Attach; break;
						case FragmentTransaction.OpKind.Attach: kind = FragmentTransaction.OpKind.Detach; break;
					}
				}
				switch (kind)
				{
					case FragmentTransaction.OpKind.Add:
						Add(op.Fragment, op.ContainerId, op.Tag);
						break;
					case FragmentTransaction.OpKind.Remove:
						Remove(op.Fragment);
						break;
					case FragmentTransaction.OpKind.Detach:
						if (added.Contains(op.Fragment) && !op.Fragment.IsDetached)
						{
							// A detached fragment stays in the added list here, whereas the real
							// manager takes it out of its added fragments until it is attached
							// again.
							op.Fragment.IsDetached = true;
							MoveTo(op.Fragment, Fragment.State.Created);
						}
						break;
					case FragmentTransaction.OpKind.Attach:
						if (added.Contains(op.Fragment) && op.Fragment.IsDetached)
						{
							op.Fragment.IsDetached = false;
							MoveTo(op.Fragment, HostState);
						}
						break;
				}
			}
			if (!reverse && transaction.AddToStack)
				backStack.Add(transaction);
			// As on Android, only a fragment with a menu of its own changes the options menu (a dialog fragment does not).
			if (transaction.Ops.Any(op => op.Fragment.HasOptionsMenu))
				activity.InvalidateOptionsMenu();
		}

		ViewGroup Container(int containerId)
		{
			if (containerId == 0)
				return null;
			var container = activity.FindViewById(containerId);
			if (container == null)
				throw new Java.Lang.IllegalArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment");
			return (ViewGroup)container;
		}

		void Add(Fragment fragment, int containerId, string tag)
		{
			// Adding a fragment that is already added is skipped quietly here; the real manager
			// throws IllegalStateException.
			if (added.Contains(fragment))
				return;
			if (fragment.Manager != null && fragment.Manager != this)
				throw new Java.Lang.IllegalStateException("Fragment already added: " + fragment);
			fragment.Manager = this;
			fragment.Removing = false;
			fragment.Id = containerId;
			if (tag != null)
				fragment.Tag = tag;
			added.Add(fragment);
			fragment.IsDetached = false;
			MoveTo(fragment, HostState);
		}

		void Remove(Fragment fragment)
		{
			if (!added.Contains(fragment))
				return;
			fragment.Removing = true;
			MoveTo(fragment, Fragment.State.Initializing);
			added.Remove(fragment);
			fragment.Manager = null;
		}

		/// <summary>Moves every added fragment to the given state (the host moved).</summary>
		internal void MoveAll(Fragment.State state)
		{
			foreach (var fragment in added.ToList())
				MoveTo(fragment, fragment.IsDetached && state > Fragment.State.Created ? Fragment.State.Created : state);
		}

		internal void MoveTo(Fragment fragment, Fragment.State target)
		{
			while (fragment.LifecycleState < target)
			{
				switch (fragment.LifecycleState)
				{
					case Fragment.State.Initializing:
						fragment.OnAttach(activity);
						fragment.OnCreate(null);
						fragment.LifecycleState = Fragment.State.Created;
						break;
					case Fragment.State.Created:
						var container = Container(fragment.Id);
						var view = fragment.PerformCreateView(container);
						fragment.View = view;
						if (view != null)
						{
							if (container != null && view.Parent == null)
								container.AddView(view);
							fragment.OnViewCreated(view, null);
						}
						fragment.LifecycleState = Fragment.State.ActivityCreated;
						break;
					case Fragment.State.ActivityCreated:
						fragment.PerformStart();
						break;
					case Fragment.State.Started:
						fragment.PerformResume();
						break;
					default:
						return;
				}
			}
			while (fragment.LifecycleState > target)
			{
				switch (fragment.LifecycleState)
				{
					case Fragment.State.Resumed:
						fragment.PerformPause();
						break;
					case Fragment.State.Started:
						fragment.PerformStop();
						break;
					case Fragment.State.ActivityCreated:
						fragment.PerformDestroyView();
						var view = fragment.View;
						if (view != null && view.Parent is ViewGroup group)
							group.RemoveView(view);
						fragment.View = null;
						fragment.LifecycleState = Fragment.State.Created;
						break;
					case Fragment.State.Created:
						fragment.OnDestroy();
						fragment.LifecycleState = Fragment.State.Initializing;
						break;
					default:
						return;
				}
			}
		}

		/// <summary>Fragments that take part in the options menu: the added ones.</summary>
		internal List<Fragment> Active
		{
			get { return added.ToList(); }
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		internal enum OpKind
		{
			Add,
			Remove,
			Detach,
			Attach,
		}

		internal sealed class Op
		{
			public OpKind Kind;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
		}

		readonly FragmentManager manager;
		bool committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		internal List<Op> Ops { get; } = new List<Op>();

		internal bool AddToStack { get; private set; }

		FragmentTransaction With(OpKind kind, Fragment fragment, int containerId, string tag)
		{
			if (fragment == null)
				throw new ArgumentNullException(nameof(fragment));
			Ops.Add(new Op { Kind = kind, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add(Fragment fragment, string tag)
		{
			return With(OpKind.Add, fragment, 0, tag);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			return With(OpKind.Add, fragment, containerViewId, null);
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			return With(OpKind.Add, fragment, containerViewId, tag);
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			return With(OpKind.Remove, fragment, 0, null);
		}

		public FragmentTransaction Detach(Fragment fragment)
		{
			return With(OpKind.Detach, fragment, 0, null);
		}

		public FragmentTransaction Attach(Fragment fragment)
		{
			return With(OpKind.Attach, fragment, 0, null);
		}

		public FragmentTransaction AddToBackStack(string name)
		{
			// The name is dropped, so the back stack cannot be popped by name as it can on
			// Android.
			AddToStack = true;
			return this;
		}

		void CheckOnce()
		{
			if (committed)
				throw new Java.Lang.IllegalStateException("commit already called");
			committed = true;
		}

		/// <summary>Schedules the transaction on the UI queue, as Android does.</summary>
		public int Commit()
		{
			CheckOnce();
			return manager.Enqueue(this);
		}

		public int CommitAllowingStateLoss()
		{
			return Commit();
		}

		public void CommitNowAllowingStateLoss()
		{
			CheckOnce();
			// The real CommitNowAllowingStateLoss throws IllegalStateException for a transaction
			// added to the back stack; this one runs it and pushes it onto the back stack.
			manager.ExecuteNow(this);
		}
	}
}
