namespace SharpMud.Server.App
{
    using System ;
    using System.IO ;

    /// <summary>
    /// The base class of a server application ("mudlib"). It is its own execution handle: it keeps
    /// the status and calls the hooks that a server application overrides. An action that does not
    /// fit the current status does nothing.
    /// </summary>
    public abstract class Application : MarshalByRefObject, IAppExecutionHandle
    {
        private readonly object statusLock = new object () ;
        private volatile AppStatus status = AppStatus.Stopped ;

        /// <summary>
        /// The current state of the server application.
        /// </summary>
        public AppStatus Status
        {
            get { return status ; }
        }

        /// <summary>
        /// Prepares the server application before its first start.
        /// </summary>
        public void Initialize ()
        {
            lock (statusLock)
            {
                OnInitialize () ;
            }
        }

        /// <summary>
        /// Starts a stopped server application.
        /// </summary>
        public void Start ()
        {
            lock (statusLock)
            {
                if (status != AppStatus.Stopped)
                    return ;
                OnStart () ;
                status = AppStatus.Running ;
            }
        }

        /// <summary>
        /// Stops a running or paused server application, going through Stopping to Stopped.
        /// </summary>
        public void Stop ()
        {
            lock (statusLock)
            {
                if (status == AppStatus.Stopped || status == AppStatus.Stopping)
                    return ;
                status = AppStatus.Stopping ;
                OnStop () ;
                status = AppStatus.Stopped ;
            }
        }

        /// <summary>
        /// Pauses a running server application.
        /// </summary>
        public void Pause ()
        {
            lock (statusLock)
            {
                if (status != AppStatus.Running)
                    return ;
                OnPause () ;
                status = AppStatus.Paused ;
            }
        }

        /// <summary>
        /// Resumes a paused server application.
        /// </summary>
        public void Resume ()
        {
            lock (statusLock)
            {
                if (status != AppStatus.Paused)
                    return ;
                OnResume () ;
                status = AppStatus.Running ;
            }
        }

        /// <summary>
        /// Releases what the server application holds; the handle is not used afterwards.
        /// </summary>
        public void Dispose ()
        {
            lock (statusLock)
            {
                OnDispose () ;
            }
        }

        /// <summary>
        /// Called by Initialize.
        /// </summary>
        protected abstract void OnInitialize () ;

        /// <summary>
        /// Called by Start, before the status becomes Running.
        /// </summary>
        protected abstract void OnStart () ;

        /// <summary>
        /// Called by Stop, while the status is Stopping.
        /// </summary>
        protected abstract void OnStop () ;

        /// <summary>
        /// Called by Pause, before the status becomes Paused.
        /// </summary>
        protected abstract void OnPause () ;

        /// <summary>
        /// Called by Resume, before the status becomes Running again.
        /// </summary>
        protected abstract void OnResume () ;

        /// <summary>
        /// Called by Dispose.
        /// </summary>
        protected abstract void OnDispose () ;

        /// <summary>
        /// Gives no lease, so that a handle published through remoting lives as long as its host.
        /// </summary>
        public override object InitializeLifetimeService ()
        {
            return null ;
        }

        /// <summary>
        /// Gives the path of the file in <paramref name="folder"/> whose name matches
        /// <paramref name="fileName"/> regardless of case, else the folder joined with the name.
        /// </summary>
        public static string GetSubfileIntelligently (string folder, string fileName)
        {
            if (Directory.Exists (folder))
            {
                foreach (string file in Directory.GetFiles (folder))
                {
                    if (String.Compare (Path.GetFileName (file), fileName, StringComparison.OrdinalIgnoreCase) == 0)
                        return file ;
                }
            }

            return Path.Combine (folder, fileName) ;
        }
    }
}
