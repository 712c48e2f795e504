// Stand-in for the patch web service that PatchWorker (003) calls; it is not that service. It serves
// a pools folder on 127.0.0.1: SOAP 1.1 with MTOM at PatchService.svc/ (GetPatchPoolDetails and
// UploadFile), the stored files at Pools/{pool}/{file} and patch uploads at PutPatch/{pool}/{id}.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PatchServiceStandIn
{
    public class PatchService : Stubs.HttpStandIn
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace TempUri = "http://tempuri.org/";
        static readonly XNamespace Contract = "http://schemas.datacontract.org/2004/07/PatchService";
        static readonly XNamespace Arrays = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        static readonly XNamespace Xop = "http://www.w3.org/2004/08/xop/include";

        readonly string poolsPath;

        public PatchService(string prefix, string poolsPath) : base(prefix)
        {
            this.poolsPath = poolsPath;
        }

        /// <summary>
        /// Arguments: port and pools folder, e.g. 8732 /tmp/pools; runs until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = string.Format("http://127.0.0.1:{0}/", args[0]);
            new PatchService(prefix, args[1]).Start();
            Console.WriteLine("Patch service stand-in at {0}, pools in {1}", prefix, Path.GetFullPath(args[1]));
            Thread.Sleep(Timeout.Infinite);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var segments = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                if (request.HttpMethod == "GET" && segments.Length == 3 && segments[0] == "Pools")
                    SendFile(response, Path.Combine(poolsPath, segments[1], segments[2]));
                else if (request.HttpMethod == "POST" && segments.Length == 3 && segments[0] == "PutPatch")
                    PutPatch(request, segments[1], segments[2]);
                else if (request.HttpMethod == "POST" && segments[0] == "PatchService.svc")
                    HandleSoap(request, response);
                else
                    response.StatusCode = 404;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            response.Close();
        }

        static void SendFile(HttpListenerResponse response, string path)
        {
            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            var bytes = File.ReadAllBytes(path);
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The multipart file upload of WebClient.UploadFile, kept as Patch{id}.zip holding Patch{id}.dat.
        /// </summary>
        void PutPatch(HttpListenerRequest request, string pool, string id)
        {
            var file = ReadParts(request).First(p => p.Headers.ContentDisposition?.FileName != null);
            var name = "Patch" + int.Parse(id);
            WriteZip(pool, name, file.ReadAsByteArrayAsync().Result);
        }

        void HandleSoap(HttpListenerRequest request, HttpListenerResponse response)
        {
            var parts = ReadParts(request);
            var envelope = XDocument.Parse(parts[0].ReadAsStringAsync().Result);
            var action = (request.Headers["SOAPAction"] ?? "").Trim('"');
            XElement result;
            switch (action.Substring(action.LastIndexOf('/') + 1))
            {
                case "GetPatchPoolDetails":
                    var ids = GetPatchIds(envelope.Descendants(Contract + "PoolName").Single().Value);
                    result = new XElement(TempUri + "GetPatchPoolDetailsResponse",
                        new XElement(TempUri + "GetPatchPoolDetailsResult",
                            new XElement(Contract + "PatchIds", ids.Select(x => new XElement(Arrays + "string", x)))));
                    break;
                case "UploadFile":
                    // The body's Stream holds an xop:Include that names the attachment by Content-ID.
                    var href = envelope.Descendants(Xop + "Include").Single().Attribute("href").Value;
                    var contentId = "<" + Uri.UnescapeDataString(href.Substring("cid:".Length)) + ">";
                    var attachment = parts.Single(p => p.Headers.GetValues("Content-ID").Single() == contentId);
                    WriteZip(envelope.Descendants(TempUri + "PoolName").Single().Value, "Complete", attachment.ReadAsByteArrayAsync().Result);
                    result = null;
                    break;
                default:
                    throw new NotSupportedException("Unknown action: " + action);
            }
            SendSoap(response, new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body", result))));
        }

        /// <summary>
        /// The ids of the pool's Patch{n}.zip files, ascending by number.
        /// </summary>
        string[] GetPatchIds(string pool)
        {
            var folder = Path.Combine(poolsPath, pool);
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder, "Patch*.zip")
                .Select(f => Path.GetFileNameWithoutExtension(f).Substring("Patch".Length))
                .Where(x => x.All(char.IsDigit) && x.Length > 0)
                .OrderBy(int.Parse)
                .ToArray();
        }

        void WriteZip(string pool, string name, byte[] data)
        {
            var folder = Directory.CreateDirectory(Path.Combine(poolsPath, pool)).FullName;
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry(name + ".dat", data);
                zip.Save(Path.Combine(folder, name + ".zip"));
            }
        }

        static void SendSoap(HttpListenerResponse response, XDocument envelope)
        {
            const string boundary = "uuid:stand-in-boundary";
            const string start = "<envelope@stand-in>";
            response.ContentType = string.Format("multipart/related; type=\"application/xop+xml\"; start=\"{0}\"; boundary=\"{1}\"; start-info=\"text/xml\"", start, boundary);
            var text = string.Format("--{0}\r\nContent-ID: {1}\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n{2}\r\n--{0}--\r\n",
                boundary, start, envelope.ToString(SaveOptions.DisableFormatting));
            var bytes = Encoding.UTF8.GetBytes(text);
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
