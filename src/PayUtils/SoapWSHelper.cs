/*
 * Calls one SOAP 1.1 web-service method over a shared HttpClient. Each Hashtable entry becomes a
 * child element of the method element, in the service namespace. The envelope is posted
 * synchronously, and the text of the methodNameResult element is returned.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace telneVan.PayUtils
{
    /// <summary>
    /// SOAP 1.1 WebService调用(服务命名空间 http://tempuri.org/)
    /// </summary>
    public class SoapWSHelper
    {
        private static readonly XNamespace ServiceNs = "http://tempuri.org/";
        private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// 调用WebService方法，返回方法的字符串结果；服务返回SOAP Fault时抛出异常
        /// </summary>
        /// <param name="url">WebService地址</param>
        /// <param name="methodName">方法名</param>
        /// <param name="pars">方法参数(参数名, 参数值)</param>
        public static string QuerySoapWebServiceString(string url, string methodName, Hashtable pars)
        {
            XElement method = new XElement(ServiceNs + methodName,
                pars.Keys.Cast<object>().Select(key => new XElement(ServiceNs + key.ToString(), pars[key])));
            XDocument envelope = new XDocument(new XElement(SoapNs + "Envelope", new XElement(SoapNs + "Body", method)));

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(envelope.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml")
            };
            request.Headers.Add("SOAPAction", "\"" + ServiceNs.NamespaceName + methodName + "\"");
            using (HttpResponseMessage response = Client.Send(request))
            {
                // The body is parsed whatever the HTTP status, so a Fault sent with an error
                // status is still found below; a non-XML body makes Parse throw.
                XDocument reply = XDocument.Parse(response.Content.ReadAsStringAsync().Result);
                XElement fault = reply.Descendants(SoapNs + "Fault").FirstOrDefault();
                if (fault != null)
                {
                    // In SOAP 1.1 faultstring is unqualified, hence no namespace on this lookup.
                    throw new Exception("WebService调用失败：" + (string)fault.Element("faultstring"));
                }
                // First throws if the reply has no such element.
                return reply.Descendants(ServiceNs + (methodName + "Result")).First().Value;
            }
        }
    }
}
