/*
 * Keeps a process-wide set of IRefreshable views that can be re-evaluated together. Views are held
 * through weak references, so registration does not keep a view alive. RefreshViews calls Refresh
 * on each live view, optionally filtered by a predicate, and prunes entries whose target is
 * collected or whose Refresh throws ObjectDisposedException. All access to the set is serialized
 * by locking on it.
 */
using ProjectViewer_android.Classes.License;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProjectViewer_android.Classes.Subscriptions
{
    internal sealed class RefreshableViewsManager
    {
        /// <summary>
        /// volatile makes the double-checked lock in Instance see a fully constructed instance from
        /// other threads.
        /// </summary>
        private static volatile RefreshableViewsManager instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// WeakReference compares by identity, so each Register adds a new entry; a view registered
        /// twice is refreshed twice until one entry is removed.
        /// </summary>
        private readonly HashSet<WeakReference<IRefreshable>> views = new HashSet<WeakReference<IRefreshable>>();

        private RefreshableViewsManager()
        {

        }

        public static RefreshableViewsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new RefreshableViewsManager();
                    }
                }

                return instance;
            }
        }

        public void Register(IRefreshable v)
        {
            lock (views)
            {
                views.Add(new WeakReference<IRefreshable>(v));
            }
        }

        public void Remove(IRefreshable v)
        {
            lock (views)
            {
                // Entries whose target is gone are skipped, not removed; RefreshViews prunes them.
                foreach (var item in views)
                {
                    if (item.TryGetTarget(out IRefreshable refreshable))
                    {
                        if (refreshable == v)
                        {
                            // Returning right after the removal keeps the enumeration from
                            // continuing over the changed set, and only the first matching entry
                            // is removed.
                            views.Remove(item);
                            return;
                        }
                    }
                }
            }
        }

        public void RefreshViews(Predicate<IRefreshable> condition = null)
        {
            List<WeakReference<IRefreshable>> removeList = new List<WeakReference<IRefreshable>>();

            lock (views)
            {
                // Enumerates a copy, so a Refresh that registers or removes views on the same
                // thread (the lock is reentrant) does not change the set being enumerated.
                foreach (var item in views.ToList())
                {
                    if (item.TryGetTarget(out IRefreshable view))
                    {
                        // A null condition refreshes every live view.
                        bool shouldRefresh = condition != null ? condition(view) : true;
                        if (shouldRefresh)
                        {
                            try
                            {
                                view.Refresh();
                            }
                            catch (ObjectDisposedException)
                            {
                                // Exceptions other than ObjectDisposedException leave the loop and
                                // the lock, so the removals collected so far are not applied.
                                removeList.Add(item);
                            }
                        }
                    }
                    else
                    {
                        removeList.Add(item);
                    }
                }

                foreach (var item in removeList)
                {
                    views.Remove(item);
                }
            }
        }
    }
}
