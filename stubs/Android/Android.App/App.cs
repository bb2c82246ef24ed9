// Stand-in for the Android platform (Android.App: Activity, Application, Dialog, AlertDialog, ProgressDialog): not the real Android; see README.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	public sealed class ActionBar : Java.Lang.Object { }

	/// <summary>The application context (Application.Context).</summary>
	public class Application : Context
	{
		static readonly Application instance = new Application ();
		public static Context Context => instance;
	}

	/// <summary>An activity: a window whose content the app sets; the stand-in drives its lifecycle.</summary>
	public class Activity : Context
	{
		FragmentManager fragmentManager;
		internal bool finished, inBackground;

		public Activity ()
		{
			Window = new Window (this, true);
			Window.DecorView.SetBackgroundColor (Android.Graphics.Color.White);
		}

		public Window Window { get; }
		public Intent Intent { get; set; }
		public Looper MainLooper => Looper.MainLooper;
		public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager (this, null));
		public View CurrentFocus => Window.CurrentFocus;
		public LayoutInflater LayoutInflater => LayoutInflater.From (this);

		public void SetContentView (int layoutResID) => Window.SetContentView (LayoutInflater.Inflate (layoutResID, null));
		public void SetContentView (View view) => Window.SetContentView (view);
		public T FindViewById<T> (int id) where T : View => Window.FindViewById<T> (id);
		public View FindViewById (int id) => Window.DecorView.FindViewById (id);

		public ISharedPreferences GetPreferences (FileCreationMode mode) => GetSharedPreferences (GetType ().Name, mode);

		/// <summary>Runs the action now when called on the UI thread, else queues it there.</summary>
		public void RunOnUiThread (Action action)
		{
			if (UiQueue.IsUiThread)
				action ();
			else
				UiQueue.Post (action);
		}


		public void StartActivityForResult (Intent intent, int requestCode) => StartForResult (this, null, intent, requestCode);

		internal static void StartForResult (Activity activity, Fragment fragment, Intent intent, int requestCode)
		{
			if (intent.Component != null) {
				Post (intent);
				return;
			}
			Host.PendingRequests.Add (new Host.PendingRequest { Activity = activity, Fragment = fragment, RequestCode = requestCode, Intent = intent.Target });
		}

		/// <summary>Starts the activity an intent names after the current work, as Android does; other intents go to other apps.</summary>
		internal static void Post (Intent intent)
		{
			if (intent.Component == null) {
				if (intent.Action == null)
					throw new ActivityNotFoundException ("No Activity found to handle " + intent);
				Host.ExternalIntents.Add (intent);
				return;
			}
			if (!typeof (Activity).IsAssignableFrom (intent.Component))
				throw new ActivityNotFoundException ("Unable to find explicit activity class " + intent.Component.FullName);
			UiQueue.Post (() => Start (intent));
		}

		/// <summary>Creates the activity and runs it up to resumed; the one before it pauses and stops.</summary>
		internal static Activity Start (Intent intent)
		{
			if (!typeof (Activity).IsAssignableFrom (intent.Component))
				throw new ActivityNotFoundException ("Unable to find explicit activity class " + intent.Component.FullName);
			var activity = (Activity) Activator.CreateInstance (intent.Component);
			activity.Intent = intent;
			var previous = Host.CurrentActivity;
			previous?.OnPause ();
			Host.Activities.Add (activity);
			UiQueue.MarkUiThread ();
			activity.OnCreate (null);
			activity.fragmentManager?.ExecutePending ();
			activity.OnStart ();
			activity.OnResume ();
			activity.fragmentManager?.ExecutePending ();
			previous?.SaveStateAndStop ();
			activity.Window.DecorView.RequestLayout ();
			return activity;
		}

		public void Finish ()
		{
			if (finished)
				return;
			finished = true;
			bool wasCurrent = Host.CurrentActivity == this;
			// Runs OnPause, OnStop and OnDestroy at once, before the next activity resumes.
			// Android finishes later and resumes the next activity before stopping and destroying
			// this one.
			if (wasCurrent && !inBackground)
				OnPause ();
			if (!inBackground)
				OnStop ();
			OnDestroy ();
			Host.Activities.Remove (this);
			if (wasCurrent && Host.CurrentActivity is Activity next) {
				next.OnRestart ();
				next.OnStart ();
				next.OnResume ();
				next.Window.DecorView.RequestLayout ();
			}
		}

		public void FinishAffinity ()
		{
			foreach (var activity in Host.Activities.ToArray ())
				activity.Finish ();
		}

		/// <summary>The task goes behind other apps: its visible activity stops but stays, until the user brings the task back.</summary>
		public bool MoveTaskToBack (bool nonRoot)
		{
			// nonRoot is ignored and the top activity goes back whichever activity is called,
			// unlike Android, where with nonRoot false only a task's root activity moves the task.
			var top = Host.CurrentActivity;
			if (top == null || top.inBackground)
				return false;
			top.inBackground = true;
			top.OnPause ();
			top.SaveStateAndStop ();
			return true;
		}

		/// <summary>The user opens the app again (from the launcher or the recent apps): its stopped activity restarts.</summary>
		internal void BringToFront ()
		{
			if (!inBackground)
				return;
			inBackground = false;
			OnRestart ();
			OnStart ();
			OnResume ();
			Window.DecorView.RequestLayout ();
		}

		/// <summary>An activity that goes to the back keeps its state before it stops, as Android asks it to.</summary>
		void SaveStateAndStop ()
		{
			OnSaveInstanceState (new Bundle ());
			OnStop ();
		}

		public virtual void OnBackPressed ()
		{
			if (!FragmentManager.PopBackStackImmediate ())
				Finish ();
		}

		/// <summary>Delivers a result to this activity (the host answers a pending request through this).</summary>
		internal void DeliverResult (int requestCode, Result resultCode, Intent data) => OnActivityResult (requestCode, resultCode, data);
		internal void DeliverPermissionsResult (int requestCode, string[] permissions, Permission[] grantResults) => OnRequestPermissionsResult (requestCode, permissions, grantResults);

		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnRestart () { }
		protected virtual void OnResume () { }
		protected virtual void OnPause () { }
		protected virtual void OnStop () { }
		protected virtual void OnDestroy () { }
		protected virtual void OnNewIntent (Intent intent) { }
		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data) { }
		protected virtual void OnSaveInstanceState (Bundle outState) { }
		public virtual void OnSaveInstanceState (Bundle outState, PersistableBundle outPersistentState) { }
		public virtual void OnRestoreInstanceState (Bundle savedInstanceState, PersistableBundle persistentState) { }
		public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, Permission[] grantResults) { }
		public virtual void OnConfigurationChanged (Android.Content.Res.Configuration newConfig) { }
	}

	/// <summary>A dialog window: Show puts it in Host.Dialogs, Dismiss takes it out.</summary>
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		bool cancelable = true;

		public Dialog (Context context) : this (context, 0) { }
		/// <summary>
		/// themeResId is ignored in this stub, unlike Android, which applies the theme.
		/// </summary>
		public Dialog (Context context, int themeResId)
		{
			Context = context;
			Window = new Window (context, false);
		}

		public Context Context { get; }
		public Window Window { get; }
		public bool IsShowing { get; private set; }
		public View CurrentFocus => Window.CurrentFocus;
		public bool CanceledOnTouchOutside { get; private set; } = true;
		public event EventHandler DismissEvent;
		internal Action<Dialog> Dismissed;
		internal Action<Dialog> Canceled;

		/// <summary>
		/// Gives true for any feature, unlike Android, which reports whether the feature is
		/// supported.
		/// </summary>
		public bool RequestWindowFeature (int featureId) => true;
		public void SetContentView (View view) => Window.SetContentView (view);
		public void SetContentView (int layoutResID) => Window.SetContentView (LayoutInflater.From (Context).Inflate (layoutResID, null));
		public T FindViewById<T> (int id) where T : View => Window.FindViewById<T> (id);
		public void SetCancelable (bool flag) => cancelable = flag;
		public void SetCanceledOnTouchOutside (bool cancel) => CanceledOnTouchOutside = cancel;

		public virtual void Show ()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			// OnCreate runs on every Show after a Dismiss, unlike Android, which creates a dialog
			// once.
			OnCreate (null);
			Host.Dialogs.Add (this);
			Host.Windows.Add (this);
			OnStart ();
			Window.DecorView.RequestLayout ();
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Host.Dialogs.Remove (this);
			Host.Windows.Remove (this);
			OnStop ();
			DismissEvent?.Invoke (this, EventArgs.Empty);
			Dismissed?.Invoke (this);
		}

		/// <summary>Back press or a touch outside: cancels when the dialog is cancelable.</summary>
		public void Cancel ()
		{
			// Android's Cancel dismisses even when the dialog is not cancelable; here it then does
			// nothing.
			if (!cancelable)
				return;
			Canceled?.Invoke (this);
			Dismiss ();
		}

		public virtual void OnBackPressed () => Cancel ();
		/// <summary>
		/// Always false, so a touch outside never cancels, unlike Android.
		/// </summary>
		public virtual bool OnTouchEvent (MotionEvent e) => false;
		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnStop () { }
	}

	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	/// <summary>A dialog with a title, a message or a view, and up to three buttons (ids android:id/button1..3).</summary>
	public class AlertDialog : Dialog
	{
		readonly Builder builder;

		internal AlertDialog (Builder builder) : base (builder.context)
		{
			this.builder = builder;
			var layout = new LinearLayout (Context) { Orientation = Orientation.Vertical };
			if (builder.title != null)
				layout.AddView (new TextView (Context) { Id = Android.Resource.Id.Title, Text = builder.title });
			if (builder.message != null)
				layout.AddView (new TextView (Context) { Id = Android.Resource.Id.Message, Text = builder.message });
			if (builder.view != null)
				layout.AddView (builder.view);
			AddButton (layout, Android.Resource.Id.Button1, builder.positive, builder.positiveHandler, DialogButtonType.Positive);
			AddButton (layout, Android.Resource.Id.Button2, builder.negative, builder.negativeHandler, DialogButtonType.Negative);
			AddButton (layout, Android.Resource.Id.Button3, builder.neutral, builder.neutralHandler, DialogButtonType.Neutral);
			SetContentView (layout);
			SetCancelable (builder.cancelable);
		}

		void AddButton (LinearLayout layout, int id, string text, EventHandler<DialogClickEventArgs> handler, DialogButtonType which)
		{
			if (text == null)
				return;
			var button = new Button (Context) { Id = id, Text = text };
			button.Click += (s, e) => {
				handler?.Invoke (this, new DialogClickEventArgs ((int) which));
				Dismiss ();
			};
			layout.AddView (button);
		}


		public class Builder : Java.Lang.Object
		{
			internal readonly Context context;
			internal string title, message, positive, negative, neutral;
			internal EventHandler<DialogClickEventArgs> positiveHandler, negativeHandler, neutralHandler;
			internal View view;
			internal bool cancelable = true;

			public Builder (Context context) { this.context = context; }
			public Builder (Context context, int themeResId) : this (context) { }

			public Builder SetTitle (string title) { this.title = title; return this; }
			public Builder SetTitle (int titleId) => SetTitle (context.GetString (titleId));
			public Builder SetMessage (string message) { this.message = message; return this; }
			public Builder SetMessage (int messageId) => SetMessage (context.GetString (messageId));
			public Builder SetView (View view) { this.view = view; return this; }
			public Builder SetCancelable (bool cancelable) { this.cancelable = cancelable; return this; }
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { positive = text; positiveHandler = handler; return this; }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { negative = text; negativeHandler = handler; return this; }
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { neutral = text; neutralHandler = handler; return this; }
			public AlertDialog Create () => new AlertDialog (this);

			public AlertDialog Show ()
			{
				var dialog = Create ();
				dialog.Show ();
				return dialog;
			}
		}
	}

	/// <summary>A dialog with a title and a message that tells the user to wait.</summary>
	public class ProgressDialog : AlertDialog
	{
		ProgressDialog (Builder builder) : base (builder) { }

		public static ProgressDialog Show (Context context, string title, string message)
		{
			// Only a title and message are shown here; Android's progress dialog also shows a
			// progress indicator.
			var builder = new Builder (context).SetTitle (title).SetMessage (message).SetCancelable (false);
			var dialog = new ProgressDialog (builder);
			dialog.Show ();
			return dialog;
		}
	}
}
