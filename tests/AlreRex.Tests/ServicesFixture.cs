using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlreRex.Tests
{
    /// <summary>
    /// Starts the outside-services stand-in (stubs/Services, built by .ci/run) on the test ports that
    /// App.config names (bank 18191, SMTP 12525; SMS 18192, API1 off), receiving into a fresh folder.
    /// </summary>
    public class ServicesFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "alrerex-services-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public ServicesFixture()
        {
            string dll = Path.Combine(SqlServerFixture.Root, "stubs/Services/bin/Release/net10.0/ServicesStandIn.dll");
            var info = new ProcessStartInfo("dotnet", $"\"{dll}\" --dir \"{Dir}\" --bank-port 18191 --sms-port 18192 --smtp-port 12525 --api1-port off")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            var errors = new System.Text.StringBuilder();
            process.ErrorDataReceived += (s, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
            if (line == null) { process.WaitForExit(); lock (errors) throw new InvalidOperationException("The services stand-in did not start: " + dll + Environment.NewLine + errors); }
        }

        /// <summary>The OTP the bank last issued to a registration, as its log bank.jsonl records it.</summary>
        public string IssuedOtp(string aggrId, string corpId, string userId, string urn)
        {
            return File.ReadAllLines(Path.Combine(Dir, "bank.jsonl")).Select(JObject.Parse)
                .Last(x => (string)x["action"] == "Create" && (string)x["request"]["AGGRID"] == aggrId && (string)x["request"]["CORPID"] == corpId
                    && ((string)x["request"]["USERID"]).ToUpperInvariant() == userId.ToUpperInvariant() && (string)x["request"]["URN"] == urn)["otp"].ToString();
        }

        /// <summary>The messages the SMTP receiver stored, as written.</summary>
        public string[] Mails()
        {
            string folder = Path.Combine(Dir, "mail");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.eml").Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            try { process.Kill(); } catch { }
        }
    }
}
