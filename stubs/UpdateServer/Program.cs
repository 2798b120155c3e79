// Stand-in for the QuaviTra update server (app update check and firmware download, legacy HTTP POST): start it from the command line.
namespace QuaviTra.UpdateServer;

public static class Program
{
    /// <summary>
    /// Usage: UpdateServer &lt;folder&gt; [port]  (port defaults to 5080; serves on http://127.0.0.1:port/ until Ctrl+C).
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !Directory.Exists(args[0]))
        {
            Console.Error.WriteLine("Usage: UpdateServer <folder> [port]");
            return 1;
        }

        int port = args.Length > 1 ? int.Parse(args[1]) : 5080;
        using var server = new UpdateServer(args[0], port);
        server.Start();
        Console.WriteLine($"Serving {Path.GetFullPath(args[0])} on {server.BaseUrl} (Ctrl+C stops)");

        using var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        return 0;
    }
}
