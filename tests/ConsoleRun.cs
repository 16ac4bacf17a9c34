namespace SharpMud.Server.App.Console.Tests
{
    using System ;
    using System.Diagnostics ;
    using System.IO ;
    using System.Text ;
    using System.Threading ;

    /// <summary>
    /// Runs the built console program under Mono as a process, from the tests' folder, and keeps
    /// what it prints to standard output and error.
    /// </summary>
    public class ConsoleRun : IDisposable
    {
        /// <summary>
        /// The arguments that name the stand-in server application.
        /// </summary>
        public const string StandIn = "-mudlib StandInMudlib.dll SharpMud.StandIn.Mudlib" ;

        private readonly Process process ;
        private readonly StringBuilder output = new StringBuilder () ;

        /// <summary>
        /// Starts the program with the given command line.
        /// </summary>
        public ConsoleRun (string arguments)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory ;
            ProcessStartInfo startInfo = new ProcessStartInfo ("mono", "SharpMud.Server.App.Console.exe " + arguments) ;
            startInfo.WorkingDirectory = folder ;
            startInfo.UseShellExecute = false ;
            startInfo.RedirectStandardOutput = true ;
            startInfo.RedirectStandardError = true ;
            process = Process.Start (startInfo) ;
            DataReceivedEventHandler keep = delegate (object sender, DataReceivedEventArgs e)
            {
                lock (output)
                {
                    output.AppendLine (e.Data) ;
                }
            } ;
            process.OutputDataReceived += keep ;
            process.ErrorDataReceived += keep ;
            process.BeginOutputReadLine () ;
            process.BeginErrorReadLine () ;
        }

        /// <summary>
        /// What the program has printed so far.
        /// </summary>
        public string Output
        {
            get
            {
                lock (output)
                {
                    return output.ToString () ;
                }
            }
        }

        /// <summary>
        /// Waits up to 30 seconds for the program to print the text.
        /// </summary>
        public bool WaitFor (string text)
        {
            for (int i = 0 ; i < 300 && !Output.Contains (text) ; i++)
                Thread.Sleep (100) ;
            return Output.Contains (text) ;
        }

        /// <summary>
        /// Waits up to 30 seconds for the program to end, then for the rest of its output.
        /// </summary>
        public bool WaitForExit ()
        {
            if (!process.WaitForExit (30000))
                return false ;
            process.WaitForExit () ;
            return true ;
        }

        /// <summary>
        /// Ends the program if it still runs.
        /// </summary>
        public void Dispose ()
        {
            if (!process.HasExited)
                process.Kill () ;
            process.WaitForExit () ;
        }
    }
}
