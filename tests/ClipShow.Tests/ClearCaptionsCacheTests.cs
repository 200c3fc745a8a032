/*
 * Runs the separate ClearCaptionsCache tool under mono with one existing media file and one
 * missing path. It then checks the tool's standard output line by line, and checks that only the
 * matching .captions file was removed.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ClipShow.Tests
{
    public class ClearCaptionsCacheTests : Sandbox
    {
        [Fact]
        public void ToolReportsEachFileAndDeletesItsCache()
        {
            string show = WriteFile("show.dvr-ms", "x");
            WriteFile("show.dvr-ms.captions", "cached captions");
            string missing = Path.Combine(Scratch, "gone.dvr-ms");
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClearCaptionsCache.exe"), show, missing))
            { UseShellExecute = false, RedirectStandardOutput = true };

            string[] lines;
            using (Process tool = Process.Start(start))
            {
                // TrimEnd drops the final newline, so the split yields one entry per printed line.
                // Output is read before WaitForExit so a full pipe cannot stall the child process.
                lines = tool.StandardOutput.ReadToEnd().TrimEnd().Split('\n');
                tool.WaitForExit();
            }

            Assert.Equal("Deleted cache for " + show + ".", lines[0]);
            Assert.StartsWith("Unable to delete cache for " + missing + ".", lines[1]);
            Assert.Equal(2, lines.Length);
            Assert.False(File.Exists(show + ".captions"));
            Assert.True(File.Exists(show));
        }
    }
}
