// Stand-in for the password range service, not the service itself: a small HTTP server on 127.0.0.1
// that answers GET <base><first five hex digits of the SHA-1> with SUFFIX:COUNT lines, computed from
// the passwords and counts listed in passwords.txt, plus a padding line with count 0.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class PasswordRangeService : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly (string hash, string count)[] breached;

    /// <summary>Base address to put into GlobalSettings.passwordRangeServiceUrl.</summary>
    public string BaseUrl { get; }

    public PasswordRangeService(int port)
    {
        breached = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "passwords.txt"))
            .Where(line => line.Contains(':'))
            .Select(line => (Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(line[..line.LastIndexOf(':')]))), line[(line.LastIndexOf(':') + 1)..]))
            .ToArray();
        BaseUrl = $"http://127.0.0.1:{port}/range/";
        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            string prefix = context.Request.Url.AbsolutePath.Split('/').Last().ToUpperInvariant();
            // A padding line with count 0, as the range service adds, so that no answer is empty.
            string padding = Convert.ToHexString(RandomNumberGenerator.GetBytes(18))[..35] + ":0";
            string body = prefix.Length != 5 ? "" : string.Join("\r\n", breached.Where(b => b.hash.StartsWith(prefix)).Select(b => b.hash[5..] + ":" + b.count).Append(padding));
            context.Response.StatusCode = prefix.Length != 5 ? 400 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();

    public static void Main(string[] args)
    {
        using var service = new PasswordRangeService(args.Length > 0 ? int.Parse(args[0]) : 5055);
        Console.WriteLine("Passwort-Bereichsdienst läuft unter " + service.BaseUrl + " (bis er beendet wird, z. B. mit Strg+C)");
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
    }
}
