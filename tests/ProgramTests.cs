/*
 * Starts the built program in a fresh process for each test and checks its output for three
 * argument sets: none, "/server /local" and "/test". Each test bounds its wait with a timeout.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace BreezeMeasurement.Tests
{
    // Runs the built program as its users do, one process a start.
    public class ProgramTests
    {
        private static Process Start(string args)
        {
            // Runs Program.dll from the test output folder, with stdin redirected so a test can
            // type input.
            var info = new ProcessStartInfo("dotnet", "Program.dll " + args)
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            return Process.Start(info);
        }

        [Fact]
        public void NoArgumentPrintsTheAbsorbanceTiming()
        {
            using var process = Start("");
            // Waits at most 300000 ms, five minutes; false fails the test instead of hanging.
            Assert.True(process.WaitForExit(300000));
            var output = process.StandardOutput.ReadToEnd();
            Assert.Equal(0, process.ExitCode);
            // Multiline makes ^ and $ match at each line, so any line holding only "Time: " and
            // digits passes.
            Assert.Matches(new Regex(@"^Time: \d+$", RegexOptions.Multiline), output);
        }

        [Fact]
        public void ServerLocalListensOnLoopback()
        {
            using var process = Start("/server /local");
            try
            {
                var output = "";
                string line;
                // Each read times out after two minutes; the loop stops at end of output or at the
                // listening line, which stays in line and is not added to output.
                while ((line = process.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromMinutes(2)).Result) != null && !line.Contains("listening on 127.0.0.1:"))
                {
                    output += line;
                }
                Assert.Contains("Starting generic camera server", output);
                // If output ended first, line is null and this fails.
                Assert.Contains("client 127.0.0.1", line);
            }
            finally
            {
                // The server does not end on its own, so it is killed.
                process.Kill();
            }
        }

        [Fact]
        public void TestTimesEachCollectionThenEndsAtEnter()
        {
            using var process = Start("/test");
            process.StandardInput.WriteLine();
            Assert.True(process.WaitForExit(300000));
            Assert.Equal(0, process.ExitCode);
            var output = process.StandardOutput.ReadToEnd();
            var at = 0;
            foreach (var label in new[] { "AddList", "TakeList", "AddBag", "TakeBag", "AddStack", "TakeStack", "AddQueue", "TakeQueue", "AddBc", "TakeBc" })
            {
                // Each search starts at the previous match, so the labels must appear in this
                // order.
                at = output.IndexOf(label + " takes ", at, StringComparison.Ordinal);
                Assert.True(at >= 0, label + " missing or out of order in: " + output);
            }
        }
    }
}
