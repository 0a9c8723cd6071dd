using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ServicesStandIn
{
    /// <summary>The HTTP server: hands each request to the service that its path names.</summary>
    public sealed class StandInServer : IDisposable
    {
        public static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        readonly HttpListener m_Listener = new();
        readonly LanguageService m_Language;
        readonly Vies m_Vies;
        readonly Dpd m_Dpd;

        /// <summary>The Bot API, for in-process tests to queue updates and read the sent messages.</summary>
        public BotApi Bot { get; } = new();

        public StandInServer(string url, string dataDir)
        {
            m_Listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            m_Language = new LanguageService(dataDir);
            m_Vies = new Vies(dataDir);
            m_Dpd = new Dpd(dataDir);
        }

        public void Start()
        {
            m_Listener.Start();
            Task.Run(async () =>
            {
                while (m_Listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await m_Listener.GetContextAsync(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            try
            {
                if (path == "/language")
                    Reply(context, 200, "text/xml; charset=utf-8", SoapEnvelope(m_Language.Answer(SoapOperation(body))));
                else if (path == "/vies")
                    Reply(context, 200, "text/xml; charset=utf-8", SoapEnvelope(m_Vies.Answer(SoapOperation(body))));
                else if (path == "/dpd")
                    Reply(context, 200, "text/xml; charset=utf-8", SoapEnvelope(m_Dpd.Answer(SoapOperation(body))));
                else if (path.StartsWith("/bot") || path.StartsWith("/test/"))
                    Bot.Handle(context, path, body);
                else
                    Reply(context, 404, "text/plain", "not found");
            }
            catch (SoapFault fault)
            {
                Reply(context, 500, "text/xml; charset=utf-8", SoapEnvelope(new XElement(Soap + "Fault",
                    new XElement("faultcode", "soap:Server"), new XElement("faultstring", fault.Message))));
            }
        }

        /// <summary>The operation element in the body of a SOAP 1.1 request.</summary>
        static XElement SoapOperation(string body)
            => XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();

        static string SoapEnvelope(XElement content)
            => new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content)).ToString(SaveOptions.DisableFormatting);

        internal static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }

        public void Dispose() => m_Listener.Close();
    }

    /// <summary>A request the service can't answer: sent back as a SOAP fault.</summary>
    public class SoapFault(string message) : Exception(message);
}
