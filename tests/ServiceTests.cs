/*
 * The service from its real start: the built ScanWebUpdated.exe under mono-service, its requests
 * sent to the forum stand-in through http_proxy, stopped with TERM.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ScanWebUpdated.Tests
{
    public class ServiceTests : IClassFixture<Forum>
    {
        private readonly Forum forum;

        public ServiceTests(Forum forum) { this.forum = forum; }

        [Fact]
        public void ServiceWritesTheWatchedThreadsOfAllPagesAndStopsOnTerm()
        {
            // A GUID in "N" form (32 hex digits, no dashes) keeps each run's directory separate.
            string dir = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The service is run from this copy, so it writes its pages into the temporary
            // directory and not the build output.
            foreach (string file in new[] { "ScanWebUpdated.exe", "WebParseLib.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            // A comment line, a blank line and two names, matching the shipped watch list.
            File.WriteAllText(Path.Combine(dir, "booklist.txt"), "# 关注\n\n青云志异\n长河落日\n");
            string lockFile = Path.Combine(dir, "service.lock");
            // --no-daemon keeps the service in the foreground so this Process tracks it; the lock
            // file given with -l receives its process id, which is used below to send TERM.
            ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " -d:" + dir + " ScanWebUpdated.exe") { UseShellExecute = false, WorkingDirectory = dir };
            start.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:" + forum.Port;
            string datedPage = DateTime.Today.ToString("yyyy-MM-dd") + ".htm";
            string index = Path.Combine(dir, "index.htm");

            using (Process service = Process.Start(start))
                try
                {
                    // Waits up to 300 × 100 ms = 30 s for index.htm to contain the closing tag, so
                    // the test does not read a half-written index.
                    for (int i = 0; i < 300 && !(File.Exists(index) && File.ReadAllText(index).Contains("</html>")); i++) Thread.Sleep(100);

                    string page = File.ReadAllText(Path.Combine(dir, datedPage));
                    // Of tids 1 to 8, only 1, 5 and 8 must appear, and each other must be absent;
                    // the closing quote in the match keeps tid=1 from also matching a longer
                    // number such as tid=10.
                    for (int tid = 1; tid <= 8; tid++)
                        Assert.Equal(tid == 1 || tid == 5 || tid == 8, page.Contains("href=\"http://www.kenshuw.com/viewthread.php?tid=" + tid + "\""));
                    Assert.Contains("/" + datedPage + "\"", File.ReadAllText(index));

                    // The lock file holds the service's process id; WaitForExit only waits for the
                    // kill command itself.
                    Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
                    Assert.True(service.WaitForExit(20000));
                }
                finally
                {
                    // Runs even when an assertion fails, so no service is left running and the
                    // directory is removed recursively.
                    if (!service.HasExited) service.Kill();
                    Directory.Delete(dir, true);
                }
        }
    }
}
