using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// The promo host on this machine, listening on 127.0.0.1 only. It serves the cross promotion's
/// store link and image (example/Promo) to requests sent to it as the HTTP proxy (HTTP_PROXY), whose
/// request line holds the absolute URL, or sent to it directly. (HttpListener matches a proxied
/// request's host against its prefixes, which only a listener on every address would accept.)
/// </summary>
public sealed class PromoServer : IDisposable
{
    static readonly string[] Paths = { "/crosspromotion/googlePlayLink.txt", "/crosspromotion/portrait/CrossPromo.png" };
    readonly TcpListener listener;

    public PromoServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("[Promo] serving on 127.0.0.1:" + Port);
        _ = Serve();
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Answer(client);
        }
    }

    static async Task Answer(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = ((await reader.ReadLineAsync()) ?? "").Split(' ');
            while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
            string path = request.Length > 1 ? new Uri(new Uri("http://promo-host.example"), request[1]).AbsolutePath : "";
            bool found = Array.IndexOf(Paths, path) >= 0;
            byte[] body = found ? File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Promo", Path.GetFileName(path))) : new byte[0];
            string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(head));
            await stream.WriteAsync(body);
        }
    }

    public void Dispose() { listener.Stop(); }
}
