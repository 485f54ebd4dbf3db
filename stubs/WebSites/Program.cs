// Stand-in for the web sites that the readers scrape, which can't be reached from here.
// It is reached as the HTTP proxy (HTTP_PROXY / HTTPS_PROXY), so no reader's URL changes:
// a plain request names the absolute URL; an https one comes through CONNECT, answered with TLS
// and a certificate for the asked host, signed by a CA made at start and written to a PEM file
// (for SSL_CERT_FILE). Each URL is served from one file, folder/host/path (index.html for a path
// that ends in /), and 404 for what the folder lacks. The image search is computed from its query.
// Usage: WebSites <port> <ca-pem-file> [folder, default stubs/sites]
using System.Collections.Concurrent;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

class Program
{
    static string _folder;
    static X509Certificate2 _ca;
    static readonly ConcurrentDictionary<string, X509Certificate2> _certificates = new();

    static async Task Main(string[] args)
    {
        int port = int.Parse(args[0]);
        _folder = args.Length > 2 ? args[2] : Path.Combine("stubs", "sites");
        _ca = CreateCertificate($"WebSites stand-in CA {port}", null);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        File.WriteAllText(args[1], _ca.ExportCertificatePem() + "\n");
        Console.WriteLine($"WebSites: serving {_folder} on 127.0.0.1:{port}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => Serve(client));
        }
    }

    static async Task Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                var (requestLine, headers) = ReadHead(stream);
                var parts = requestLine.Split(' ');
                if (parts[0] == "CONNECT")
                {
                    var host = parts[1].Split(':')[0];
                    await Write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
                    var ssl = new SslStream(stream);
                    await ssl.AuthenticateAsServerAsync(_certificates.GetOrAdd(host, h => CreateCertificate(h, _ca)));
                    stream = ssl;
                    (requestLine, headers) = ReadHead(stream);
                    parts = requestLine.Split(' ');
                    parts[1] = "https://" + headers["host"] + parts[1];
                }
                await Answer(stream, new Uri(parts[1]));
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine("WebSites: " + exception.Message);
            }
        }
    }

    static async Task Answer(Stream stream, Uri uri)
    {
        string body, contentType = "text/html; charset=utf-8";
        if (uri.Host == "ajax.googleapis.com" && uri.AbsolutePath == "/ajax/services/search/images")
        {
            body = SearchImages(uri);
            contentType = "application/json; charset=utf-8";
        }
        else
        {
            var path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            if (path == "" || path.EndsWith("/")) path += "index.html";
            var file = Path.Combine(_folder, uri.Host, path);
            if (!File.Exists(file))
            {
                Console.WriteLine($"WebSites: 404 {uri}");
                await Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                return;
            }
            body = File.ReadAllText(file);
        }
        var bytes = Encoding.UTF8.GetBytes(body);
        Console.WriteLine($"WebSites: 200 {uri}");
        await Write(stream, $"HTTP/1.1 200 OK\r\nContent-Type: {contentType}\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n");
        await stream.WriteAsync(bytes);
        await stream.FlushAsync();
    }

    /// <summary>
    /// The images of the list file (title, url, width, height, size, thumbnail; tab-separated)
    /// whose title holds q, the page given by start and rsz, in the search API's JSON shape.
    /// </summary>
    static string SearchImages(Uri uri)
    {
        var query = uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => Uri.UnescapeDataString((p.Length > 1 ? p[1] : "").Replace('+', ' ')));
        var q = query.GetValueOrDefault("q", "");
        var start = int.TryParse(query.GetValueOrDefault("start"), out var s) ? s : 0;
        var rsz = int.TryParse(query.GetValueOrDefault("rsz"), out var r) ? r : 4;
        var images = File.ReadAllLines(Path.Combine(_folder, uri.Host, "images.tsv"))
            .Select(line => line.Split('\t'))
            .Where(image => image[0].Contains(q, StringComparison.OrdinalIgnoreCase))
            .ToList();
        var results = images.Skip(start).Take(rsz).Select(image => new
        {
            GsearchResultClass = "GimageSearch",
            unescapedUrl = image[1],
            titleNoFormatting = image[0],
            imageSize = image[4],
            thumbnail = new { tbUrl = image[5] },
            width = image[2],
            height = image[3],
        });
        return JsonSerializer.Serialize(new
        {
            responseData = new { results, cursor = new { resultCount = images.Count.ToString() } },
            responseDetails = (string)null,
            responseStatus = 200,
        });
    }

    static (string, Dictionary<string, string>) ReadHead(Stream stream)
    {
        var head = new List<byte>();
        while (head.Count < 4 || head[^1] != '\n' || head[^3] != '\n')
        {
            int b = stream.ReadByte();
            if (b < 0) throw new IOException("connection closed before the request ended");
            head.Add((byte)b);
        }
        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        var headers = lines.Skip(1).Select(l => l.Split(':', 2))
            .ToDictionary(h => h[0].Trim().ToLowerInvariant(), h => h[1].Trim());
        return (lines[0], headers);
    }

    static Task Write(Stream stream, string text) => stream.WriteAsync(Encoding.ASCII.GetBytes(text)).AsTask();

    /// <summary>The CA when issuer is null, else a server certificate for host signed by issuer.</summary>
    static X509Certificate2 CreateCertificate(string name, X509Certificate2 issuer)
    {
        var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var notBefore = DateTimeOffset.UtcNow.AddDays(-1);
        var notAfter = DateTimeOffset.UtcNow.AddDays(issuer == null ? 365 : 30);
        if (issuer == null)
        {
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            return request.CreateSelfSigned(notBefore, notAfter);
        }
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName(name);
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        var serial = RandomNumberGenerator.GetBytes(8);
        using var certificate = request.Create(issuer, notBefore, notAfter, serial);
        return X509CertificateLoader.LoadPkcs12(certificate.CopyWithPrivateKey(key).Export(X509ContentType.Pfx), null);
    }
}
