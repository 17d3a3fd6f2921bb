using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace AnySerialPort.Tests
{
    /// <summary>
    /// Starts the loopback instrument of stubs/serialdevice.c (compiled here with gcc when needed)
    /// on a pseudo-terminal linked at Port. SerialPort opens it only with stubs/bin/ptymodem.so in
    /// LD_PRELOAD (stubs/build.sh builds it; README and .ci/run set it).
    /// </summary>
    sealed class SerialDevice : IDisposable
    {
        readonly Process process;
        public readonly string Port = Path.Combine(Path.GetTempPath(), "asp-" + Guid.NewGuid().ToString("N"));

        public SerialDevice()
        {
            string preload = Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "";
            if (!preload.Contains("ptymodem"))
                throw new InvalidOperationException("run the tests with LD_PRELOAD=<repo>/stubs/bin/ptymodem.so (see README)");

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "serialdevice");
            if (!File.Exists(exe))
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "stubs", "serialdevice.c")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                using (Process gcc = Process.Start("gcc", "-O2 -o \"" + exe + "\" \"" + Path.Combine(dir, "stubs", "serialdevice.c") + "\""))
                    gcc.WaitForExit();
            }

            var info = new ProcessStartInfo(exe, Port) { UseShellExecute = false, RedirectStandardOutput = true };
            process = Process.Start(info);
            process.StandardOutput.ReadLine(); // the slave's name, printed once the link exists
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
            process.Dispose();
            File.Delete(Port);
        }

        /// <summary>
        /// Waits up to ten seconds for the condition. A condition that reads variables while the
        /// script binds them may throw; that counts as not yet.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Func<bool> met = () => { try { return condition(); } catch (Exception) { return false; } };
            Stopwatch sw = Stopwatch.StartNew();
            while (!met() && sw.Elapsed < TimeSpan.FromSeconds(10))
                Thread.Sleep(20);
            return met();
        }
    }
}
