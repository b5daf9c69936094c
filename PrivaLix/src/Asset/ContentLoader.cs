/*
 * Queues typed asset-load requests and works through them one at a time from the front of the
 * queue. Loading runs either on a background thread that polls every millisecond or, when not
 * multithreaded, inside Update on the caller's thread. Update hands the head job's result to its
 * callback once it has loaded or failed, and only then removes it, so jobs complete in the order
 * they were queued and at most one per Update call. The job list is the shared state and is
 * guarded by locking on the list itself.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System.Threading;

namespace PrivaLix.Asset
{
    public class ContentLoader
    {
        // content manager
        ContentManager _contentManager;
        // job list
        List<ContentLoaderJobBase> _jobList;
        // loading thread
        Thread _loadingThread;

        #region Properties
        public ContentManager ContentManager
        {
            get { return _contentManager; }
        }

        public bool IsMultithreaded
        {
            get { return (_loadingThread != null); }
        }

        public int JobCount
        {
            get { return _jobList.Count; }
        }
        #endregion

        public ContentLoader(ContentManager contentManager, bool bMultithreaded)
        {
            _contentManager = contentManager;
            _jobList = new List<ContentLoaderJobBase>(4);

            if (bMultithreaded)
            {
                // Background, so the endless polling loop in DoWork does not keep the process
                // alive at exit.
                _loadingThread = new Thread(DoWork);
                _loadingThread.IsBackground = true;
                _loadingThread.Start();
            }
        }

        public void Load<T>(string assetPath, Action<string, T> loadCompleteCallback)
        {
            lock (_jobList)
            {
                _jobList.Add(new ContentLoaderJob<T>(assetPath, loadCompleteCallback));
            }
        }

        public void Update()
        {
            if (_contentManager != null)
            {
                // process on main thread if necessary
                if (_loadingThread == null)
                {
                    // Loading runs before the completion check, so on a single thread a job can
                    // load and complete within the same Update call.
                    DoLoad();
                }

                lock (_jobList)
                {
                    if (_jobList.Count > 0)
                    {
                        ContentLoaderJobBase job = _jobList[0];

                        if (job.LoadedObject != null || job.LoadFailed)
                        {
                            // The callback runs on the thread calling Update, while the job list
                            // lock is held. A failed job passes null.
                            job.OnLoadComplete(job.LoadedObject);
                            _jobList.Remove(job);
                        }
                    }
                }
            }
            else if (_jobList.Count > 0)
            {
                // fail jobs if no content manager is available
                ContentLoaderJobBase job = _jobList[0];

                job.OnLoadComplete(null);
                _jobList.Remove(job);
            }
        }

        private void DoLoad()
        {
            lock (_jobList)
            {
                if (_jobList.Count > 0)
                {
                    // Only the head job is loaded; it stays at the front until Update removes it.
                    ContentLoaderJobBase job = _jobList[0];

                    try
                    {
                        job.LoadAssetFromContentManager(_contentManager);
                    }
                    catch (ContentLoadException)
                    {
                        // A missing or broken asset fails its job, so the queue goes on.
                        job.LoadFailed = true;
                    }
                }
            }
        }

        private void DoWork()
        {
            while (true)
            {
                DoLoad();
                // Sleeping one millisecond between passes keeps the loop from spinning a core and
                // releases the lock so Load and Update can take it.
                Thread.Sleep(1);
            }
        }
    }
}
