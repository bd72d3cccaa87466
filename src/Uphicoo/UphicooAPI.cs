/*
 * Builds, signs and sends four requests to the Uphicoo platform (barcode pay, order query, refund
 * and refund query) and deserializes each JSON reply into its model type. Every method follows the
 * same steps. It validates inputs and returns null on failure, then fills a string dictionary with
 * appid, a seconds timestamp and merchant fields. It adds a sign entry from ApiParamSign over the
 * entries already present and serializes the dictionary to JSON. Finally it either posts the JSON
 * to the endpoint built by UphicooConfig or passes it through the proxy at the merchant's
 * MobilePayProxyURL. Nothing is kept between calls.
 */
using telneVan.Uphicoo.Model;
using telneVan.PayUtils;
using MobilePayConfig = telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace telneVan.Uphicoo
{
    /// <summary>
    /// 优合合聚服务接口
    /// </summary>
    internal class UphicooAPI
    {
        #region ====统一扫码支付及查询、退款服务====

        /// <summary>
        /// ESP条码扫码支付
        /// </summary>
        /// <param name="payConfig">平台支付配置</param>
        /// <param name="merchantInfo">支付商户信息</param>
        /// <param name="authCode">授权码，18开头18位数字（微信、支付宝、银联二维码都可以使用），也可以是：条码、手机付款码（限7位数字）</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="payAmount">支付订单金额【单位：元】,最大2位小数</param>
        /// <param name="isProxy">是否走代理</param>
        public static UphicoobarcodeModel UphicooBarcode(UphicooConfig payConfig, MobilePayConfig.PayMerchant merchantInfo, string authCode, string merchantOrderCode, string payAmount, bool isProxy = true)
        {
            if (payConfig == null) { return null; }

            decimal orderAmount;
            // The amount must parse as a decimal above zero: "12.50" passes, while "0", "-1" or
            // "abc" return null. The parsed value serves only this check; the request carries
            // payAmount exactly as given, so "12.5" is sent as "12.5".
            if (!decimal.TryParse(payAmount, out orderAmount) || orderAmount <= 0)
            {
                return null;
            }

            // timestamp is the whole number of seconds between the local clock and the Unix epoch
            // converted to local time, rounded by Convert.ToInt32. store_num and staff_num come
            // from the merchant's shop and POS codes.
            Dictionary<string, string> signDic = new Dictionary<string, string>()
            {
                {"appid",payConfig.PlatformAPPID },
                {"timestamp",Convert.ToInt32((DateTime.Now- TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970,1,1))).TotalSeconds).ToString()},
                {"merchant_num",merchantInfo.MerchantCode },
                {"store_num",merchantInfo.MerchantShopCode },
                {"staff_num",merchantInfo.MerchantPosCode },
                {"merchant_order_no",merchantOrderCode},
                {"auth_code",authCode },
                {"amount",payAmount },
            };
            // sign must be added last. ApiParamSign hashes only the entries present at this point,
            // so a key added later would be sent outside the signature, and sign never hashes
            // itself.
            signDic.Add("sign", ApiParamSign(signDic, payConfig.PlatformKey));

            string postJsonData = JsonConvert.SerializeObject(signDic);
            if (isProxy)
            {
                // In proxy mode, the real endpoint, the JSON body and its content type travel in a
                // Hashtable under requestURL, postData and contentType. The Hashtable is sent with
                // the operation name MobilePayProxy to merchantInfo.MobilePayProxyURL, and the
                // returned string is deserialized just like a direct reply.
                Hashtable ht = new Hashtable() { { "requestURL", payConfig.BarcodeUphicooURL }, { "postData", postJsonData }, { "contentType", "application/json" } };
                return JsonConvert.DeserializeObject<UphicoobarcodeModel>(SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht));
            }
            else
            {
                // Direct mode posts the JSON body straight to the endpoint, using the config's
                // PlatformTimeout.
                string result = ESHttpClient.HttpUrlPost(postJsonData, payConfig.BarcodeUphicooURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<UphicoobarcodeModel>(result);
            }
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="payConfig">平台支付配置</param>
        /// <param name="merchantInfo">支付商户信息</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">支付订单金额</param>
        /// <param name="isProxy">是否走代理</param>
        public static UphicooqueryModel UphicooQuery(UphicooConfig payConfig, MobilePayConfig.PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy=true)
        {
            if (payConfig == null) { return null; }

            // Query, refund and refund query also return null, without sending anything, when the
            // merchant is missing or its MerchantCode is blank.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }
            Dictionary<string, string> signDic = new Dictionary<string, string>()
            {
                {"appid",payConfig.PlatformAPPID },
                {"timestamp",Convert.ToInt32((DateTime.Now- TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970,1,1))).TotalSeconds).ToString()},
                {"merchant_num",merchantInfo.MerchantCode },
                {"merchant_order_no",merchantOrderCode}
            };
            // order_number is signed and sent only when a platform number exists and differs from
            // the merchant number. For example, merchant "A100" with platform "" or "A100" sends
            // merchant_order_no alone, while platform "P9" adds order_number=P9.
            if (!string.IsNullOrEmpty(platformOrderCode)&& platformOrderCode!= merchantOrderCode)
            {
                signDic.Add("order_number", platformOrderCode);
            }
          
         
           
            signDic.Add("sign", ApiParamSign(signDic, payConfig.PlatformKey));

            string postJsonData = JsonConvert.SerializeObject(signDic);
            if (isProxy)
            {
                Hashtable ht = new Hashtable() { { "requestURL", payConfig.QueryUphicooURL }, { "postData", postJsonData }, { "contentType", "application/json" } };
                return JsonConvert.DeserializeObject<UphicooqueryModel>(SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht));
            }
            else
            {
                string result = ESHttpClient.HttpUrlPost(postJsonData, payConfig.QueryUphicooURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<UphicooqueryModel>(result);
            }
        }

        /// <summary>
        /// 退货（只支持1年内的订单）
        /// </summary>
        /// <param name="payConfig">平台支付配置</param>
        /// <param name="merchantInfo">支付商户信息</param>
        /// <param name="platformOrderCode">平台订单号,支付的时候返回的订单号，订单号是唯一的</param>
        /// <param name="refundOrderCode">商户订单号，只需填写1-30个字母或者数字，不能填写特殊字符.商户一定要保证不同交易的唯一性</param>
        /// <param name="payAmount">退货订单金额【单位：元】,最大2位小数</param>
        /// <param name="isProxy">是否走代理</param>
        public static UphicoorefundModel UphicooRefund(UphicooConfig payConfig, MobilePayConfig.PayMerchant merchantInfo,  string platformOrderCode, string refundOrderCode, string payAmount, bool isProxy = true)
        {
            if (payConfig == null) { return null; }

            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }
            // This method takes the platform number before the refund number, the reverse of
            // UphicooRefundquery. remark is always an empty string, yet it is still signed, so
            // "remark=" appears in the hashed text.
            Dictionary<string, string> signDic = new Dictionary<string, string>()
            {
                {"appid",payConfig.PlatformAPPID },
                {"timestamp",Convert.ToInt32((DateTime.Now- TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970,1,1))).TotalSeconds).ToString()},
                {"merchant_num",merchantInfo.MerchantCode },
                {"staff_num",merchantInfo.MerchantPosCode },
                {"store_num",merchantInfo.MerchantShopCode},
                {"merchant_refund_no",refundOrderCode},
                {"order_number",platformOrderCode},
                {"amount",payAmount},
                {"remark","" }
            };
            signDic.Add("sign", ApiParamSign(signDic, payConfig.PlatformKey));

            string postJsonData = JsonConvert.SerializeObject(signDic);
            if (isProxy)
            {
                Hashtable ht = new Hashtable() { { "requestURL", payConfig.RefundUphicooURL}, { "postData", postJsonData }, { "contentType", "application/json" } };
                return JsonConvert.DeserializeObject<UphicoorefundModel>(SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht));
            }
            else
            {
                string result = ESHttpClient.HttpUrlPost(postJsonData, payConfig.RefundUphicooURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<UphicoorefundModel>(result);
            }
        }

        //退货查询
        public static UphicooreFundqueryModel UphicooRefundquery(UphicooConfig payConfig, MobilePayConfig.PayMerchant merchantInfo, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy = true)
        {
            if (payConfig == null) { return null; }

            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }
            // refund_no is filled from platformOrderCode and merchant_refund_no from
            // refundOrderCode. No store, staff or amount fields are placed in this request.
            Dictionary<string, string> signDic = new Dictionary<string, string>()
            {
                {"appid",payConfig.PlatformAPPID },
                {"timestamp",Convert.ToInt32((DateTime.Now- TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970,1,1))).TotalSeconds).ToString()},
                {"merchant_num",merchantInfo.MerchantCode },
                {"refund_no",platformOrderCode},
                {"merchant_refund_no",refundOrderCode}
              
            };
            signDic.Add("sign", ApiParamSign(signDic, payConfig.PlatformKey));

            string postJsonData = JsonConvert.SerializeObject(signDic);
            if (isProxy)
            {
                // Refund query posts to RefundqueryPriceURL, the /v2/order/refundquery endpoint,
                // by the same proxy or direct route as the other three methods.
                Hashtable ht = new Hashtable() { { "requestURL", payConfig.RefundqueryPriceURL }, { "postData", postJsonData }, { "contentType", "application/json" } };
                return JsonConvert.DeserializeObject<UphicooreFundqueryModel>(SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht));
            }
            else
            {
                string result = ESHttpClient.HttpUrlPost(postJsonData, payConfig.RefundqueryPriceURL, "application/json", payConfig.PlatformTimeout);
                return JsonConvert.DeserializeObject<UphicooreFundqueryModel>(result);
            }
        }

        #endregion

        /// <summary>
        /// 生成扫码支付签名方法，满足：将请求参数按照参数名称的字典序排列，拼接参数和相应值。 
        /// 在拼接好的字符串末尾加上key=API密钥的KEY，然后做md5运算并转换成小写。
        /// </summary>
        /// <param name="signParm">待签参数</param>
        /// <param name="MD5Key">签名的key</param>
        static string ApiParamSign(Dictionary<string, string> signParm, string MD5Key)
        {
            string str = "";
            // Pairs are taken in key order and joined as key=value with & between them; then
            // "&key=" and the secret are appended before hashing. For example, {appid=A, amount=1}
            // with key K hashes the UTF-8 bytes of "amount=1&appid=A&key=K".
            foreach (var item in signParm.OrderBy(p => p.Key))
            {
                // The & is skipped only while str is still blank, which is just before the first
                // pair. With an empty dictionary, the hashed text is "&key=" followed by the key.
                str += ((string.IsNullOrWhiteSpace(str) ? "" : "&") + item.Key + "=" + item.Value);
            }
            // BitConverter writes uppercase hex bytes joined by dashes; removing the dashes and
            // lowercasing gives a 32-character lowercase MD5 hex string.
            string sign = System.BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str + "&key=" + MD5Key))).Replace("-", "").ToLower();
            return sign;
        }
    }
}
