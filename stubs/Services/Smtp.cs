// Stand-in for the SMTP server that SylaTec.SpineEmail sends through (System.Net.Mail.SmtpClient,
// host and port from system.net/mailSettings or SMTPSettings). It accepts every message (any AUTH
// PLAIN/LOGIN credentials, any sender and recipient) and stores each as mail/<n>.eml in the folder of
// received things, envelope first as X-Envelope-From / X-Envelope-To header lines.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ServicesStandIn;

static class Smtp
{
    static int count;

    public static async Task Run(int port)
    {
        Directory.CreateDirectory(Path.Combine(Program.Dir, "mail"));
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Session(client));
        }
    }

    static async Task Session(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
            string from = "";
            var to = new List<string>();
            await writer.WriteLineAsync("220 127.0.0.1 SMTP stand-in");
            string line;
            while ((line = await reader.ReadLineAsync()) != null)
            {
                string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                if (cmd == "EHLO") await writer.WriteLineAsync("250-127.0.0.1\r\n250-AUTH PLAIN LOGIN\r\n250-8BITMIME\r\n250 OK");
                else if (cmd == "HELO" || cmd == "RSET" || cmd == "NOOP") { if (cmd == "RSET") { from = ""; to.Clear(); } await writer.WriteLineAsync("250 OK"); }
                else if (cmd == "AUTH")
                {
                    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 1 && parts[1].ToUpperInvariant() == "LOGIN")
                    {
                        if (parts.Length == 2) { await writer.WriteLineAsync("334 VXNlcm5hbWU6"); await reader.ReadLineAsync(); }
                        await writer.WriteLineAsync("334 UGFzc3dvcmQ6"); await reader.ReadLineAsync();
                    }
                    else if (parts.Length == 2) { await writer.WriteLineAsync("334 "); await reader.ReadLineAsync(); }
                    // Every AUTH is answered 235 without the credentials being decoded or checked,
                    // where a real SMTP server rejects wrong ones with 535.
                    await writer.WriteLineAsync("235 Authentication successful");
                }
                else if (cmd == "MAIL") { from = Address(line); to.Clear(); await writer.WriteLineAsync("250 OK"); }
                else if (cmd == "RCPT") { to.Add(Address(line)); await writer.WriteLineAsync("250 OK"); }
                else if (cmd == "DATA")
                {
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var message = new StringBuilder();
                    message.Append("X-Envelope-From: ").Append(from).Append("\r\n");
                    message.Append("X-Envelope-To: ").Append(string.Join(", ", to)).Append("\r\n");
                    while ((line = await reader.ReadLineAsync()) != null && line != ".")
                        message.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                    int n = Interlocked.Increment(ref count);
                    string file = Path.Combine(Program.Dir, "mail", DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + n.ToString("D4") + ".eml");
                    File.WriteAllText(file, message.ToString());
                    await writer.WriteLineAsync("250 OK queued as " + n);
                }
                else if (cmd == "QUIT") { await writer.WriteLineAsync("221 Bye"); break; }
                else await writer.WriteLineAsync("502 Command not implemented");
            }
        }
    }

    static string Address(string line)
    {
        int a = line.IndexOf('<'), b = line.IndexOf('>');
        return a >= 0 && b > a ? line.Substring(a + 1, b - a - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
    }
}
