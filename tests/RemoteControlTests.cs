/*
 * Controls a host published at Post from this process with -connect commands, and checks each
 * change of status that getStatus reports. After stop, the host process ends on its own. A
 * -connect to a scheme other than the remoting ones is refused with an error.
 */
namespace SharpMud.Server.App.Console.Tests
{
    using Xunit ;

    public class RemoteControlTests
    {
        private const string Post = "tcp://localhost:48597/SharpMudTest" ;

        [Fact]
        public void ConnectControlsTheHostPublishedWithPost ()
        {
            using (ConsoleRun host = new ConsoleRun ("-execute " + ConsoleRun.StandIn + " -post " + Post))
            {
                Assert.True (host.WaitFor ("Stand-in mudlib started."), host.Output) ;

                Assert.Contains ("is Running", ExecuteTests.RunMain ("-connect", "-post", Post, "getStatus")) ;
                ExecuteTests.RunMain ("-connect", "-post", Post, "pause") ;
                // The command is also accepted with a leading dash, "-getStatus".
                Assert.Contains ("is Paused", ExecuteTests.RunMain ("-connect", "-post", Post, "-getStatus")) ;
                ExecuteTests.RunMain ("-connect", "-post", Post, "resume") ;
                Assert.Contains ("is Running", ExecuteTests.RunMain ("-connect", "-post", Post, "getStatus")) ;
                ExecuteTests.RunMain ("-connect", "-post", Post, "stop") ;

                // Stop ends the host process without a kill; the host's log must show the stop
                // hook ran.
                Assert.True (host.WaitForExit (), host.Output) ;
                Assert.Contains ("Stand-in mudlib stopped.", host.Output) ;
            }
        }

        [Fact]
        public void ConnectWithAnotherSchemePrintsError ()
        {
            // The ftp scheme is rejected with an error message, which RunMain captures from
            // standard output.
            Assert.Contains ("Invalid server remoting scheme.", ExecuteTests.RunMain ("-connect", "-post", "ftp://localhost/SharpMudTest", "start")) ;
        }
    }
}
