// Stand-in for a mudlib, the game's server that the console hosts: it serves nothing and only
// logs each transition, so that the host and its remote control have a server application to run.
namespace SharpMud.StandIn
{
    using log4net ;
    using SharpMud.Server.App ;

    /// <summary>
    /// A server application that logs each transition and does nothing else.
    /// </summary>
    public class Mudlib : Application
    {
        private static readonly ILog log = LogManager.GetLogger ("SharpMud.StandIn.Mudlib") ;

        /// <summary>
        /// Logs the initialization.
        /// </summary>
        protected override void OnInitialize ()
        {
            log.Info ("Stand-in mudlib initialized.") ;
        }

        /// <summary>
        /// Logs the start.
        /// </summary>
        protected override void OnStart ()
        {
            log.Info ("Stand-in mudlib started.") ;
        }

        /// <summary>
        /// Logs the stop.
        /// </summary>
        protected override void OnStop ()
        {
            log.Info ("Stand-in mudlib stopped.") ;
        }

        /// <summary>
        /// Logs the pause.
        /// </summary>
        protected override void OnPause ()
        {
            log.Info ("Stand-in mudlib paused.") ;
        }

        /// <summary>
        /// Logs the resume.
        /// </summary>
        protected override void OnResume ()
        {
            log.Info ("Stand-in mudlib resumed.") ;
        }

        /// <summary>
        /// Logs the disposal.
        /// </summary>
        protected override void OnDispose ()
        {
            log.Info ("Stand-in mudlib disposed.") ;
        }
    }
}
