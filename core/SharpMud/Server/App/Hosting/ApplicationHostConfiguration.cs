namespace SharpMud.Server.App.Hosting
{
    using System ;
    using SharpMud.DynamicTyping ;

    /// <summary>
    /// What an application host runs and where it publishes it; saved and loaded as XML.
    /// </summary>
    public class ApplicationHostConfiguration
    {
        private string remotingPoint ;

        /// <summary>
        /// The server application's assembly and type.
        /// </summary>
        public AssembliedTypeLocation ServerAppLocation { get ; set ; }

        /// <summary>
        /// The remoting point as given, such as "tcp://localhost:8085/SharpMud"; "none", in any case,
        /// leaves it null.
        /// </summary>
        public string RemotingPoint
        {
            get { return remotingPoint ; }
            set { remotingPoint = (value != null && value.ToLower () == "none") ? null : value ; }
        }

        /// <summary>
        /// The remoting point as a Uri, or null when there is none.
        /// </summary>
        public Uri RemotingPointUri
        {
            get
            {
                if (RemotingPoint == null || RemotingPoint == String.Empty)
                    return null ;
                return new Uri (RemotingPoint) ;
            }
        }
    }
}
