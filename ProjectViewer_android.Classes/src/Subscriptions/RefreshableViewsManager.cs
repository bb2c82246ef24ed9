/*
 * A lazily created singleton that keeps weak references to IRefreshable views, so registration
 * does not keep a view alive. RefreshViews calls Refresh on each live view that passes an optional
 * filter. In the same pass it drops entries whose target was collected or whose Refresh threw
 * ObjectDisposedException. All access to the set is locked on the set itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectViewer_android.Classes.Subscriptions
{
    internal sealed class RefreshableViewsManager
    {
        private static volatile RefreshableViewsManager instance;
        private static object syncRoot = new Object();
        private readonly HashSet<WeakReference<IRefreshable>> views = new HashSet<WeakReference<IRefreshable>>();

        private RefreshableViewsManager() { }

        public static RefreshableViewsManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field plus the second null test inside the
                // lock ensure only one instance is created.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new RefreshableViewsManager();
                        }
                    }
                }

                return instance;
            }
        }

        public void Register(IRefreshable v)
        {
            lock (views)
            {
                // Each call wraps the view in a new WeakReference, which compares by reference, so
                // registering the same view twice creates two entries.
                views.Add(new WeakReference<IRefreshable>(v));
            }
        }

        public void Remove(IRefreshable v)
        {
            lock (views)
            {
                foreach (var weakRef in views)
                {
                    // Returning right after the removal stops the loop from continuing over the
                    // set it has just modified; only the first matching entry is removed.
                    if (weakRef.TryGetTarget(out var e))
                    {
                        if (e == v)
                        {
                            views.Remove(weakRef);
                            return;
                        }
                    }
                }
            }
        }

        public void RefreshViews(Predicate<IRefreshable> condition = null)
        {
            List<WeakReference<IRefreshable>> viewsToBeRemoved = new List<WeakReference<IRefreshable>>();

            lock (views)
            {
                // Iterating a copy lets a Refresh that registers new views, re-entering the lock
                // on the same thread, change the set without breaking the loop.
                foreach (var weakRef in views.ToList())
                {
                    if (weakRef.TryGetTarget(out var e))
                    {
                        // A null condition yields null, and null != false is true, so every live
                        // view is refreshed; otherwise only views for which the predicate returns
                        // true are refreshed.
                        if (condition?.Invoke(e) != false)
                        {
                            try
                            {
                                e.Refresh();
                            }
                            catch (ObjectDisposedException)
                            {
                                viewsToBeRemoved.Add(weakRef);
                            }
                        }
                    }
                    else
                        viewsToBeRemoved.Add(weakRef);
                }

                foreach (var weakRef in viewsToBeRemoved)
                {
                    views.Remove(weakRef);
                }
            }
        }
    }
}
