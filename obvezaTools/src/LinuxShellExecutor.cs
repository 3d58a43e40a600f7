/*
 * Runs a command line through bash -c and returns everything it wrote to standard output; standard
 * error is not captured.
 */
using System.Diagnostics;

namespace obveza.Tools
{
    public static class LinuxShellExecutor
    {
        public static string ExecuteCommand(string command)
        {
            var processInfo = new ProcessStartInfo("/bin/bash")
            {
                Arguments = $"-c \"{command}\"",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            var process = new Process { StartInfo = processInfo };
            process.Start();

            // Reading to the end before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
