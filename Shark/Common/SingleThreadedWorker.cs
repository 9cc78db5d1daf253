using System;
using System.Threading;

namespace Shark.Common
{
    /// <summary>
    /// Base class for a class that wants to have a working thread
    /// </summary>
    /// <remarks>
    /// This class uses <c>Thread.Abort()</c> to kill the thread.
    /// If the <c>WorkOnce()</c> method uses a resource that is supposed to be freed in case
    /// the thread is aborted they might not get freed.
    /// You are adviced to free resources in a <c>finally</c> block that will not get aborted.
    /// </remarks>
    public abstract class SingleThreadedWorker
    {
        /// <summary>
        /// Null until the first Start; a stopped thread object is kept, so IsRunning and Stop check
        /// IsAlive rather than null alone.
        /// </summary>
        private Thread Worker = null;
        /// <summary>
        /// Read by the worker loop between WorkOnce calls; Stop clears it before aborting so a loop
        /// that survives the abort still exits after its current pass.
        /// </summary>
        private bool Continue = false;

        /// <summary>
        /// Start Working Thread
        /// </summary>
        public void Start()
        {
            // if already running
            if (Worker != null && Worker.IsAlive) return;

            // start up
            Log<SingleThreadedWorker>.Information("Starting thread for instance of class " + GetType().FullName);
            Continue = true;
            Worker = new Thread(WorkerThread);
            Worker.Start();
            // Start blocks until the new thread reports alive, so IsRunning is true as soon as
            // Start returns.
            while (!Worker.IsAlive)
                Thread.Sleep(100);
            Log<SingleThreadedWorker>.Information("Thread for instance of class " + GetType().FullName + " is started");
        }
        /// <summary>
        /// check if the thread is running
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return Worker != null && Worker.IsAlive;
            }
        }
        /// <summary>
        /// Stop the worker and wait for the thread to end
        /// </summary>
        public void Stop()
        {
            // if not runing
            if (Worker == null || !Worker.IsAlive) return;

            // stopping the worker
            Log<SingleThreadedWorker>.Information("Stopping thread for instance of " + GetType().FullName);
            Continue = false;
            try
            {
                // Abort interrupts WorkOnce wherever it is; only finally blocks are sure to
                // finish, which is why Shutdown runs in one.
                Worker.Abort();
            }
            catch (NotSupportedException)
            {
                // ignore
            }
            // wait for the thread to stop
            while (Worker.IsAlive)
                Thread.Sleep(100);
            Log<SingleThreadedWorker>.Information("Thread for instance of class " + GetType().FullName + " is stopped");
        }

        /// <summary>
        /// Working Thread
        /// </summary>
        private void WorkerThread()
        {
            // Shutdown runs on every exit path, including an abort or an exception thrown by
            // Startup or WorkOnce; other exceptions still end the thread after Shutdown.
            try
            {
                // startup
                Startup();

                // main loop
                while (Continue) WorkOnce();
            }
            catch (ThreadAbortException)
            {
                // ignore
            }
            finally
            {
                // shut down
                Shutdown();
            }
        }
        /// <summary>
        /// Derived classes should override this function to do their work
        /// </summary>
        /// <remarks>
        /// If using <c>Thread.Abort()</c>, this method should not return
        /// any unwanted elements. If they do, dispose of them in a finally
        /// block, that will not be aborted. (<c>catch (ThreadAbortException) {}</c>
        /// will be aborted.)
        /// </remarks>
        protected abstract void WorkOnce();
        /// <summary>
        /// Optionally derived classes should override this function to do call when starting working thread
        /// </summary>
        protected virtual void Startup() { }
        /// <summary>
        /// Optionally Derived classes should override this function to do call when shuting down working thread
        /// </summary>
        protected virtual void Shutdown() { }
    }
}
