namespace SharpMud.Server.App.Hosting
{
    using System ;
    using System.IO ;
    using System.Runtime.Remoting ;
    using System.Runtime.Remoting.Channels ;
    using System.Runtime.Remoting.Channels.Http ;
    using System.Runtime.Remoting.Channels.Ipc ;
    using System.Runtime.Remoting.Channels.Tcp ;
    using System.Threading ;
    using log4net ;

    /// <summary>
    /// Hosts one server application: loads it from the configuration and waits for it to stop.
    /// </summary>
    public class ApplicationHost
    {
        private static readonly ILog log = LogManager.GetLogger ("SharpMud.Server.App.Hosting") ;

        private ApplicationHostConfiguration configuration ;

        // Locked, and kept from collection, while this host runs; the lock ends with the process.
        private FileStream hostLock ;

        /// <summary>
        /// The folder that the program runs from, where its configuration files are looked for.
        /// </summary>
        public string RootConfigFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory ; }
        }

        /// <summary>
        /// The loaded server application, once Initialize has run.
        /// </summary>
        public IAppExecutionHandle AppExecHandle { get ; private set ; }

        /// <summary>
        /// Takes the configuration that Initialize uses.
        /// </summary>
        public void LoadConfiguration (ApplicationHostConfiguration configuration)
        {
            this.configuration = configuration ;
        }

        /// <summary>
        /// Loads the configured server application as AppExecHandle and, when the configuration has
        /// a remoting point, publishes it there for the life of the host. Throws
        /// HostAlreadyPresentException, before anything is loaded, when another process of this
        /// machine runs a host.
        /// </summary>
        public void Initialize ()
        {
            hostLock = new FileStream (Path.Combine (Path.GetTempPath (), "SharpMud.Server.App.Host.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite) ;
            try
            {
                hostLock.Lock (0, 1) ;
            }
            catch (IOException)
            {
                hostLock.Close () ;
                throw new HostAlreadyPresentException () ;
            }

            log.Info ("Loading " + configuration.ServerAppLocation.Type + " from " + configuration.ServerAppLocation.Assembly) ;
            AppExecHandle = (IAppExecutionHandle) configuration.ServerAppLocation.CreateInstance () ;

            Uri remotingPoint = configuration.RemotingPointUri ;
            if (remotingPoint == null)
                return ;

            IChannel channel ;
            switch (remotingPoint.Scheme.ToLower ())
            {
                case "http":
                    channel = new HttpChannel (remotingPoint.Port) ;
                    break ;

                case "tcp":
                    channel = new TcpChannel (remotingPoint.Port) ;
                    break ;

                case "ipc":
                    channel = new IpcChannel (remotingPoint.Host) ;
                    break ;

                default:
                    throw new InvalidOperationException ("Unknown remoting protocol: " + remotingPoint.Scheme) ;
            }

            ChannelServices.RegisterChannel (channel, false) ;
            RemotingServices.Marshal ((MarshalByRefObject) AppExecHandle, remotingPoint.AbsolutePath.TrimStart ('/'), typeof (IAppExecutionHandle)) ;
            log.Info ("Published at " + remotingPoint) ;
        }

        /// <summary>
        /// Blocks until the server application is stopping or stopped, then a second more, so that
        /// remote monitors, which poll every 500 ms, see the stop before the host's process ends.
        /// </summary>
        public void WaitForServerStop ()
        {
            while (AppExecHandle.Status != AppStatus.Stopping && AppExecHandle.Status != AppStatus.Stopped)
                Thread.Sleep (200) ;
            Thread.Sleep (1000) ;
        }
    }
}
