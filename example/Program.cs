using System;

namespace IxdaLio.DrariRix.Example
{
    /// <summary>The library's short example: run as a user of the library would.</summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string outputFolder = args.Length > 0 ? args[0] : System.IO.Path.Combine(Environment.CurrentDirectory, "out");
            System.IO.Directory.CreateDirectory(outputFolder);
            Console.WriteLine("IxdaLio.DrariRix example: output folder " + outputFolder);
            return 0;
        }
    }
}
