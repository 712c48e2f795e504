// Shared part of the stand-ins in stubs/: an HttpListener on a 127.0.0.1 prefix that hands each
// request to Handle on a pool thread, and the reading of multipart request bodies.
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public abstract class HttpStandIn
    {
        readonly HttpListener listener = new HttpListener();

        protected HttpStandIn(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(x => Handle(context));
                    }
                    catch (HttpListenerException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        protected abstract void Handle(HttpListenerContext context);

        protected static HttpContent[] ReadParts(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            body.Position = 0;
            var contentType = request.ContentType;
            if (!contentType.Contains("boundary="))
            {
                // Mono's WCF client writes the MIME headers, boundary included, at the start of the
                // body; the multipart reader passes over them as preamble.
                var head = Encoding.ASCII.GetString(body.GetBuffer(), 0, (int)System.Math.Min(body.Length, 1024));
                contentType = Regex.Match(head, @"Content-Type:\s*(multipart/[^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            }
            var content = new StreamContent(body);
            content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            return content.ReadAsMultipartAsync().Result.Contents.ToArray();
        }
    }
}
