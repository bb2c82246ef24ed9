using System;
using System.Collections.Generic;
using Android.App;

namespace ProjectViewer_android.Classes.Velvario
{
    /// <summary>
    /// Runs actions on the UI thread of the current activity. While the app is paused the actions
    /// are queued, and the activity runs them when it resumes (ExecuteQueuedActions).
    /// </summary>
    public class SafeRunOnUiThread
    {
        private readonly Queue<Action> queuedActions = new Queue<Action>();
        private readonly object syncRoot = new object();

        public void Execute(Action action)
        {
            lock (syncRoot)
            {
                if (AppActivity.appActivity == null || AppActivity.appActivity.IsPaused)
                {
                    queuedActions.Enqueue(action);
                    return;
                }
            }

            AppActivity.GetActivity().RunOnUiThread(action);
        }

        public void ExecuteQueuedActions()
        {
            Action[] actions;
            lock (syncRoot)
            {
                actions = queuedActions.ToArray();
                queuedActions.Clear();
            }

            Activity activity = AppActivity.GetActivity();
            foreach (Action action in actions)
            {
                activity.RunOnUiThread(action);
            }
        }
    }
}
