/*
 * Sends scan-to-pay, payment query, refund and refund query requests to a bank gateway that serves
 * them all on one endpoint and picks the operation by msg_code. Each public request method checks
 * its input and builds a common head with GZNXPayHead and an operation-specific body. ApiParamSign
 * then signs head and body with the configured RSA private key and wraps them as AgwHead and
 * AgwBody JSON. That JSON goes either straight to ScanURL through HttpUrlPost or, when isProxy is
 * set, to the merchant's SOAP proxy. The reply is deserialized into GZNXPayResultModel or
 * GZNXRefundModel; invalid input yields null, and send or parse errors are not caught here.
 */
using telneVan.GZNXPay.Model;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using PayUtils = telneVan.PayUtils;

namespace telneVan.GZNXPay
{
    /// <summary>
    /// 贵州省农信商户扫码支付接口
    /// </summary>
    internal class GZNXPayAPI
    {
        /// <summary>
        /// 微信、支付宝、云闪付统一反扫下单并支付接口
        /// 可通过【被扫主扫识别接口】区分支付产品
        /// 只能用于反扫，请求路径：/agw/mpopenapi
        /// </summary>
        /// <param name="payConfig">支付配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="authCode">授权码</param>
        /// <param name="merchantOrderCode">支付订单</param>
        /// <param name="payAmount">支付金额</param>
        public static GZNXPayResultModel ScanPay(GZNXPayConfig payConfig, PayUtils.MobilePayConfig.PayMerchant merchantInfo, string authCode, string merchantOrderCode, string payAmount, bool isProxy)
        {
            // A missing config or a blank merchant code returns null before any request is built
            // or sent, so callers must check for null as well as for the reply's own codes.
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
                return null;
            // payAmount is in yuan and parsed with the current culture; text that isn't a number,
            // zero and negative amounts all return null. For example "12.34" becomes 12.34 × 100 =
            // 1234.00, which F0 writes as "1234" cents; any digit past the second decimal place is
            // rounded away.
            if (!decimal.TryParse(payAmount, out var paymoney) || paymoney <= 0M)
                return null;

            // A new 32-hex-digit GUID without hyphens is the seq_no of every call, so even a retry
            // of the same order carries a fresh request serial while ext_order_no stays the same.
            string merchantSeqNo = Guid.NewGuid().ToString("N");
            // msg_code is the only thing that selects create-and-pay on the shared endpoint.
            SortedDictionary<string, object> head = GZNXPayHead(payConfig, merchantInfo, merchantSeqNo, "siip_order_create_and_pay");
            //生成请求数据
            SortedDictionary<string, object> body = new SortedDictionary<string, object>
            {
                //商户订单号
                {"ext_order_no", merchantOrderCode},
                //商户终端号
                {"termcode","0"},
                //终端ip
                {"term_ip","" },
                //操作员
                {"operator","0" },
                //订单总金额(分)
                { "total_amt",(paymoney*100).ToString("F0")},
                //不参与优惠金额
                { "no_discount_amt","0"},
                //付款码支付类型
                { "pay_code_type", "AUTO"},
                //付款码
                { "auth_code", authCode},
                //通知地址
                { "notify_url","" },
                // 订单备注
                { "remark",""},
                { "is_marketing", "N"},
                { "goods_sku",""},
                { "is_credit_card","Y"},
                { "add_data","" }
            };

            // Signing runs only after head and body are complete, and postData is the final JSON
            // text, sent unchanged by either path below.
            string postData = ApiParamSign(head, body, payConfig.PlatformKey);
            if (isProxy)
            {
                // The proxy receives the target URL, the signed body and the content type as a
                // Hashtable, under the operation name MobilePayProxy.
                Hashtable htb = new Hashtable
                {
                    {"requestURL", payConfig.ScanURL},
                    {"postData", postData},
                    {"contentType","application/json"}
                };
                string result = PayUtils.SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", htb);
                // The proxy's string reply is parsed the same way as a direct response; fields
                // missing from the JSON stay null or 0 in the model.
                return JsonConvert.DeserializeObject<GZNXPayResultModel>(result);
            }
            else
            {
                // On failure HttpUrlPost throws, so callers must catch.
                string result = HttpUrlPost(postData, payConfig.ScanURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<GZNXPayResultModel>(result);
            }
        }

        /// <summary>
        /// 支付订单查询
        /// 请求路径：/agw/mpopenapi
        /// </summary>
        /// <param name="payConfig">支付配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="merchantOrderCode">订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">支付金额</param>
        public static GZNXPayResultModel QueryPay(GZNXPayConfig payConfig, PayUtils.MobilePayConfig.PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // Unlike ScanPay and PayRefund, no amount check is made here, so only the config and
            // the merchant code can make this return null.
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
                return null;
            string merchantSeqNo = Guid.NewGuid().ToString("N");
            // The result-query code, together with query_type ext_order_no, asks for the order by
            // the merchant order number sent as ext_order_no in ScanPay.
            SortedDictionary<string, object> head = GZNXPayHead(payConfig, merchantInfo, merchantSeqNo, "siip_order_result_query");
            //生成请求数据
            SortedDictionary<string, object> body = new SortedDictionary<string, object>
            {
                //商户请求业务单据号类型
                { "query_type", "ext_order_no"},
                //商户请求业务单据号
                { "query_no", merchantOrderCode}
            };
            // Each query is signed afresh with a new seq_no and req_time, so repeated polls never
            // resend an identical message.
            string postData = ApiParamSign(head, body, payConfig.PlatformKey);
            if (isProxy)
            {
                Hashtable htb = new Hashtable
                {
                    {"requestURL", payConfig.ScanURL},
                    {"postData", postData},
                    {"contentType","application/json"}
                };
                string result = PayUtils.SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", htb);
                return JsonConvert.DeserializeObject<GZNXPayResultModel>(result);
            }
            else
            {
                string result = HttpUrlPost(postData, payConfig.ScanURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<GZNXPayResultModel>(result);
            }
        }

        /// <summary>
        /// 支付退款
        /// 本退款的交易类型，是指退款对应原交易的类型，根据退款的交易类型调用相应的接口
        /// 请求路径：/agw/mpopenapi
        /// </summary>
        /// <param name="payConfig">支付配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="platformOrderCode">支付平台单号</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="payAmount">退款金额</param>
        public static GZNXRefundModel PayRefund(GZNXPayConfig payConfig, PayUtils.MobilePayConfig.PayMerchant merchantInfo, string platformOrderCode, string merchantOrderCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
                return null;
            // The refund amount goes through the same yuan-to-cents conversion as ScanPay, so
            // "5.00" is sent as refund_amt "500".
            if (!decimal.TryParse(payAmount, out var paymoney) || paymoney <= 0M)
                return null;

            string merchantSeqNo = Guid.NewGuid().ToString("N");
            // The refund names the platform order as main_order_no and is keyed by ext_refund_no.
            // PayQueryRefund later sends that same value as query_no.
            SortedDictionary<string, object> head = GZNXPayHead(payConfig, merchantInfo, merchantSeqNo, "siip_order_refund");
            //生成请求数据
            SortedDictionary<string, object> body = new SortedDictionary<string, object>
            {
                //平台订单号
                {"main_order_no", platformOrderCode},
                //退款订单号
                {"ext_refund_no", refundOrderCode},
                //终端IP
                { "term_ip","" },
                //终端号
                { "term_code","0"},
                //操作员
                { "operator","0"},
                //退款金额
                {"refund_amt", (paymoney*100).ToString("F0")},
                //退款原因
                { "refund_reason",""}
            };

            string postData = ApiParamSign(head, body, payConfig.PlatformKey);
            if (isProxy)
            {
                Hashtable htb = new Hashtable
                {
                    {"requestURL", payConfig.ScanURL},
                    {"postData", postData},
                    {"contentType","application/json"}
                };
                string result = PayUtils.SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", htb);
                return JsonConvert.DeserializeObject<GZNXRefundModel>(result);
            }
            else
            {
                string result = HttpUrlPost(postData, payConfig.ScanURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<GZNXRefundModel>(result);
            }
        }

        /// <summary>
        /// 支付退款查询
        /// 请求路径：/agw/mpopenapi
        /// </summary>
        /// <param name="payConfig">支付配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="merchantOrderCode">退款订单号(PayRefund上送的ext_refund_no)</param>
        /// <param name="platformOrderCode">支付平台订单单号</param>
        /// <param name="payAmount">退款金额</param>
        public static GZNXRefundModel PayQueryRefund(GZNXPayConfig payConfig, PayUtils.MobilePayConfig.PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
                return null;

            string merchantSeqNo = Guid.NewGuid().ToString("N");
            // This uses the same msg_code as QueryPay; only the body differs, with query_type
            // EXT_REFUND_NO, the refund number and the platform order number.
            SortedDictionary<string, object> head = GZNXPayHead(payConfig, merchantInfo, merchantSeqNo, "siip_order_result_query");
            //生成请求数据
            SortedDictionary<string, object> body = new SortedDictionary<string, object>
            {
                //平台订单号
                { "main_order_no", platformOrderCode},
                //商户请求业务单据号类型
                { "query_type", "EXT_REFUND_NO"},
                //商户请求业务单据号
                { "query_no", merchantOrderCode},
            };
            string postData = ApiParamSign(head, body, payConfig.PlatformKey);
            if (isProxy)
            {
                Hashtable htb = new Hashtable
                {
                    {"requestURL", payConfig.ScanURL},
                    {"postData", postData},
                    {"contentType","application/json"}
                };
                string result = PayUtils.SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", htb);
                return JsonConvert.DeserializeObject<GZNXRefundModel>(result);
            }
            else
            {
                string result = HttpUrlPost(postData, payConfig.ScanURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<GZNXRefundModel>(result);
            }
        }

        /// <summary>
        /// 创建公共请求报文头
        /// </summary>
        /// <param name="payConfig">支付配置</param>
        /// <param name="merchantInfo">商户信息</param>
        /// <param name="merchantSeqNo">请求流水号</param>
        /// <param name="msgCode">服务编码</param>
        /// <returns></returns>
        private static SortedDictionary<string, object> GZNXPayHead(GZNXPayConfig payConfig, PayUtils.MobilePayConfig.PayMerchant merchantInfo, string merchantSeqNo, string msgCode)
        {
            //创建公共请求报文头
            return new SortedDictionary<string, object>
            {
                //服务编码
                { "msg_code", msgCode},
                //请求流水号
                { "seq_no", merchantSeqNo },
                //请求时间YYYYMMDDHHMMSS
                { "req_time", DateTime.Now.ToString("yyyyMMddHHmmss") },
                //版本号
                { "version", payConfig.APIVersion },
                //报文字符集编码
                { "charset", "UTF-8" },
                //应用ID
                { "app_id", payConfig.PlatformAPPID },
                //机构号
                { "mercode", payConfig.Organization },
                //签名类型
                { "sign_type",payConfig.PlatformSignType},
                //商户号
                { "sub_mercode", merchantInfo.MerchantCode }
            };
        }


        /// <summary>
        /// API请求签名
        /// </summary>
        /// <param name="head">报文头</param>
        /// <param name="body">报文体</param>
        /// <param name="privateKey">私钥</param>
        private static string ApiParamSign(SortedDictionary<string, object> head, SortedDictionary<string, object> body, string privateKey)
        {
            // Both parts come from SortedDictionary, so their keys are written in sorted order and
            // the same values always give the same signed text.
            string headJson = JsonConvert.SerializeObject(head);
            string bodyJson = JsonConvert.SerializeObject(body);

            // The signed string is "head=" + headJson + "&body=" + bodyJson, taken before
            // signature exists. The signature then goes into a copy of the head, so the signed
            // head never contains its own signature. Because the outer dictionary is sorted as
            // well, AgwBody is written before AgwHead.
            var requestData = new SortedDictionary<string, SortedDictionary<string, object>>()
            {
                {"AgwHead",new SortedDictionary<string, object>(head){{ "signature", Sign($"head={headJson}" + $"&body={bodyJson}", privateKey) } }},
                {"AgwBody",new SortedDictionary<string, object>(body)},
            };

            return JsonConvert.SerializeObject(requestData);
        }

        /// <summary>
        /// 请求报文签名
        /// </summary>
        /// <param name="contentForSign">被签名数据</param>
        /// <param name="privateKey">私钥</param>
        private static string Sign(string contentForSign, string privateKey)
        {
            //生成密钥
            var privateKeyConvert = RSAPrivateKeyJava2DotNet(privateKey);
            // The key is loaded from the RSAKeyValue XML built by RSAPrivateKeyJava2DotNet, and
            // this provider does the signing.
            var cipher = new RSACryptoServiceProvider();
            cipher.FromXmlString(privateKeyConvert);

            var cipher2 = new RSACryptoServiceProvider();
            var param = cipher.ExportParameters(true);
            cipher2.ImportParameters(param);

            //按照SHA-256的签名算法和私钥对数据进行签名
            using (SHA256CryptoServiceProvider hash = new SHA256CryptoServiceProvider())
            {
                // SignData with a SHA-256 hash object gives an RSA PKCS#1 v1.5 signature over the
                // UTF-8 bytes of the text; its Base64 form becomes the signature field.
                var sign = cipher.SignData(Encoding.UTF8.GetBytes(contentForSign), hash);
                return Convert.ToBase64String(sign);
            }
        }

        /// <summary>
        /// 秘钥格式转换
        /// </summary>
        /// <param name="privateKey"></param>
        /// <returns></returns>
        private static string RSAPrivateKeyJava2DotNet(string privateKey)
        {
            // The key is expected as Base64 of a PKCS#8 DER private key. Bad Base64 throws
            // FormatException, and a key that isn't an RSA CRT private key fails the cast with
            // InvalidCastException.
            RsaPrivateCrtKeyParameters privateKeyParam = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(Convert.FromBase64String(privateKey));
            // BouncyCastle's PublicExponent goes to the XML Exponent element and its private
            // Exponent goes to D. ToByteArrayUnsigned leaves out the leading sign byte that a
            // signed big-integer encoding would add.
            return $"<RSAKeyValue><Modulus>{Convert.ToBase64String(privateKeyParam.Modulus.ToByteArrayUnsigned())}</Modulus><Exponent>{Convert.ToBase64String(privateKeyParam.PublicExponent.ToByteArrayUnsigned())}</Exponent><P>{Convert.ToBase64String(privateKeyParam.P.ToByteArrayUnsigned())}</P><Q>{Convert.ToBase64String(privateKeyParam.Q.ToByteArrayUnsigned())}</Q><DP>{Convert.ToBase64String(privateKeyParam.DP.ToByteArrayUnsigned())}</DP><DQ>{Convert.ToBase64String(privateKeyParam.DQ.ToByteArrayUnsigned())}</DQ><InverseQ>{Convert.ToBase64String(privateKeyParam.QInv.ToByteArrayUnsigned())}</InverseQ><D>{Convert.ToBase64String(privateKeyParam.Exponent.ToByteArrayUnsigned())}</D></RSAKeyValue>";
        }

        /// <summary>
        /// Http(Post)方式发送交易数据至指定URL
        /// </summary>
        /// <param name="postData">交易数据</param>
        /// <param name="requestUrl">发送URL</param>
        /// <returns>返回URL的响应数据</returns>
        public static string HttpUrlPost(string postData, string requestUrl, string contentType = "application/json", int timeout = 0)
        {
            try
            {
                // ServicePointManager is process-wide, so this pins TLS 1.2 for every later
                // HttpWebRequest in the process, not only this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(requestUrl);
                // timeout is in seconds, so the config default of 5 becomes 5000 ms. A value of
                // zero or less leaves HttpWebRequest's own default timeout in place.
                if (timeout > 0)
                    httpReq.Timeout = timeout * 1000;
                httpReq.Method = "POST";
                // With KeepAlive off, each call opens its own connection instead of reusing a
                // pooled one.
                httpReq.KeepAlive = false;
                httpReq.ContentType = contentType;
                // A new, empty cookie container per call means no cookies carry over from one
                // request to the next.
                CookieContainer httpCookies = new CookieContainer();
                httpReq.CookieContainer = httpCookies;
                byte[] postBuffer = System.Text.Encoding.UTF8.GetBytes(postData);
                // ContentLength must be the UTF-8 byte count, not the character count; each
                // Chinese character in the JSON takes three bytes.
                httpReq.ContentLength = postBuffer.Length;
                using (Stream swRequestWriter = httpReq.GetRequestStream())
                {
                    swRequestWriter.Write(postBuffer, 0, postBuffer.Length);
                }
                using (HttpWebResponse hwRes = (HttpWebResponse)httpReq.GetResponse())
                {
                    Stream swReseponseReader = hwRes.GetResponseStream();
                    // The reply is always decoded as UTF-8, whatever charset the response headers
                    // state.
                    StreamReader s2 = new StreamReader(swReseponseReader, System.Text.Encoding.GetEncoding("utf-8"));
                    string sResponseResult = s2.ReadToEnd();
                    return sResponseResult;
                }
            }
            catch
            {
                // Any failure, including a non-2xx status (which GetResponse throws as a
                // WebException), is thrown on to the caller with its own message.
                throw;
            }
        }
    }

}
