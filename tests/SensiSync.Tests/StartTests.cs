/*
 * Checks that the updater is launched only once its version file exists beside it, using a shell
 * script that records its arguments in place of the real executable.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace SensiSync.Tests
{
    /// <summary>The updater hand-off at start, with a script standing in for nl-atualiza.exe.</summary>
    public sealed class StartTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sensisync-start-" + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Directory.CreateDirectory(dir);
            // The script writes args.txt relative to its working directory, so the assertions rely
            // on the launch using dir as that directory.
            File.WriteAllText(Path.Combine(dir, "nl-atualiza.exe"), "#!/bin/sh\necho \"$@\" > args.txt\n");
            Process.Start("chmod", "+x \"" + Path.Combine(dir, "nl-atualiza.exe") + "\"").WaitForExit();
        }

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void UpdaterStartsWithThePidOnlyBesideItsVersionFile()
        {
            string args = Path.Combine(dir, "args.txt");
            NLAtualizaChamada.Conferir(false, dir);
            Thread.Sleep(500);
            Assert.False(File.Exists(args));

            File.WriteAllText(Path.Combine(dir, "nl-versao.txt"), "1.0.0");
            NLAtualizaChamada.Conferir(false, dir);
            // Polls for up to 5 s (50 × 100 ms) and also waits for non-empty content, since the
            // file can exist before echo has written to it.
            for (int i = 0; i < 50 && !(File.Exists(args) && new FileInfo(args).Length > 0); i++) Thread.Sleep(100);
            Assert.Equal("--pid " + Process.GetCurrentProcess().Id, File.ReadAllText(args).Trim());
        }
    }
}
