// Stands in for the merchant's MobilePayProxy web service (SOAP 1.1, namespace http://tempuri.org/):
// MobilePayProxy(requestURL, postData, contentType) posts postData with that content type to
// requestURL and answers the reply body. It forwards to loopback addresses only and answers a
// SOAP fault for any other.
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;

namespace PayGateway
{
    public static class Proxy
    {
        public const string Path = "/MobilePayProxy.asmx";

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://tempuri.org/";
        private static readonly HttpClient Client = new HttpClient();

        public static string Handle(string body)
        {
            XElement call = XDocument.Parse(body).Descendants(Service + "MobilePayProxy").FirstOrDefault();
            if (call == null) return Envelope(Fault("unknown method"));
            string requestURL = (string)call.Element(Service + "requestURL");
            if (!Uri.TryCreate(requestURL, UriKind.Absolute, out Uri target) || !target.IsLoopback)
            {
                return Envelope(Fault("MobilePayProxy forwards to loopback addresses only: " + requestURL));
            }
            StringContent content = new StringContent((string)call.Element(Service + "postData") ?? "", Encoding.UTF8);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse((string)call.Element(Service + "contentType"));
            string reply = Client.PostAsync(target, content).Result.Content.ReadAsStringAsync().Result;
            return Envelope(new XElement(Service + "MobilePayProxyResponse", new XElement(Service + "MobilePayProxyResult", reply)));
        }

        private static XElement Fault(string text) =>
            new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", text));

        private static string Envelope(XElement content) =>
            new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content)).ToString(SaveOptions.DisableFormatting);
    }
}
