// Stand-in for the Android platform (Android.App fragments): not the real Android; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

	/// <summary>A fragment: when added, its view (from OnCreateView) goes into its container.</summary>
	public class Fragment : Java.Lang.Object, View.IOnCreateContextMenuListener
	{
		FragmentManager childFragmentManager;
		internal int containerId;
		internal string tag;
		internal bool detached;

		public Fragment () { }

		public Bundle Arguments { get; set; }
		public Activity Activity { get; internal set; }
		public Context Context => Activity;
		public Resources Resources => Resources.Instance;
		public FragmentManager FragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => childFragmentManager ?? (childFragmentManager = new FragmentManager (Activity, this));
		public View View { get; internal set; }
		public bool IsAdded { get; internal set; }
		public bool IsVisible => IsAdded && View != null && View.WindowToken != null && View.Visibility == ViewStates.Visible;
		public LayoutInflater LayoutInflater => LayoutInflater.From (Activity);

		public void StartActivity (Intent intent) => Activity.StartActivity (intent);
		public void StartActivityForResult (Intent intent, int requestCode) => Activity.StartForResult (Activity, this, intent, requestCode);
		/// <summary>
		/// Only makes the view long-clickable. Android also sets this fragment as the view's
		/// context-menu listener, so OnCreateContextMenu is never reached through this stub.
		/// </summary>
		public void RegisterForContextMenu (View view) => view.LongClickable = true;

		public virtual void OnAttach (Context context) { }
		public virtual void OnCreate (Bundle savedInstanceState) { }
		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated (View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated (Bundle savedInstanceState) { }
		public virtual void OnStart () { }
		public virtual void OnResume () { }
		public virtual void OnPause () { }
		public virtual void OnStop () { }
		public virtual void OnDestroyView () { }
		public virtual void OnDestroy () { }
		public virtual void OnDetach () { }
		public virtual void OnConfigurationChanged (Configuration newConfig) { }
		public virtual void OnActivityResult (int requestCode, Result resultCode, Intent data) { }
		public virtual void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }

		/// <summary>Runs the lifecycle up to resumed, putting the view into the container.</summary>
		internal virtual void Attach (ViewGroup container)
		{
			IsAdded = true;
			OnAttach (Activity);
			// savedInstanceState is always null here, so nothing saved by an earlier instance
			// comes back. Android passes the saved state after re-creation.
			OnCreate (null);
			CreateView (container);
		}

		internal void CreateView (ViewGroup container)
		{
			View = OnCreateView (LayoutInflater, container, null);
			if (View != null) {
				if (container != null)
					container.AddView (View);
				OnViewCreated (View, null);
			}
			OnActivityCreated (null);
			OnStart ();
			OnResume ();
		}

		internal virtual void DestroyView ()
		{
			OnPause ();
			OnStop ();
			if (View?.Parent is ViewGroup parent)
				parent.RemoveView (View);
			OnDestroyView ();
			View = null;
		}

		internal virtual void Remove ()
		{
			DestroyView ();
			OnDestroy ();
			OnDetach ();
			IsAdded = false;
			Activity = null;
			FragmentManager = null;
		}
	}

	/// <summary>A fragment that shows a dialog: its view goes into the dialog's window.</summary>
	public class DialogFragment : Fragment
	{
		public Dialog Dialog { get; private set; }
		bool cancelable = true;
		/// <summary>As on Android, a change reaches a dialog that is already made.</summary>
		public bool Cancelable { get => cancelable; set { cancelable = value; Dialog?.SetCancelable (value); } }
		public DialogFragmentStyle Style { get; private set; }
		public int Theme { get; private set; }

		/// <summary>
		/// Style is stored but never applied, and Theme stays as given. When theme is 0, Android
		/// picks a panel theme for NoFrame and NoInput, and it drops the title for NoTitle.
		/// </summary>
		public void SetStyle (DialogFragmentStyle style, int theme) { Style = style; Theme = theme; }

		public virtual Dialog OnCreateDialog (Bundle savedInstanceState) => new Dialog (Activity, Theme);
		public virtual void OnDismiss (IDialogInterface dialog) { }
		public virtual void OnCancel (IDialogInterface dialog) { }

		public virtual void Show (FragmentManager manager, string tag) => manager.BeginTransaction ().Add (this, tag).Commit ();

		public virtual int Show (FragmentTransaction transaction, string tag)
		{
			transaction.Add (this, tag);
			return transaction.Commit ();
		}

		/// <summary>The dialog goes at once; the fragment is removed by a transaction, which runs later, as on Android.</summary>
		public virtual void Dismiss ()
		{
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Dismiss ();
			else if (IsAdded)
				FragmentManager?.BeginTransaction ().Remove (this).Commit ();
		}


		internal override void Attach (ViewGroup container)
		{
			IsAdded = true;
			OnAttach (Activity);
			OnCreate (null);
			Dialog = OnCreateDialog (null);
			Dialog.SetCancelable (Cancelable);
			Dialog.Dismissed = d => {
				if (IsAdded)
					FragmentManager?.BeginTransaction ().Remove (this).Commit ();
				OnDismiss (d);
			};
			Dialog.Canceled = d => OnCancel (d);
			View = OnCreateView (LayoutInflater, null, null);
			if (View != null) {
				Dialog.SetContentView (View);
				OnViewCreated (View, null);
			}
			OnActivityCreated (null);
			OnStart ();
			Dialog.Show ();
			OnResume ();
		}

		/// <summary>
		/// Leaves the dialog showing, so a detach keeps it on screen and only Remove dismisses it.
		/// Android dismisses a DialogFragment's dialog when its view is destroyed.
		/// </summary>
		internal override void DestroyView ()
		{
			OnPause ();
			OnStop ();
			OnDestroyView ();
			View = null;
		}

		internal override void Remove ()
		{
			base.Remove ();
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Dismiss ();
		}
	}

	/// <summary>Keeps the added fragments and the back stack; committed transactions run on the UI queue after the current work.</summary>
	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly Fragment parent;
		internal readonly List<Fragment> added = new List<Fragment> ();
		readonly List<FragmentTransaction> backStack = new List<FragmentTransaction> ();
		readonly List<FragmentTransaction> pending = new List<FragmentTransaction> ();

		internal FragmentManager (Activity activity, Fragment parent) { this.activity = activity; this.parent = parent; }

		public FragmentTransaction BeginTransaction () => new FragmentTransaction (this);
		public int BackStackEntryCount => backStack.Count;

		/// <summary>Undoes the last transaction put on the back stack (a back press does this).</summary>
		public bool PopBackStackImmediate ()
		{
			ExecutePending ();
			if (backStack.Count == 0)
				return false;
			var transaction = backStack[backStack.Count - 1];
			backStack.RemoveAt (backStack.Count - 1);
			transaction.Revert ();
			return true;
		}

		internal void PushBackStack (FragmentTransaction transaction) => backStack.Add (transaction);

		internal void Enqueue (FragmentTransaction transaction)
		{
			pending.Add (transaction);
			if (pending.Count == 1)
				UiQueue.Post (ExecutePending);
		}

		/// <summary>Runs the committed transactions in order (the activity also runs them as it starts and resumes).</summary>
		internal void ExecutePending ()
		{
			while (pending.Count > 0) {
				var transaction = pending[0];
				pending.RemoveAt (0);
				transaction.Run ();
			}
		}

		ViewGroup Container (int containerId)
		{
			if (containerId == 0)
				return null;
			var container = parent != null ? parent.View?.FindViewById<ViewGroup> (containerId) : activity.FindViewById<ViewGroup> (containerId);
			return container ?? throw new ArgumentException ("No view found for id 0x" + containerId.ToString ("x") + " for fragment");
		}

		internal void AddNow (Fragment fragment, int containerId, string tag)
		{
			fragment.Activity = activity;
			fragment.FragmentManager = this;
			fragment.containerId = containerId;
			fragment.tag = tag ?? fragment.tag;
			// A fragment already in the list is added again here. Android throws
			// IllegalStateException for a fragment that is already added.
			added.Add (fragment);
			fragment.Attach (Container (containerId));
		}

		internal void RemoveNow (Fragment fragment)
		{
			if (!added.Remove (fragment))
				return;
			fragment.Remove ();
		}

		internal List<Fragment> InContainer (int containerId) => added.Where (f => f.containerId == containerId && containerId != 0).ToList ();

		internal void DetachNow (Fragment fragment)
		{
			if (fragment.detached)
				return;
			fragment.detached = true;
			fragment.DestroyView ();
		}

		internal void AttachNow (Fragment fragment)
		{
			if (!fragment.detached)
				return;
			fragment.detached = false;
			fragment.CreateView (Container (fragment.containerId));
		}

	}

	public class FragmentTransaction : Java.Lang.Object
	{
		enum Op { Add, Replace, Attach, Detach, Remove }
		sealed class Step
		{
			public Op Op;
			public Fragment Fragment;
			public int ContainerId;
			public string Tag;
			public List<Fragment> Replaced;
		}

		readonly FragmentManager manager;
		readonly List<Step> steps = new List<Step> ();
		bool addToBackStack, committed;

		internal FragmentTransaction (FragmentManager manager) { this.manager = manager; }

		FragmentTransaction Do (Op op, Fragment fragment, int containerId = 0, string tag = null)
		{
			steps.Add (new Step { Op = op, Fragment = fragment, ContainerId = containerId, Tag = tag });
			return this;
		}

		public FragmentTransaction Add (Fragment fragment, string tag) => Do (Op.Add, fragment, 0, tag);
		public FragmentTransaction Replace (int containerViewId, Fragment fragment) => Do (Op.Replace, fragment, containerViewId);
		public FragmentTransaction Attach (Fragment fragment) => Do (Op.Attach, fragment);
		public FragmentTransaction Detach (Fragment fragment) => Do (Op.Detach, fragment);
		public FragmentTransaction Remove (Fragment fragment) => Do (Op.Remove, fragment);
		/// <summary>
		/// The name is dropped here. Android keeps it so that PopBackStack can pop back to that
		/// entry.
		/// </summary>
		public FragmentTransaction AddToBackStack (string name) { addToBackStack = true; return this; }

		/// <summary>Queues the steps to run on the UI queue, as Android does; returns the back stack entry or -1.</summary>
		public int Commit ()
		{
			if (committed)
				throw new Java.Lang.IllegalStateException ("commit already called");
			committed = true;
			manager.Enqueue (this);
			return addToBackStack ? manager.BackStackEntryCount : -1;
		}

		internal void Run ()
		{
			foreach (var step in steps) {
				switch (step.Op) {
				case Op.Add:
					manager.AddNow (step.Fragment, step.ContainerId, step.Tag);
					break;
				case Op.Replace:
					step.Replaced = manager.InContainer (step.ContainerId);
					foreach (var old in step.Replaced)
						manager.RemoveNow (old);
					manager.AddNow (step.Fragment, step.ContainerId, step.Tag);
					break;
				case Op.Attach: manager.AttachNow (step.Fragment); break;
				case Op.Detach: manager.DetachNow (step.Fragment); break;
				case Op.Remove: manager.RemoveNow (step.Fragment); break;
				}
			}
			if (addToBackStack)
				manager.PushBackStack (this);
		}

		/// <summary>Undoes the steps, last first (a back press on the back stack).</summary>
		internal void Revert ()
		{
			for (int i = steps.Count - 1; i >= 0; i--) {
				var step = steps[i];
				switch (step.Op) {
				case Op.Add: manager.RemoveNow (step.Fragment); break;
				case Op.Replace:
					manager.RemoveNow (step.Fragment);
					foreach (var old in step.Replaced)
						manager.AddNow (old, step.ContainerId, old.tag);
					break;
				case Op.Attach: manager.DetachNow (step.Fragment); break;
				case Op.Detach: manager.AttachNow (step.Fragment); break;
				case Op.Remove: manager.AddNow (step.Fragment, step.Fragment.containerId, step.Fragment.tag); break;
				}
			}
		}
	}
}
