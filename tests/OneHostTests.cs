/*
 * Checks that a second -execute, while a host runs, never starts its own server application.
 * Without -post it exits with advice to use remote control. With the host's -post it monitors that
 * host remotely and exits once the host is stopped.
 */
namespace SharpMud.Server.App.Console.Tests
{
    using Xunit ;

    public class OneHostTests
    {
        private const string Post = "tcp://localhost:48599/SharpMudTest" ;

        [Fact]
        public void SecondExecuteStartsNoServerAndFallsBackToRemoteControl ()
        {
            // This host keeps the machine-wide lock until it exits.
            using (ConsoleRun host = new ConsoleRun ("-execute " + ConsoleRun.StandIn + " -post " + Post))
            {
                Assert.True (host.WaitFor ("Stand-in mudlib started."), host.Output) ;

                using (ConsoleRun second = new ConsoleRun ("-execute " + ConsoleRun.StandIn))
                {
                    Assert.True (second.WaitForExit (), second.Output) ;
                    Assert.Contains ("Try using the remote server connectivity", second.Output) ;
                }

                using (ConsoleRun second = new ConsoleRun ("-execute " + ConsoleRun.StandIn + " -post " + Post))
                {
                    // This is the second process watching the first host's published handle, not a
                    // server of its own.
                    Assert.True (second.WaitFor ("Monitoring server..."), second.Output) ;
                    // The stop goes to the first host; the monitoring process sees it through the
                    // handle and ends too.
                    ExecuteTests.RunMain ("-connect", "-post", Post, "stop") ;

                    Assert.True (second.WaitForExit (), second.Output) ;
                    Assert.Contains ("SharpMud Server App Host is already running on the system.", second.Output) ;
                    // No Mudlib message shows that the second process never loaded or ran its own
                    // server application.
                    Assert.DoesNotContain ("Stand-in mudlib", second.Output) ;
                    Assert.DoesNotContain ("Exception", second.Output) ;
                }

                // The first host leaves WaitForServerStop once its status is Stopping or Stopped,
                // then exits.
                Assert.True (host.WaitForExit (), host.Output) ;
            }
        }
    }
}
