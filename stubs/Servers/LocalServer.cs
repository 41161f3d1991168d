// Part of the replacements for the web services the app calls: an HTTP server on 127.0.0.1, on a free port, that
// hands each request to the replacement.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ServerReplacements
{
    public abstract class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        protected LocalServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; private set; }

        protected abstract void Handle(HttpListenerContext context);

        protected static void Answer(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        protected static byte[] ReadBody(HttpListenerContext context)
        {
            using (var body = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(body);
                return body.ToArray();
            }
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Answer(context, 500, "text/plain", System.Text.Encoding.UTF8.GetBytes(ex.Message));
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
