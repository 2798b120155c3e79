/*
 * Shared base for the downloaders. The constructor validates the base URL and cache path, creates
 * the cache directory and picks the scheme prefix. The two protected helpers either stream a file
 * to disk or post form data and return the body text. Each call builds a fresh HttpClient whose
 * certificate callback is IsCertValid, and each observes a cancellation source: the one passed in,
 * or the one fixed at construction.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.Downloader;

public class DownloaderBase
{
    protected Uri remoteUri;
    protected string localPath;
    protected string protocolPrefix;
    protected CancellationTokenSource cancellationTokenSource;

    protected DownloaderBase(string remoteUrl, string localPath, CancellationTokenSource? cancellationTokenSource)
    {
        if (string.IsNullOrEmpty(remoteUrl))
            throw new ArgumentException("Parameter not be null or empty", nameof(remoteUrl));

        if (string.IsNullOrEmpty(localPath))
            throw new ArgumentException("Parameter not be null or empty", nameof(localPath));

        this.remoteUri = new Uri(remoteUrl);
        this.localPath = localPath;

        // In case, the cache directory isn't created yet, do it
        if (!Directory.Exists(localPath))
            Directory.CreateDirectory(localPath);

        protocolPrefix = "http://";
        if (remoteUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            protocolPrefix = "https://";

        // When the caller passes no source, a new one is created, so the field is never null.
        this.cancellationTokenSource = cancellationTokenSource ?? new CancellationTokenSource();
    }

    protected static async Task DownloadFileAsync(Uri fileUri, string localFile, CancellationTokenSource cancellation)
    {
        using var handler = new HttpClientHandler() { ServerCertificateCustomValidationCallback =
            (sender, cert, chain, sslPolicyErrors) => IsCertValid(cert, sslPolicyErrors) };
        // Only the response headers are awaited before the body is streamed straight into the
        // file; FileMode.Create overwrites an existing file of the same name.
        using var client = new HttpClient(handler);
        using HttpResponseMessage response = await client.GetAsync(fileUri, HttpCompletionOption.ResponseHeadersRead,
            cancellation.Token);
        using Stream streamToReadFrom = await response.Content.ReadAsStreamAsync(cancellation.Token);
        using Stream streamToWriteTo = File.Open(localFile, FileMode.Create);
        await streamToReadFrom.CopyToAsync(streamToWriteTo, cancellation.Token);
    }

    protected async Task<string> GetResponseAsync(HttpContent content)
    {
        using var handler = new HttpClientHandler() { ServerCertificateCustomValidationCallback =
            (sender, cert, chain, sslPolicyErrors) => IsCertValid(cert, sslPolicyErrors) };
        using var client = new HttpClient(handler);

        using HttpResponseMessage response = await client.PostAsync(remoteUri, content, cancellationTokenSource.Token);

        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Accepts a certificate when the platform reports either no error or only a host name mismatch
    /// and the subject contains the fixed domain string; a null certificate is rejected.
    /// </summary>
    private static bool IsCertValid(X509Certificate2? cert, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        if ((sslPolicyErrors == System.Net.Security.SslPolicyErrors.None) || (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch))
        {
            return (cert?.Subject.Contains("quavitra.com") ?? false);
        }

        return false;
    }
}
