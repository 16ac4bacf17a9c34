namespace SharpMud.Server.App
{
    using System ;

    /// <summary>
    /// Controls a hosted server application, locally or through .NET Remoting.
    /// </summary>
    public interface IAppExecutionHandle : IDisposable
    {
        /// <summary>
        /// Prepares the server application before its first start.
        /// </summary>
        void Initialize () ;

        /// <summary>
        /// Starts the server application.
        /// </summary>
        void Start () ;

        /// <summary>
        /// Stops the server application.
        /// </summary>
        void Stop () ;

        /// <summary>
        /// Pauses the running server application.
        /// </summary>
        void Pause () ;

        /// <summary>
        /// Resumes the paused server application.
        /// </summary>
        void Resume () ;

        /// <summary>
        /// The current state of the server application.
        /// </summary>
        AppStatus Status { get ; }
    }
}
