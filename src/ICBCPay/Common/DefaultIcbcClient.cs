/*
 * Signs, sends and reads open-platform requests for one app. BuildPostData puts fixed public
 * parameters and the JSON of the request's biz content into sorted pairs, signs their joined text
 * with the app's private key, then URL-encodes every value into a form body. execute posts that
 * body straight to the service URL, while executeProxy wraps it with the target URL in a SOAP call
 * to the merchant proxy. Both pass the reply text to ReadResponse, which checks its signature with
 * the bank's public key before reading response_biz_content into the request's response type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using telneVan.PayUtils;

namespace telneVan.ICBCPay.Common
{
    /// <summary>
    /// 开放平台客户端：以应用私钥对请求签名(RSA2: SHA256withRSA)，表单方式上送；
    /// 以工行公钥验证应答签名，验签失败抛出异常；应答业务内容读入请求的应答类型
    /// </summary>
    public class DefaultIcbcClient
    {
        private readonly string appId;
        private readonly string signType;
        private readonly string privateKey;
        private readonly string icbcPublicKey;

        /// <param name="appId">应用ID</param>
        /// <param name="signType">签名类型</param>
        /// <param name="privateKey">应用私钥(Base64, PKCS#8)</param>
        /// <param name="icbcPublicKey">工行公钥(Base64, SubjectPublicKeyInfo)</param>
        public DefaultIcbcClient(string appId, string signType, string privateKey, string icbcPublicKey)
        {
            this.appId = appId;
            this.signType = signType;
            this.privateKey = privateKey;
            this.icbcPublicKey = icbcPublicKey;
        }

        /// <summary>
        /// 直接发送请求至服务地址
        /// </summary>
        public T execute<T>(AbstractIcbcRequest<T> request) where T : IcbcResponse
        {
            string postData = BuildPostData(request);
            // A timeout of 0 means none is set, as ESHttpClient.HttpUrlPost documents.
            return ReadResponse(request, ESHttpClient.HttpUrlPost(postData, request.getServiceUrl(), "application/x-www-form-urlencoded", 0));
        }

        /// <summary>
        /// 通过商户代理服务(MobilePayProxy)发送请求至服务地址
        /// </summary>
        public T executeProxy<T>(AbstractIcbcRequest<T> request) where T : IcbcResponse
        {
            // The proxy receives the target URL, the already signed and encoded body and its
            // content type, and returns the reply text that ReadResponse then verifies.
            Hashtable ht = new Hashtable()
            {
                {"requestURL", request.getServiceUrl() },
                {"postData", BuildPostData(request) },
                {"contentType", "application/x-www-form-urlencoded" }
            };
            return ReadResponse(request, SoapWSHelper.QuerySoapWebServiceString(request.getProxyServiceUrl(), "MobilePayProxy", ht));
        }

        /// <summary>
        /// 公共参数与biz_content按参数名排序拼接(k=v&amp;k=v)后签名，各值URL编码
        /// </summary>
        private string BuildPostData<T>(AbstractIcbcRequest<T> request) where T : IcbcResponse
        {
            // Ordinal ordering gives the signed text and the posted body the same key order
            // (app_id, biz_content, charset, format, msg_id, sign_type, timestamp); msg_id and
            // timestamp change on every call.
            SortedDictionary<string, string> param = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "app_id", appId },
                { "msg_id", Guid.NewGuid().ToString("N") },
                { "format", "json" },
                { "charset", "UTF-8" },
                { "sign_type", signType },
                { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
                { "biz_content", JsonConvert.SerializeObject(request.getBizContent(), request.getBizContentClass(), null) }
            };
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);
                // The signed text joins the raw, unencoded values. sign is added only after
                // signing, so it is not part of the signed text.
                byte[] sign = rsa.SignData(Encoding.UTF8.GetBytes(string.Join("&", param.Select(p => p.Key + "=" + p.Value))), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                param.Add("sign", Convert.ToBase64String(sign));
            }
            return string.Join("&", param.Select(p => p.Key + "=" + HttpUtility.UrlEncode(p.Value)));
        }

        /// <summary>
        /// 应答格式：{"response_biz_content":{...},"sign":"..."}，签名覆盖response_biz_content的JSON文本
        /// </summary>
        private T ReadResponse<T>(AbstractIcbcRequest<T> request, string respString) where T : IcbcResponse
        {
            // DateParseHandling.None keeps date-like strings as text, so re-serializing biz below
            // reproduces them as received.
            JObject reply = JsonConvert.DeserializeObject<JObject>(respString, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            JToken biz = reply["response_biz_content"];
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(icbcPublicKey), out _);
                // A missing response_biz_content, or a missing sign read as an empty signature,
                // ends the same way as a bad signature: an exception.
                if (biz == null || !rsa.VerifyData(Encoding.UTF8.GetBytes(biz.ToString(Formatting.None)), Convert.FromBase64String((string)reply["sign"] ?? ""), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    throw new Exception("工行应答验签失败");
                }
            }
            return (T)biz.ToObject(request.getResponseClass());
        }
    }
}
