/*
 * Checks that a configuration written with -saveConfig brings back the same host when read with a
 * bare -loadConfig, and that Application.GetSubfileIntelligently finds a file whatever the case of
 * its name. The first test runs two console processes one after the other; the second can start
 * its server only after the first is disposed, because the host lock allows one host per machine.
 */
namespace SharpMud.Server.App.Console.Tests
{
    using System ;
    using System.IO ;
    using SharpMud.Server.App ;
    using Xunit ;

    public class ConfigurationTests
    {
        /// <summary>
        /// This port differs from the ones in OneHostTests and RemoteControlTests.
        /// </summary>
        private const string Post = "tcp://localhost:48598/SharpMudTest" ;

        [Fact]
        public void SavedConfigurationRunsTheSameServerFromTheDefaultFile ()
        {
            string defaultFile = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "SharpMud.Server.App.config") ;
            try
            {
                using (ConsoleRun host = new ConsoleRun ("-execute " + ConsoleRun.StandIn + " -post " + Post + " -saveConfig SharpMud.Server.App.config"))
                {
                    Assert.True (host.WaitFor ("Stand-in mudlib started."), host.Output) ;
                }

                // -loadConfig has no file name here, so the program must find the default file
                // that the first run saved.
                using (ConsoleRun host = new ConsoleRun ("-execute -loadConfig"))
                {
                    Assert.True (host.WaitFor ("Stand-in mudlib started."), host.Output) ;
                    Assert.Contains (defaultFile, host.Output) ;
                    // A Running status at Post shows that the loaded configuration kept the -post
                    // point as well as the server application.
                    Assert.Contains ("is Running", ExecuteTests.RunMain ("-connect", "-post", Post, "getStatus")) ;
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the saved default file does not outlive
                // the test.
                File.Delete (defaultFile) ;
            }
        }

        [Fact]
        public void GetSubfileIntelligentlyMatchesTheNameRegardlessOfCase ()
        {
            string folder = Path.Combine (Path.GetTempPath (), "SharpMudConfigTest") ;
            Directory.CreateDirectory (folder) ;
            File.WriteAllText (Path.Combine (folder, "sharpmud.server.app.CONFIG"), String.Empty) ;

            // Only "sharpmud.server.app.CONFIG" exists, so the match returns the path with the
            // file's own casing, not the requested name.
            Assert.Equal (Path.Combine (folder, "sharpmud.server.app.CONFIG"), Application.GetSubfileIntelligently (folder, "SharpMud.Server.App.config")) ;
            // With no match, the method falls back to Path.Combine of the folder and the name as
            // given.
            Assert.Equal (Path.Combine (folder, "Other.config"), Application.GetSubfileIntelligently (folder, "Other.config")) ;
        }
    }
}
