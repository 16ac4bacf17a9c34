namespace SharpMud.Server.App.Hosting
{
    using System ;

    /// <summary>
    /// Thrown when an application host is already running on this machine.
    /// </summary>
    public class HostAlreadyPresentException : Exception
    {
        /// <summary>
        /// Makes the exception with its standard message.
        /// </summary>
        public HostAlreadyPresentException ()
            : base ("An application host is already running on this machine.")
        {
        }
    }
}
