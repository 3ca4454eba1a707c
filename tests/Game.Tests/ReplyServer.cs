using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Game.Tests
{
    /// <summary>A loopback HTTP server that answers every request with the reply the test sets.</summary>
    public sealed class ReplyServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public string Url { get; }
        public string Reply = "{}";
        public string LastPath;
        public string LastToken;
        /// <summary>The body of the last request (the JSON a POST sent).</summary>
        public string LastBody;

        public ReplyServer()
        {
            // Port 0 lets the system pick a free port. The probe is stopped so that HttpListener
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with "/".
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Serve runs on a pool thread, so the Last fields are written off the test's thread.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once the listener is closed, and that ends the loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                LastPath = context.Request.Url.AbsolutePath;
                LastToken = context.Request.Headers["token"];
                // The whole body is read before the reply, so LastBody is set before the client
                // gets its answer.
                using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding ?? Encoding.UTF8))
                    LastBody = await reader.ReadToEndAsync();
                byte[] body = Encoding.UTF8.GetBytes(Reply);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                // Close sends the reply and ends the response.
                context.Response.Close();
            }
        }

        public void Dispose() { _listener.Close(); }
    }
}
