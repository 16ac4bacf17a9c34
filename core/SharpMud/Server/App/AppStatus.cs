namespace SharpMud.Server.App
{
    /// <summary>
    /// The states that a server application's execution handle passes through.
    /// </summary>
    public enum AppStatus
    {
        /// <summary>
        /// Not running: the state before the first start and after a stop.
        /// </summary>
        Stopped,

        /// <summary>
        /// Started and serving.
        /// </summary>
        Running,

        /// <summary>
        /// Started, but paused until it is resumed.
        /// </summary>
        Paused,

        /// <summary>
        /// On the way from running or paused to stopped.
        /// </summary>
        Stopping
    }
}
