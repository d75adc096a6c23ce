using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VConnect.Tests
{
    /// <summary>Runs the program as it is joined, through its entry point, and returns what it printed.</summary>
    public static class Tool
    {
        public static string Run(params string[] args)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(Utilities).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(previous);
            }
            return output.ToString();
        }

        /// <summary>Runs the program from the given folder, where the files that a command writes land.</summary>
        public static string RunIn(string folder, params string[] args)
        {
            string previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                return Run(args);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        /// <summary>A new empty folder for the files that a command reads or writes.</summary>
        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vconnect-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
