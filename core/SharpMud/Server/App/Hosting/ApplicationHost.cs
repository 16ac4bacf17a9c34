namespace SharpMud.Server.App.Hosting
{
    using System ;
    using System.Threading ;
    using log4net ;

    /// <summary>
    /// Hosts one server application: loads it from the configuration and waits for it to stop.
    /// </summary>
    public class ApplicationHost
    {
        private static readonly ILog log = LogManager.GetLogger ("SharpMud.Server.App.Hosting") ;

        private ApplicationHostConfiguration configuration ;

        /// <summary>
        /// Makes a host with no configuration loaded.
        /// </summary>
        public ApplicationHost ()
        {
        }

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
        /// Loads the configured server application as AppExecHandle.
        /// </summary>
        public void Initialize ()
        {
            log.Info ("Loading " + configuration.ServerAppLocation.Type + " from " + configuration.ServerAppLocation.Assembly) ;
            AppExecHandle = (IAppExecutionHandle) configuration.ServerAppLocation.CreateInstance () ;
        }

        /// <summary>
        /// Blocks until the server application is stopping or stopped.
        /// </summary>
        public void WaitForServerStop ()
        {
            while (AppExecHandle.Status != AppStatus.Stopping && AppExecHandle.Status != AppStatus.Stopped)
                Thread.Sleep (200) ;
        }
    }
}
