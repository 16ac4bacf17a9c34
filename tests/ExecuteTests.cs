/*
 * Turns off parallel tests for the whole assembly. RunMain swaps the process-wide Console.Out, and
 * only one host can run per machine, so overlapping tests would mix captured output or fail for
 * the host lock. ExecuteTests checks the console's header and argument errors, that -execute runs
 * the Mudlib server application, and how Application ignores actions that do not fit its status.
 */
[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

namespace SharpMud.Server.App.Console.Tests
{
    using System ;
    using System.IO ;
    using SharpMud.Server.App ;
    using SharpMud.StandIn ;
    using Xunit ;

    public class ExecuteTests
    {
        /// <summary>
        /// Runs the console's Main in this process and returns only what it wrote to standard
        /// output; the finally restores the old writer, so a Main that throws does not leave the
        /// console redirected.
        /// </summary>
        internal static string RunMain (params string[] args)
        {
            TextWriter previous = System.Console.Out ;
            StringWriter output = new StringWriter () ;
            System.Console.SetOut (output) ;
            try
            {
                MainModule.Main (args) ;
            }
            finally
            {
                System.Console.SetOut (previous) ;
            }
            return output.ToString () ;
        }

        [Fact]
        public void NoArgumentsPrintsHeaderWithBothVersionsAndSyntax ()
        {
            string output = RunMain () ;

            // The text ends at the dot because the build and revision after "0.8.597." come from
            // "*" and change with each build.
            Assert.Contains ("SharpMud.Server.App.Console, Version 0.8.597.", output) ;
            Assert.Contains ("SharpMud.Server.App.Core,    Version 0.8.597.", output) ;
            Assert.Contains ("Program Syntax:", output) ;
        }

        [Fact]
        public void ExecuteWithoutServerApplicationPrintsErrorAndSyntax ()
        {
            // These cases cover -execute with no server application, -post with no configuration,
            // and -mudlib with an assembly but no type.
            Assert.Contains ("Either parameter \"-mudlib\" or \"-loadConfig\" expected.", RunMain ("-execute")) ;
            Assert.Contains ("You must load a configuration", RunMain ("-execute", "-post")) ;
            Assert.Contains ("Parameters <assembly> and <type> expected", RunMain ("-execute", "-mudlib", "StandInMudlib.dll")) ;
        }

        [Fact]
        public void ExecuteMudlibRunsTheServerApplication ()
        {
            // Disposing kills the host process; its lock ends with the process.
            using (ConsoleRun host = new ConsoleRun ("-execute " + ConsoleRun.StandIn))
            {
                Assert.True (host.WaitFor ("Stand-in mudlib started."), host.Output) ;
            }
        }

        [Fact]
        public void ActionsThatDoNotFitTheStatusDoNothing ()
        {
            // Tracing the calls: Pause and Resume on Stopped are ignored; Start gives Running and
            // the next Resume is ignored; Pause gives Paused and Start is ignored; Stop goes
            // through Stopping to Stopped and Resume is ignored.
            Application app = new Mudlib () ;

            app.Pause () ;
            app.Resume () ;
            Assert.Equal (AppStatus.Stopped, app.Status) ;
            app.Start () ;
            app.Resume () ;
            Assert.Equal (AppStatus.Running, app.Status) ;
            app.Pause () ;
            app.Start () ;
            Assert.Equal (AppStatus.Paused, app.Status) ;
            app.Stop () ;
            app.Resume () ;
            Assert.Equal (AppStatus.Stopped, app.Status) ;
        }
    }
}
