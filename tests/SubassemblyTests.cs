/*
 * Runs the built host executable under Mono in a temporary copy of its output folder, then judges
 * it by exit code and combined output. Each case starts without a proxy DLL, runs the host one or
 * more times, and adjusts the proxy and template timestamps or contents between runs to check when
 * the proxy is reused, rebuilt or missing. xUnit creates a new instance for every case, so the
 * constructor's copy and Dispose's delete bracket each case.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    // The static constructor runs once per process and looks beside the exe, so each case
    // runs the host stand-in under Mono in a fresh copy of its built folder.
    public class SubassemblyTests : IDisposable
    {
        private const string ProxyName = "105a48aa166642239fb63baffd65e34f_Proxy.dll";

        /// <summary>
        /// Climbs four levels from the test output folder to the host's net48 build, so the host
        /// must be built before these tests run.
        /// </summary>
        private static readonly string BuiltHost =
            Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Host/bin/Debug/net48"));

        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        private string Proxy => Path.Combine(_folder, ProxyName);

        private string Template => Path.Combine(_folder, "ProxyDllTemplate.tpl");

        public SubassemblyTests()
        {
            foreach (string file in Directory.GetFiles(BuiltHost))
            {
                // Files whose names begin with the proxy name are left out, so the first run in
                // each case has to build the proxy itself.
                if (!Path.GetFileName(file).StartsWith(ProxyName))
                    File.Copy(file, Path.Combine(_folder, Path.GetFileName(file)));
            }
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private (int ExitCode, string Output) RunHost()
        {
            var start = new ProcessStartInfo("mono", "Host.exe")
            {
                WorkingDirectory = _folder,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process host = Process.Start(start))
            {
                // Both streams are joined so the assertions find exception text wherever the host
                // wrote it.
                string output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                host.WaitForExit();
                return (host.ExitCode, output);
            }
        }

        private void AssertFourCallsReachTheProxy()
        {
            var (exitCode, output) = RunHost();
            // The host's output is the failure message, so a failed run shows its exception.
            Assert.True(exitCode == 0, output);
            foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                Assert.Contains($"PlantingKerbB_D12.{method}: 105a48aa166642239fb63baffd65e34f.xaml, version 13.4.1358.0", output);
        }

        [Fact]
        public void FirstLoadBuildsTheProxyAndForwardsTheFourCalls()
        {
            AssertFourCallsReachTheProxy();
            Assert.True(File.Exists(Proxy));
        }

        [Fact]
        public void LaterLoadReusesTheProxyUntilTheTemplateIsNewer()
        {
            RunHost();
            // The template is set a day older than the proxy; the proxy's unchanged write time
            // afterwards shows it was reused.
            var proxyTime = new DateTime(2020, 1, 1);
            File.SetLastWriteTime(Proxy, proxyTime);
            File.SetLastWriteTime(Template, proxyTime.AddDays(-1));
            AssertFourCallsReachTheProxy();
            Assert.Equal(proxyTime, File.GetLastWriteTime(Proxy));

            // Once the template is a day newer, the proxy's write time must move past the
            // template's, showing it was rebuilt.
            File.SetLastWriteTime(Template, proxyTime.AddDays(1));
            AssertFourCallsReachTheProxy();
            Assert.True(File.GetLastWriteTime(Proxy) > proxyTime.AddDays(1));
        }

        [Fact]
        public void ExistingProxyIsLoadedWhenTheTemplateIsGone()
        {
            RunHost();
            File.Delete(Template);
            AssertFourCallsReachTheProxy();
        }

        [Fact]
        public void NoProxyAndNoTemplateFailsTheTypeInitializer()
        {
            // Deleting the template before the first run leaves neither a proxy nor a template.
            File.Delete(Template);
            var (exitCode, output) = RunHost();
            Assert.NotEqual(0, exitCode);
            Assert.Contains("TypeInitializationException", output);
            Assert.Contains("FileNotFoundException", output);
        }

        [Fact]
        public void TemplateThatDoesNotCompileFailsAndLeavesNoProxy()
        {
            RunHost();
            File.WriteAllText(Template, "not C#");
            // The template was just rewritten, so backdating the proxy makes the template newer
            // and forces a compile of the invalid text.
            File.SetLastWriteTime(Proxy, new DateTime(2020, 1, 1));
            var (exitCode, output) = RunHost();
            Assert.NotEqual(0, exitCode);
            Assert.Contains("Failed to compile assembly from source!", output);
            Assert.False(File.Exists(Proxy));
        }
    }
}
