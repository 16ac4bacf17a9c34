/*
 * Parses the command line of a console front end and then does one of two things: runs a server
 * application host in this process, or sends a control command to a running host over .NET
 * Remoting. Main checks the first argument and hands the whole array to one of two parsers. Each
 * parser validates the remaining tokens and calls the matching worker overload of Do_Execute or
 * Do_Connect. All paths share the static AppHost, which the static constructor creates together
 * with the log4net console setup before Main runs. When another host instance is already present,
 * Do_Execute falls back to Do_Connect: it asks that instance to start and then monitors it until
 * it stops.
 */
namespace SharpMud.Server.App.Console
{
    using System ;
    using System.IO ;
    using System.Threading ;
    using log4net ;
    using log4net.Config ;
    using log4net.Layout ;
    using log4net.Appender ;
    using System.Xml ;
    using System.Xml.Serialization ;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Http;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Remoting.Channels.Tcp;

    using SharpMud.DynamicTyping ;

    using SharpMud.Server.App.Hosting ;

    /// <summary>
    /// Entry class whose fields and methods are all static; the private constructor keeps it from
    /// being instantiated.
    /// </summary>
    public class MainModule
    {
        /// <summary>
        /// Single host instance shared by every Do_Execute call. Do_Execute(string[]) also reads
        /// its RootConfigFolder to find the default configuration file. It is created once, in the
        /// static constructor.
        /// </summary>
        public static SharpMud.Server.App.Hosting.ApplicationHost AppHost ;

        private static readonly log4net.ILog log = LogManager.GetLogger("SharpMud.Server.App.Console");

        /// <summary>
        /// Runs before Main, because Main is a static member of this class, so logging is
        /// configured and AppHost exists before any argument is parsed.
        /// </summary>
        static MainModule()
        {
            // Pads the level to five characters and keeps only the last dot-separated segment of
            // the logger name; for example, a logger named SharpMud.Server.App.Console prints as
            // "Console".
            ILayout patternLayout = new PatternLayout("%-5level| %logger{1}> %message%newline");


            ConsoleAppender consoleAppender = new ConsoleAppender();
            consoleAppender.Layout = patternLayout;
            // Attaches the console appender to the log4net root logger, so every logger, including
            // the one in the log field, writes to the console in the pattern above.
            BasicConfigurator.Configure(consoleAppender);

            // Created after the appender is attached, so logging is already in place when the host
            // is constructed.
            AppHost = new ApplicationHost ();
        }

        /// <summary>
        /// Private so the class cannot be instantiated; use the static members.
        /// </summary>
        private MainModule ()
        {
        }

        [STAThread]
        public static void Main (string[] args)
        {
            // The header is printed on every run, before any argument is checked.
            DisplayHeader ();

            // Display syntax if we didn't specify any arguments.
            //
            if (args.Length <= 0 || args[0] == "-?" || args[0] == "/?")
            {
                DisplaySyntax () ;
            }
            // Otherwise, look for a valid command to use.
            //
            else if (args[0].ToLower () == "-connect" || args[0].ToLower () == "/connect")
            {
                // Each parser receives the full array, including args[0], and checks the command
                // word again itself.
                Do_Connect (args) ;
            }
            else if (args[0].ToLower () == "-execute" || args[0].ToLower () == "/execute")
            {
                // Any other first argument matches no branch, so the run ends after the header
                // without a message.
                Do_Execute (args) ;
            }
        }

        /// <summary>
        /// Worker overload: loads appHostConfig into AppHost, initializes it, starts the execution
        /// handle and blocks until the server stops, then stops and disposes the handle.
        /// </summary>
        public static void Do_Execute (ApplicationHostConfiguration appHostConfig, bool activateIntegratedConfiguration)
        {
            // If we are to interactively configure, switch into that network.
            //
            if (activateIntegratedConfiguration == true)
            {
                // Checked first, so a request for interactive configuration fails before AppHost
                // loads or initializes anything.
                throw new NotImplementedException ("Integrated interactive configuration is not yet supported.") ;
            }

            // Load configuration.
            //
            AppHost.LoadConfiguration (appHostConfig) ;

            // Fire up host.
            //
            try
            {
                // HostAlreadyPresentException means another host instance is present; the catch
                // below handles that case and starts no local server.
                AppHost.Initialize () ;
            }
            catch (HostAlreadyPresentException)
            {
                Console.WriteLine ("SharpMud Server App Host is already running on the system.");

                // Only a non-empty RemotingPoint leads to a connection attempt, and the calls
                // below pass RemotingPointUri rather than this string.
                if (  appHostConfig.RemotingPoint != null
                        &&
                    appHostConfig.RemotingPoint != String.Empty
                   )
                {
                    Console.WriteLine("Attempting to connect at \"" + appHostConfig.RemotingPoint + "\"...");
                    // Asks the running instance to start, then monitors it. The monitor call polls
                    // until that instance reports Stopping or Stopped, so this process stays in
                    // this branch until then.
                    Do_Connect (appHostConfig.RemotingPointUri, "start", false);
                    Do_Connect (appHostConfig.RemotingPointUri, "monitor", true);
                }
                else
                {
                    Console.WriteLine ("Try using the remote server connectivity to monitor or control this already running instance.");
                }

                // Returns without touching AppExecHandle, since nothing was started in this
                // process.
                return;
            }

            // The execution handle is initialized before Start is called on it.
            AppHost.AppExecHandle.Initialize () ;

            AppHost.AppExecHandle.Start () ;

            // Keeps the main thread in the foreground, so the process stays up until the Stop and
            // Dispose below have run, even once the host's own threads have ended.
            Thread.CurrentThread.IsBackground = false;

            AppHost.WaitForServerStop();

            // Stop and Dispose come after WaitForServerStop returns and in this order, so the
            // handle is stopped before it is disposed.
            AppHost.AppExecHandle.Stop();

            AppHost.AppExecHandle.Dispose() ;
        }

        /// <summary>
        /// Worker overload: builds a client channel for the Uri scheme, gets a proxy to the
        /// IAppExecutionHandle published at serverPost and performs one action on it. The channel
        /// and the client type are registered only when not already present. The second call from
        /// Do_Execute's fallback therefore reuses what the first call registered, including the
        /// first call's URL for the client type.
        /// </summary>
        public static void Do_Connect (Uri serverPost, string action, bool wait)
        {
            IChannel localChannel ;

            // Create channel.
            //
            switch (serverPost.Scheme.ToLower().Trim())
            {
                // Scheme matching ignores case and surrounding spaces, and each scheme gets the
                // client-only channel of the same transport.
                case "http":
                    localChannel = new HttpClientChannel();
                    break ;

                case "tcp":
                    localChannel = new TcpClientChannel();
                    break ;

                case "ipc":
                    localChannel = new IpcClientChannel();
                    break ;

                default:
                    // Do_Connect(string[]) screens schemes before calling, but Do_Execute passes
                    // RemotingPointUri unchecked, so on that path this exception propagates up to
                    // Main.
                    throw new InvalidOperationException ("Unknown remoting protocol: " + serverPost.Scheme) ;
            }

            // Register transport.
            //
            if (ChannelServices.GetChannel (localChannel.ChannelName) == null)
                ChannelServices.RegisterChannel (localChannel);

            // Register remote object.
            //
            if (RemotingConfiguration.IsWellKnownClientType (typeof (IAppExecutionHandle)) == null)
                RemotingConfiguration.RegisterWellKnownClientType (typeof (IAppExecutionHandle), serverPost.ToString ());

            // Issue remote command.
            //
            IAppExecutionHandle appExecHandle = (IAppExecutionHandle) RemotingServices.Connect (typeof (IAppExecutionHandle), serverPost.ToString());

            // Without a proxy the action is skipped; only a message is printed and no exception
            // reaches the caller.
            if (appExecHandle == null)
            {
                Console.WriteLine ();
                Console.WriteLine ();
                Console.WriteLine ("Unable to acquire remoting handle at " +  serverPost.ToString ());
                return ;
            }

            // Actions are matched in lower case, so "getStatus" from the command line selects
            // getstatus.
            switch (action.ToLower ().Trim ())
            {
                case "start":
                    appExecHandle.Start () ;
                    break ;

                case "stop":
                    appExecHandle.Stop ();
                    break ;

                case "pause":
                    appExecHandle.Pause ();
                    break ;

                case "resume":
                    appExecHandle.Resume () ;
                    break ;

                // Reads Status once and prints it; no state change is requested.
                case "getstatus":
                    AppStatus appStatus = appExecHandle.Status ;
                    Console.WriteLine ();
                    Console.WriteLine ();
                    Console.WriteLine ("Server status at " + serverPost.ToString() + " is " + appStatus.ToString ());
                    Console.WriteLine ();
                    break ;

                // Prints the current status, then polls Status every 500 ms until it is Stopping
                // or Stopped. A status already at either value ends the loop at once.
                case "monitor":
                    AppStatus serverStatus = appExecHandle.Status;
                    Console.WriteLine();
                    Console.WriteLine();
                    Console.WriteLine ("Server status at " + serverPost.ToString () + " is " + serverStatus.ToString ());
                    Console.WriteLine();
                    Console.WriteLine ("Monitoring server...") ;
                    Console.WriteLine();

                    serverStatus = appExecHandle.Status ;
                    while (  serverStatus != AppStatus.Stopping
                                &&
                             serverStatus != AppStatus.Stopped
                          )
                    {
                        Thread.Sleep (500) ;
                        serverStatus = appExecHandle.Status ;
                    }

                    break;

                default:
                    // Unknown actions throw after the proxy is created, and no request is made to
                    // the server for them.
                    throw new InvalidOperationException ("Unrecognized remote action: " + action) ;
            }
        }

        /// <summary>
        /// Parses "-execute" arguments into an ApplicationHostConfiguration and hands it to the
        /// worker overload. argPointer always indexes the next unread token. Options after the
        /// configuration source are accepted only in the fixed order -post, -saveConfig,
        /// -interactiveConfigure, and wherever the tokens run out the host is launched at once.
        /// </summary>
        public static void Do_Execute (String[] args)
        {
            // Guard for direct callers: args[0] must be the execute switch in either prefix form,
            // compared case-insensitively.
            if (args[0].ToLower() != "-execute" && args[0].ToLower() != "/execute")
            {
                throw new InvalidOperationException ();
            }

            // Starts as a fresh configuration; a -loadConfig run replaces it entirely with the
            // deserialized one.
            ApplicationHostConfiguration appHostConfig = new ApplicationHostConfiguration () ;
            // Index of the first token after the command word; each branch below moves it past the
            // tokens it consumed.
            int argPointer = 1;

            // There must be at least 1 parameter...
            //
            if (args.Length < 2)
            {
                Console.WriteLine("Not enough parameters given.");
                Console.WriteLine("Either parameter \"-mudlib\" or \"-loadConfig\" expected.");
                DisplaySyntax();
                return;
            }

            // We're going to need this sooner or later...
            //
            String configurationFile = String.Empty ;
            FileStream configurationFileStream ;
            XmlSerializer configSerializer ;

            // Look for configuration loading...
            //
            if (  args[1].ToLower() == "-loadconfig"
                  ||
                  args[1].ToLower() == "/loadconfig"
               )
            {

                if ( args.Length < 3
                       ||
                       args[2].ToLower() == "-post"
                       ||
                       args[2].ToLower() == "/post"
                       ||
                       args[2].ToLower() == "-interactiveconfigure"
                       ||
                       args[2].ToLower() == "/interactiveconfigure"
                       ||
                       args[2].ToLower() == "-saveconfig"
                       ||
                       args[2].ToLower() == "/saveconfig"
                   )
                {
                    // The default file is named SharpMud.Server.App.config and is located relative
                    // to AppHost.RootConfigFolder.
                    configurationFile = Application.GetSubfileIntelligently
                                            ( AppHost.RootConfigFolder, "SharpMud.Server.App.config" );

                    Console.WriteLine ("Using default config file: ") ;
                    Console.WriteLine ("\t" + configurationFile ) ;

                    argPointer = 2 ;
                }
                else
                {
                    // Any other token is taken as the file path, with no check of its form.
                    configurationFile = args[2] ;
                    argPointer = 3;
                }

                Console.Write ("Loading server application host configuration...") ;

                // Load the config.
                //
                configurationFileStream = new FileStream (configurationFile, FileMode.Open, FileAccess.Read) ;
                configSerializer = new XmlSerializer(typeof (ApplicationHostConfiguration));
                XmlReaderSettings readerSettings = new XmlReaderSettings ();
                // A document with a DTD is rejected, and with no resolver no external resource is
                // fetched while reading.
                readerSettings.ProhibitDtd = true ;
                readerSettings.XmlResolver = null ;
                try
                {
                    // A missing file or malformed XML throws here or from the FileStream
                    // constructor above; this method catches neither.
                    appHostConfig = (ApplicationHostConfiguration) configSerializer.Deserialize (XmlReader.Create (configurationFileStream, readerSettings));
                }
                finally
                {
                    // Runs even when deserialization throws, so the file is not left open.
                    configurationFileStream.Close ();
                }
                Console.Write ("DONE.");
            }

            // Look for app host configuration...
            //
            else if (  args[1].ToLower () == "-mudlib"
                            ||
                       args[1].ToLower () == "/mudlib"
                    )
            {
                // Both <assembly> and <type> must follow the switch, which means at least four
                // tokens counting "-execute" and "-mudlib".
                if (args.Length < 4)
                {
                    Console.WriteLine("Not enough parameters given.");
                    Console.WriteLine("Parameters <assembly> and <type> expected after \"-mudlib\".");
                    DisplaySyntax();
                    return;
                }

                // The two tokens are stored as given; this method does not check that the assembly
                // or type exists.
                appHostConfig.ServerAppLocation = new AssembliedTypeLocation (args[2], args[3]) ;
                argPointer = 4 ;
            }

            // Catch all other possibilities...
            //
            else
            {
                // Reached when args[1] is neither source switch, including a leading -post, so a
                // configuration source must always come first.
                Console.WriteLine("Insufficient parameters gven.");
                Console.WriteLine("You must load a configuration with \"-loadConfig\", or specify one with \"-mudlib\".");
                DisplaySyntax();
                return;
            }

            // Look for other optional parameters...
            //
            if (args.Length > argPointer)
            {
                //
                // Parameter: -post
                //
                if (  args[argPointer].ToLower() == "-post"
                           ||
                      args[argPointer].ToLower() == "/post"
                   )
                {
                    // The Uri must be the next token; it is stored as a string and not parsed
                    // here.
                    if (args.Length < argPointer + 2)
                    {
                        Console.WriteLine("Not enough parameters given.");
                        Console.WriteLine("A Server Listen-On Uri is expected after \"-post\".");
                        DisplaySyntax();
                        return;
                    }

                    appHostConfig.RemotingPoint = args[argPointer+1] ;
                    argPointer += 2 ;
                }

                // At this point, we can see if we've buggered out of argument processing...
                //
                if (args.Length <= argPointer)
                {
                    Do_Execute (appHostConfig, false) ;
                    return ;
                }

                //
                // Parameter: -saveConfig
                //
                if (  args[argPointer].ToLower() == "-saveconfig"
                           ||
                      args[argPointer].ToLower() == "/saveconfig"
                   )
                {
                    // Fails only when no filename follows and no configuration file was loaded.
                    // After -loadConfig, configurationFile still holds the loaded path, so
                    // -saveConfig alone writes back to that file; after -mudlib it is still empty.
                    if (  (  args.Length <= argPointer + 1
                              ||
                             args[argPointer+1].ToLower() == "-interactiveconfigure"
                             ||
                             args[argPointer+1].ToLower() == "/interactiveconfigure"
                          )
                        &&
                        (  configurationFile == null
                              ||
                           configurationFile == String.Empty
                        )
                       )
                    {
                        Console.WriteLine ("Not enough parameters given.");
                        Console.WriteLine ("You must specify a filename to save the configuration to.");
                        DisplaySyntax();
                        return;
                    }

                    //
                    // If a saveConfig option is present, save configuration before firing up.
                    //
                    if (  args.Length > argPointer + 1
                          &&
                          !(args[argPointer+1].ToLower() == "-interactiveconfigure")
                          &&
                          !(args[argPointer+1].ToLower() == "/interactiveconfigure")
                       )
                    {
                        // An explicit filename overrides the loaded one and is consumed here.
                        configurationFile = args[argPointer+1] ;
                        argPointer ++ ;
                    }

                    Console.Write ("Saving server application host configuration...");

                    // Write the Xml.
                    //
                    configurationFileStream = new FileStream (configurationFile, FileMode.Create);
                    // The file was opened with FileMode.Create, which truncates an existing file,
                    // so the saved configuration replaces any earlier contents, including a file
                    // just loaded with -loadConfig.
                    configSerializer = new XmlSerializer (typeof (ApplicationHostConfiguration));
                    configSerializer.Serialize (configurationFileStream, appHostConfig);
                    configurationFileStream.Close ();

                     Console.WriteLine ("DONE.");

                     // Steps past the -saveConfig switch itself. With a filename the pointer moves
                     // two places in total, for example from 4 to 6.
                     argPointer ++ ;
                }

                // At this point, we can see if we've buggered out of argument processing...
                //
                if (args.Length <= argPointer)
                {
                    Do_Execute (appHostConfig, false) ;
                    return ;
                }

                //
                // Parameter: -interactiveConfigure
                //
                bool activateIntegratedConfiguration = false;

                if (  args[argPointer].ToLower() == "-interactiveconfigure"
                           ||
                      args[argPointer].ToLower() == "/interactiveconfigure"
                   )
                {
                    // Setting this flag makes the worker overload throw NotImplementedException
                    // before it loads anything.
                    activateIntegratedConfiguration = true ;
                    argPointer ++ ;
                }

                // Tokens left after the last known option are reported once and then ignored, and
                // the host still starts.
                if (args.Length > argPointer)
                {
                    Console.WriteLine("Invalid or unrecognized extraneous parameters ignored.");
                }

                // At this point we are done with auguments -- launch the application host.
                //
                Do_Execute (appHostConfig, activateIntegratedConfiguration) ;
            }
            else
            {
                // No tokens follow the configuration source, so the host is launched with the
                // configuration as parsed.
                Do_Execute (appHostConfig, false) ;
            }
        }

        /// <summary>
        /// Parses "-connect -post &lt;uri&gt; &lt;action&gt; [wait]" and passes the Uri, the action
        /// and the wait flag to the worker overload. A missing or invalid token prints a message
        /// and the syntax, then returns without connecting.
        /// </summary>
        public static void Do_Connect (String[] args)
        {
            if (  args[0].ToLower() == "-connect"
                      ||
                  args[0].ToLower() == "/connect"
               )
            {
                // There must be at least 2 parameters...
                //
                if (args.Length < 2)
                {
                    Console.WriteLine ("Not enough parameters given.");
                    DisplaySyntax();
                    return;
                }

                // Expected: "-post".
                if (  args[1].ToLower() != "-post"
                      &&
                      args[1].ToLower() != "/post"
                   )
                {
                    Console.WriteLine ("Invalid or unexpected parameter given.");
                    DisplaySyntax();
                    return;
                }

                // Expected: server post Uri.
                //
                if (args.Length < 3)
                {
                    Console.WriteLine ("Not enough parameters given.");
                    Console.WriteLine ("Server remoting post point expected after \"-post\".");
                    DisplaySyntax ();
                    return;
                }

                // A malformed Uri string throws UriFormatException here, and it is not caught.
                Uri serverRemotingUri = new Uri (args[2]) ;

                // Same schemes as the worker's channel switch, checked here so the user gets a
                // message instead of an exception.
                if (  serverRemotingUri.Scheme.ToLower() != "http"
                        &&
                      serverRemotingUri.Scheme.ToLower() != "tcp"
                        &&
                      serverRemotingUri.Scheme.ToLower() != "ipc"
                   )
                {
                    Console.WriteLine ("Invalid server remoting scheme.") ;
                    Console.WriteLine ("Only HTTP, TCP, and IPC-based remoting is supported.");
                    DisplaySyntax () ;
                    return ;
                }

                // Expected: server action.
                //
                if (args.Length < 4)
                {
                    Console.WriteLine ("Not enough parameters given.");
                    Console.WriteLine ("You must specify an action to perform on the remote server.");
                    DisplaySyntax ();
                    return ;
                }

                // Strips one leading '-' or '/', so "-getStatus" becomes "getStatus", while a bare
                // word such as "stop" passes unchanged.
                string serverAction = args[3] ;
                if (serverAction.StartsWith("-") || serverAction.StartsWith("/"))
                    serverAction = serverAction.Substring (1, serverAction.Length - 1) ;

                // Look for "wait" parameter.
                //
                bool wait = false ;
                if (  args.Length >= 5
                   )
                {
                    // The flag is accepted with '/', '-' or no prefix, in any case.
                    if (  args[4].ToLower() == "/wait"
                             ||
                          args[4].ToLower() == "-wait"
                             ||
                          args[4].ToLower() == "wait"
                       )
                        wait = true ;
                    else
                    {
                        Console.WriteLine ("Unrecognized parameters ignored.");
                    }
                }

                // Ignore the rest...
                //
                if (args.Length > 5)
                    Console.WriteLine ("Unrecognized parameters ignored.") ;

                Do_Connect (serverRemotingUri, serverAction, wait) ;
            }
            else
            {
                // Guard for direct callers whose first token is not the connect switch.
                throw new InvalidOperationException () ;
            }
        }

        public static void DisplayHeader ()
        {
            // Reports two versions: this assembly's and that of the assembly defining Application.
            string appHostVersion = typeof(MainModule).Assembly.GetName().Version.ToString();
            string appServerVersion = typeof(Application).Assembly.GetName().Version.ToString();

            Console.WriteLine ("SharpMud.Server.App.Console, Version " + appHostVersion);
            Console.WriteLine ("SharpMud.Server.App.Core,    Version " + appServerVersion);
            Console.WriteLine ("(C)opyright 2004-2006 Example Author. Licensed under the GNU LGPL.");
            Console.WriteLine ();
        }

        /// <summary>
        /// Prints usage for both commands; the parsers show it after each argument error.
        /// </summary>
        public static void DisplaySyntax ()
        {
            Console.WriteLine ("Program Syntax:");
            Console.WriteLine ();
            Console.WriteLine ("   <program> -connect -post <remotingUri> <action> [\"wait\"]");
            Console.WriteLine ("      where <action> is:");
            Console.WriteLine ("         -start        (asks app host to start server)");
            Console.WriteLine ("         -stop         (asks app host to stop server)");
            Console.WriteLine ("         -pause        (asks app host to pause server)");
            Console.WriteLine ("         -resume       (asks app host to resume server");
            Console.WriteLine ("         -getStatus    ");
            Console.WriteLine ("         -getInfo      ");
            Console.WriteLine ("         -monitor      ");
            Console.WriteLine ("   (If \"wait\" is used, then this program waits for the action to be completed.");
            Console.WriteLine ();
            Console.WriteLine ("   <program> -execute < -loadConfig <configFile> | -mudlib <assembly> <type> >");
            Console.WriteLine ("      [ -post < <remotingUri> | <\"none\"> > ]");
            Console.WriteLine ("      [ -interactiveConfigure ]");
            Console.WriteLine ();
        }
    }
}
