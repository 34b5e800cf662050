/*
 * Starts the database server process once for the "db" collection, waits until it reports that it
 * is listening, and kills it on dispose.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer, built by .ci/run) on a fresh database made
    /// from the application's App_Data scripts, on the port that App.config's connection string
    /// names. Every test class that touches the database joins the "db" collection.
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        /// <summary>
        /// Names both the App.config connection string and the company that tests sign in to.
        /// </summary>
        public const string CompanyCode = "SPINE";
        public static readonly string Root = FindRoot();
        private readonly Process process;

        public SqlServerFixture()
        {
            string dll = Path.Combine(Root, "stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll");
            // A new file in the temp folder for each fixture, so every run starts from the freshly
            // built database.
            string db = Path.Combine(Path.GetTempPath(), "alrerex-tests-" + Guid.NewGuid().ToString("N") + ".db");
            // Port 14341 must match the port in the App.config connection string.
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --db \"{db}\" --port 14341")
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            // Reading stderr asynchronously keeps its pipe from filling and stalling the process.
            // The lines are discarded.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            string line;
            // This waits for a line containing "listening". A null line means output ended, so the
            // process stopped first.
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) throw new InvalidOperationException("The SQL Server stand-in did not start: " + dll);
        }

        public static string ConnectionString
        {
            get { return System.Configuration.ConfigurationManager.ConnectionStrings[CompanyCode].ConnectionString; }
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "AlreRex", "AlreRex.csproj"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }

        public void Dispose()
        {
            // Kill throws if the process has already exited. That exception is ignored.
            try { process.Kill(); } catch { }
        }
    }

    /// <summary>
    /// xUnit creates one SqlServerFixture for every class in this collection and runs those classes
    /// one at a time.
    /// </summary>
    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<SqlServerFixture> { }
}
