// Stand-in for the QuaviTra update server: answers the app-check and firmware POSTs with "host/path;size;md5" lines and serves the files by GET, on 127.0.0.1 only.
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace QuaviTra.UpdateServer;

/// <summary>
/// Serves the files of one folder. The catalogue (size, MD5, HW codes) is read once at <see cref="Start"/>, as the
/// real server keeps it in its database; a file changed later is served as it is now, with the catalogued MD5.
/// App check (form field SWID): files whose name starts with SWID. Firmware (form field HWCode, decimal):
/// .efw files whose header lists that HW code; other files (e.g. encrypted .efx) are listed for every HW code.
/// </summary>
public sealed class UpdateServer : IDisposable
{
    private readonly string folder;
    private readonly HttpListener listener = new();
    private List<(string Name, long Size, string Md5, ushort[]? HwCodes)> catalogue = [];

    public UpdateServer(string folder, int port = 5080)
    {
        this.folder = Path.GetFullPath(folder);
        Port = port;
    }

    public int Port { get; private set; }

    public string BaseUrl => $"http://127.0.0.1:{Port}/";

    /// <summary>Reads the catalogue and starts listening (port 0: a free loopback port).</summary>
    public void Start()
    {
        catalogue = Directory.GetFiles(folder).Select(f => (Path.GetFileName(f), new FileInfo(f).Length,
            Convert.ToHexString(MD5.HashData(File.ReadAllBytes(f))).ToLowerInvariant(), ReadHwCodes(f))).ToList();
        if (Port == 0)
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        listener.Prefixes.Add(BaseUrl);
        listener.Start();
        _ = Task.Run(LoopAsync);
    }

    public void Dispose() => listener.Close();

    private async Task LoopAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = await listener.GetContextAsync();
            }
            catch
            {
                return;
            }

            try
            {
                Handle(ctx);
            }
            catch
            {
                ctx.Response.StatusCode = 500;
            }

            ctx.Response.Close();
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        if (req.HttpMethod == "GET")
        {
            string name = Uri.UnescapeDataString(req.Url!.AbsolutePath.TrimStart('/'));
            string path = Path.Combine(folder, Path.GetFileName(name));
            if (name.StartsWith("files/") && File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data);
            }
            else
            {
                ctx.Response.StatusCode = 404;
            }

            return;
        }

        using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
        var form = reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
            .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : string.Empty));

        IEnumerable<(string Name, long Size, string Md5, ushort[]? HwCodes)> fits;
        if (form.TryGetValue("HWCode", out var hw) && ushort.TryParse(hw, out var hwCode))
        {
            fits = catalogue.Where(c => c.HwCodes is null || c.HwCodes.Contains(hwCode));
        }
        else if (form.TryGetValue("SWID", out var swid) && swid.Length > 0)
        {
            fits = catalogue.Where(c => c.Name.StartsWith(swid, StringComparison.OrdinalIgnoreCase));
        }
        else
        {
            ctx.Response.StatusCode = 400;
            return;
        }

        // The client puts the scheme in front, so the lines carry none.
        string lines = string.Join("\n", fits.Select(c => $"127.0.0.1:{Port}/files/{Uri.EscapeDataString(c.Name)};{c.Size};{c.Md5}"));
        byte[] body = Encoding.UTF8.GetBytes(lines);
        ctx.Response.ContentType = "text/plain";
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body);
    }

    /// <summary>HW codes of an .efw header ("EEFW", format, count, count x UInt16 LE); null (any HW code) for other .ef? files; none for other files.</summary>
    private static ushort[]? ReadHwCodes(string file)
    {
        byte[] head = new byte[6 + 128];
        using (var fs = File.OpenRead(file))
        {
            fs.ReadAtLeast(head, head.Length, false);
        }

        if (!Path.GetExtension(file).StartsWith(".ef", StringComparison.OrdinalIgnoreCase))
        {
            return [];
        }

        if (!file.EndsWith(".efw", StringComparison.OrdinalIgnoreCase) || Encoding.ASCII.GetString(head, 0, 4) != "EEFW")
        {
            return null;
        }

        return Enumerable.Range(0, Math.Min((int)head[5], 64)).Select(i => BitConverter.ToUInt16(head, 6 + 2 * i)).ToArray();
    }
}
