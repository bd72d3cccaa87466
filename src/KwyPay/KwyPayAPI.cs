/*
 * Builds signed, form-encoded requests for a payment platform: scanned-code payment, app/web
 * payment, order query, refund and refund query. It then sends each request and turns the JSON
 * reply into the model classes. Each public method checks its inputs and fills a string dictionary
 * with fields from KwyPayConfig and PayMerchant. It then appends a "sign" field computed by
 * ApiParamSign and joins the pairs as key=value&key=value. If isProxy is false, the body is posted
 * straight to the config's endpoint with the config timeout. Otherwise the URL, body and content
 * type are handed to the merchant's proxy web service method MobilePayProxy. A null return means
 * input checks failed and nothing was sent.
 */
using telneVan.KwyPay.Model;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace telneVan.KwyPay
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and may run in any order.
    /// </summary>
    public class KwyPayAPI
    {
        /// <summary>
        /// 被扫支付
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="authCode">付款方二维码字符串</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="payAmount">支付金额(精确到分)</param>
        /// <param name="isProxy">是否使用K代理支付</param>
        /// <returns></returns>
        public static QueryResultModel MicroPay(KwyPayConfig payConfig, PayMerchant merchantInfo, string authCode, string merchantOrderCode, string payAmount, bool isProxy) 
        {
            // merchantInfo is not checked here, but it must be non-null because MerchantCode and
            // MobilePayProxyURL are read from it below.
            if (payConfig == null) return null;
            decimal p;
            // Rejects amounts that do not parse as a decimal or are zero or negative, such as
            // "abc", "0" or "-1". A valid amount is still sent exactly as the caller's string, not
            // as the parsed value.
            if (!decimal.TryParse(payAmount, out p) || p <= 0) return null;//判断传入的金额是否错误

            // time_stamp is the number of seconds between now and 1970-01-01 taken as local time,
            // rounded by Convert.ToInt32. For example, 1700000000.6 seconds is sent as
            // "1700000001".
            Dictionary<string, string> StockMessage = new Dictionary<string, string>()
            {   { "auth_code", authCode },
                { "bind_code", merchantInfo.MerchantCode },
                { "body", payAmount},
                { "no", merchantOrderCode},
                { "nonce_str","0"},
                { "openid", payConfig.PlatformAPPID},
                { "order_title", "服务区商品"},
                { "price",payAmount},
                { "time_stamp", Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime())
                .TotalSeconds).ToString()}
            };
            // The sign must be added last, after every other field, so that it covers them and is
            // not itself part of the signed string.
            StockMessage.Add("sign", ApiParamSign(StockMessage, payConfig.PlatformKey));//签名信息

            // Pairs are joined in the dictionary's enumeration order, not the key-sorted order
            // used for signing. DefaultIfEmpty keeps Aggregate from throwing on an empty sequence.
            var postData = StockMessage.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);
            if (isProxy)
            {
                // The proxy service receives the target URL, the already-built body and the
                // content type, and makes the platform call on the caller's behalf.
                Hashtable ht = new Hashtable()
                {
                    {"requestURL",payConfig.MicroPayURL },
                    {"postData",postData },
                    {"contentType","application/x-www-form-urlencoded" }
                };
                // The proxy's string reply is treated as the same JSON the platform returns, so it
                // deserializes into the same model.
                var result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
                return JsonConvert.DeserializeObject<QueryResultModel>(result);
            }
            else
            {
                // PlatformTimeout is given in seconds, as set in KwyPayConfig.
                var payResult = ESHttpClient.HttpUrlPost(postData, payConfig.MicroPayURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<QueryResultModel>(payResult);
            }
        }

        /// <summary>
        /// 发起K公付-APP支付
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="payAmount">支付金额(精确到分)</param>
        /// <param name="isProxy">是否使用K代理支付</param>
        /// <returns></returns>
        public static WebPayResultModel WebPay(KwyPayConfig payConfig, PayMerchant merchantInfo, string merchantOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            decimal p;
            // Uses the same amount rule as MicroPay: the value must be a positive decimal, or the
            // method returns null.
            if (!decimal.TryParse(payAmount, out p) || p <= 0) return null;//判断传入的金额是否错误

            // Unlike MicroPay, there is no auth_code, and the fixed notify_url and callback_url
            // fields are included in the signed set.
            Dictionary<string, string> StockMessage = new Dictionary<string, string>()
            {   { "openid", payConfig.PlatformAPPID },
                { "bind_code",merchantInfo.MerchantCode},
                { "no", merchantOrderCode},
                { "order_title", "服务区商品"},
                { "nonce_str","0"},
                { "body", payAmount},
                { "price",payAmount},
                { "time_stamp", Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime())
                .TotalSeconds).ToString()},
                {"notify_url","https://www.shop.example" },
                { "callback_url","https://www.shop.example"}
            };
            // Signs every field above, including both fixed URLs.
            StockMessage.Add("sign", ApiParamSign(StockMessage, payConfig.PlatformKey));//签名信息

            var postData = StockMessage.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);
            if (isProxy)
            {
                Hashtable ht = new Hashtable()
                {
                    {"requestURL",payConfig.WebPayURL },
                    {"postData",postData },
                    {"contentType","application/x-www-form-urlencoded" }
                };
                var result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
                // The reply may carry pay_info with a QR image URL and a link URL besides
                // order_info.
                return JsonConvert.DeserializeObject<WebPayResultModel>(result);
            }
            else
            {
                var payResult = ESHttpClient.HttpUrlPost(postData, payConfig.WebPayURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);//正常发送
                return JsonConvert.DeserializeObject<WebPayResultModel>(payResult);
            }
        }


        /// <summary>
        /// 支付查询
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">支付金额(精确到分)</param>
        /// <param name="isProxy">是否使用K代理支付</param>
        /// <returns></returns>
        public static QueryResultModel OrderQuery(KwyPayConfig payConfig, PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            // Unlike the payment methods, no amount is checked here; payAmount is accepted but
            // never sent.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;

            Dictionary<string, string> StockMessage = new Dictionary<string, string>()
            {
                { "bind_code", merchantInfo.MerchantCode },
                { "openid",payConfig.PlatformAPPID },
                { "nonce_str","0"},
                { "time_stamp", Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds).ToString()}
            };
            // IsNullOrEmpty lets whitespace-only ids through, so " " would be sent and signed. If
            // both ids are empty, the request goes out with neither.
            if (!string.IsNullOrEmpty(platformOrderCode)) StockMessage.Add("transaction_id", platformOrderCode);//ES商户订单号 与 平台订单号 至少传入一个
            if (!string.IsNullOrEmpty(merchantOrderCode)) StockMessage.Add("out_no", merchantOrderCode);
            StockMessage.Add("sign", ApiParamSign(StockMessage, payConfig.PlatformKey));//签名信息

            var postData = StockMessage.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);
            if (isProxy)
            {
                Hashtable ht = new Hashtable()
                {
                    {"requestURL",payConfig.OrderQueryURL },
                    {"postData",postData },
                    {"contentType","application/x-www-form-urlencoded" }
                };
                var result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
                return JsonConvert.DeserializeObject<QueryResultModel>(result);
            }
            else
            {
                var payResult = ESHttpClient.HttpUrlPost(postData, payConfig.OrderQueryURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);//通讯完成
                return JsonConvert.DeserializeObject<QueryResultModel>(payResult);
            }
        }

        /// <summary>
        /// 退款接口
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="refundOrderCode">ES商户的退款订单号</param>
        /// <param name="payAmount">支付金额(精确到分)</param>
        /// <param name="isProxy">是否使用K代理支付</param>
        /// <returns></returns>
        public static QueryResultModel RefundPrice(KwyPayConfig payConfig, PayMerchant merchantInfo, string platformOrderCode, string merchantOrderCode,string refundOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            // payAmount is not checked for format or sign before it is sent.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;

            // price and refund_price both take payAmount, so the refund asked for equals the
            // amount passed in.
            Dictionary<string, string> StockMessage = new Dictionary<string, string>()
            {
                { "bind_code", merchantInfo.MerchantCode },
                { "openid",payConfig.PlatformAPPID },
                { "nonce_str","0"},
                { "time_stamp", Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds).ToString()},
                { "price",payAmount},
                { "refund_no",refundOrderCode },
                { "refund_price",payAmount }
            };
            // These checks use IsNullOrWhiteSpace, so whitespace-only ids are left out. This
            // differs from OrderQuery and RefundOrderQuery.
            if (!string.IsNullOrWhiteSpace(platformOrderCode)) StockMessage.Add("transaction_id", platformOrderCode);//平台订单号
            if (!string.IsNullOrWhiteSpace(merchantOrderCode)) StockMessage.Add("out_no", merchantOrderCode);
            StockMessage.Add("sign", ApiParamSign(StockMessage, payConfig.PlatformKey));//签名信息

            var postData = StockMessage.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);
            if (isProxy)
            {
                Hashtable ht = new Hashtable()
                {
                    {"requestURL",payConfig.RefundPriceURL },
                    {"postData",postData },
                    {"contentType","application/x-www-form-urlencoded" }
                };
                var result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
                return JsonConvert.DeserializeObject<QueryResultModel>(result);
            }
            else
            {
                var payResult = ESHttpClient.HttpUrlPost(postData, payConfig.RefundPriceURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<QueryResultModel>(payResult);
            }
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="refundOrderCode">ES商户的退款订单号</param>
        /// <param name="isProxy">是否使用K代理支付</param>
        /// <returns></returns>
        public static RefundQueryResultModel RefundOrderQuery(KwyPayConfig payConfig, PayMerchant merchantInfo, string platformOrderCode, string refundOrderCode, bool isProxy)
        {
            if (payConfig == null) return null;
            // Both ids are optional, just as the order ids are in OrderQuery.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;

            Dictionary<string, string> StockMessage = new Dictionary<string, string>()
            {
                { "bind_code", merchantInfo.MerchantCode },
                { "openid",payConfig.PlatformAPPID },
                { "nonce_str","0"},
                { "time_stamp", Convert.ToInt32((DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds).ToString()}
            };
            // Each id is added and signed only when it is non-empty, as in OrderQuery.
            if (!string.IsNullOrEmpty(platformOrderCode)) StockMessage.Add("transaction_id", platformOrderCode);//平台订单号
            // The merchant refund number goes out under out_refund_no, while RefundPrice sends it
            // as refund_no.
            if (!string.IsNullOrEmpty(refundOrderCode)) StockMessage.Add("out_refund_no", refundOrderCode);
            StockMessage.Add("sign", ApiParamSign(StockMessage, payConfig.PlatformKey));//签名信息

            var postData = StockMessage.Select(pair => pair.Key + "=" + pair.Value).DefaultIfEmpty("").Aggregate((a, b) => a + "&" + b);

            if (isProxy)
            {
                Hashtable ht = new Hashtable()
                {
                    {"requestURL",payConfig.RefundOrderQueryURL },
                    {"postData",postData },
                    {"contentType","application/x-www-form-urlencoded" }
                };
                var result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
                // The result model holds only error fields plus remark and status; it has no order
                // details.
                return JsonConvert.DeserializeObject<RefundQueryResultModel>(result);
            }
            else
            {
                var payResult = ESHttpClient.HttpUrlPost(postData, payConfig.RefundOrderQueryURL, "application/x-www-form-urlencoded", payConfig.PlatformTimeout);//通讯完成
                return JsonConvert.DeserializeObject<RefundQueryResultModel>(payResult);
            }
        }

        /// <summary>
        /// Builds the MD5 signature. Pairs are sorted by key, joined as key=value with "&amp;",
        /// then "&amp;key=" plus the secret is appended, and the UTF-8 bytes are hashed. For
        /// example, {b:2, a:1} with key K hashes "a=1&amp;b=2&amp;key=K" into 32 uppercase hex
        /// characters. An empty dictionary hashes "&amp;key=K".
        /// </summary>
        public static string ApiParamSign(Dictionary<string,string> signParm, string MD5Key)
        {
            // The using block disposes the hash provider once the signature string has been built.
            using (MD5 md5Hash = new MD5CryptoServiceProvider())
            {
                //step1
                //将所有参数数组拼接成一个url字符串
                var paramStr = "";
                // OrderBy uses the default string comparer. "&" is added only once paramStr is
                // non-blank, so the first pair gets no leading separator.
                foreach (var pair in signParm.OrderBy(p => p.Key))
                    paramStr = paramStr + (string.IsNullOrWhiteSpace(paramStr) ? "" : "&") + pair.Key + "=" + pair.Value;
                //step2
                //在url字符串的最后加上 "&key="+MD5的key,
                var str = paramStr + "&key=" + MD5Key;
                //step3
                //计算生成进行MD5(生成32位)，然后全部大写，形成sign签名
                return BitConverter.ToString(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(str))).Replace("-", "").ToUpper();
            }
        }
    }
}
