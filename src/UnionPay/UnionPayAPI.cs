/*
 * Builds, signs and sends UnionPay QR-code requests and maps the replies onto result models. Each
 * public method checks its inputs and returns null without sending anything when a check fails;
 * otherwise it starts from CommonParam, adds its own fields and hands the dictionary to Post. Post
 * drops empty values, adds an MD5 sign from ApiParamSign, writes the pairs as flat XML and sends
 * it to GatewayURL, either directly or through the merchant's SOAP proxy. It then copies each
 * child element of the XML reply into the requested model by name.
 */
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using telneVan.UnionPay.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace telneVan.UnionPay
{
    /// <summary>
    /// 银联扫码支付接口。每个接口：检查参数，组织参数，最后签名，以XML直接或通过代理发送，解析XML应答。
    /// 参数检查不通过时返回null，不发送请求
    /// </summary>
    public class UnionPayAPI
    {
        /// <summary>
        /// 被扫支付
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="authCode">付款码</param>
        /// <param name="clientIP">终端IP</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="goodsBody">商品描述</param>
        /// <param name="payAmount">支付金额(单位:元)</param>
        /// <param name="timeStart">订单生成时间yyyyMMddHHmmss</param>
        /// <param name="timeExpire">订单超时时间yyyyMMddHHmmss</param>
        /// <param name="deviceInfo">终端设备号(可空)</param>
        /// <param name="attach">附加信息(可空)</param>
        /// <param name="isProxy">是否使用代理支付</param>
        public static ScanResultModel MerchantScanPay(UnionPayConfig payConfig, PayMerchant merchantInfo, string authCode, string clientIP, string merchantOrderCode, string goodsBody, string payAmount, string timeStart, string timeExpire, string deviceInfo, string attach, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;
            // Checks return null rather than throw. The amount must parse as a decimal above zero,
            // so "0", "-1" or "abc" send nothing.
            if (!decimal.TryParse(payAmount, out var amount) || amount <= 0) return null;

            Dictionary<string, string> param = CommonParam(payConfig, merchantInfo, "unified.trade.micropay");
            param.Add("out_trade_no", merchantOrderCode);
            param.Add("body", goodsBody);
            // Converts yuan to fen: "12.34" gives 1234.00, formatted without decimals as "1234",
            // and "0.01" gives "1".
            param.Add("total_fee", (amount * 100).ToString("F0"));//单位：分
            param.Add("mch_create_ip", clientIP);
            param.Add("auth_code", authCode);
            param.Add("time_start", timeStart);
            param.Add("time_expire", timeExpire);
            // Device info and attach may be null or empty; Post then leaves them out of both the
            // signature and the body.
            param.Add("device_info", deviceInfo);
            param.Add("attach", attach);
            return Post<ScanResultModel>(payConfig, merchantInfo, param, isProxy);
        }

        /// <summary>
        /// 支付查询(商户订单号与平台订单号至少传入一个)
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">支付金额(不上送)</param>
        /// <param name="isProxy">是否使用代理支付</param>
        public static QueryResultModel QueryPay(UnionPayConfig payConfig, PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;

            // Either order number may be null. Post drops empty values, so only the numbers given
            // are sent, and payAmount is never sent.
            Dictionary<string, string> param = CommonParam(payConfig, merchantInfo, "unified.trade.query");
            param.Add("out_trade_no", merchantOrderCode);
            param.Add("transaction_id", platformOrderCode);
            return Post<QueryResultModel>(payConfig, merchantInfo, param, isProxy);
        }

        /// <summary>
        /// 退款(退款金额即订单金额与退款金额)
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="refundOrderCode">ES商户退款单号</param>
        /// <param name="payAmount">退款金额(单位:元)</param>
        /// <param name="refundChannel">退款渠道 ORIGINAL:原路退款</param>
        /// <param name="isProxy">是否使用代理支付</param>
        public static RefundResultModel RefundPay(UnionPayConfig payConfig, PayMerchant merchantInfo, string platformOrderCode, string merchantOrderCode, string refundOrderCode, string payAmount, string refundChannel, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;
            if (!decimal.TryParse(payAmount, out var amount) || amount <= 0) return null;

            Dictionary<string, string> param = CommonParam(payConfig, merchantInfo, "unified.trade.refund");
            param.Add("transaction_id", platformOrderCode);
            param.Add("out_trade_no", merchantOrderCode);
            param.Add("out_refund_no", refundOrderCode);
            // total_fee and refund_fee both come from the one amount, so the request always
            // refunds that whole amount; "5.00" sends 500 for each.
            param.Add("total_fee", (amount * 100).ToString("F0"));
            param.Add("refund_fee", (amount * 100).ToString("F0"));
            // The merchant code doubles as the operator ID.
            param.Add("op_user_id", merchantInfo.MerchantCode);
            param.Add("refund_channel", refundChannel);
            return Post<RefundResultModel>(payConfig, merchantInfo, param, isProxy);
        }

        /// <summary>
        /// 退款查询(四个单号至少传入一个)
        /// </summary>
        /// <param name="payConfig">支付配置类</param>
        /// <param name="merchantInfo">ES商户类</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="merchantOrderCode">ES商户订单号</param>
        /// <param name="platformRefundCode">平台退款单号</param>
        /// <param name="refundOrderCode">ES商户退款单号</param>
        /// <param name="isProxy">是否使用代理支付</param>
        public static RefundQueryResultModel RefundQuery(UnionPayConfig payConfig, PayMerchant merchantInfo, string platformOrderCode, string merchantOrderCode, string platformRefundCode, string refundOrderCode, bool isProxy)
        {
            if (payConfig == null) return null;
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode)) return null;

            // Any of the four numbers may be null; only the non-empty ones reach the gateway.
            Dictionary<string, string> param = CommonParam(payConfig, merchantInfo, "unified.trade.refundquery");
            param.Add("transaction_id", platformOrderCode);
            param.Add("out_trade_no", merchantOrderCode);
            param.Add("refund_id", platformRefundCode);
            param.Add("out_refund_no", refundOrderCode);
            return Post<RefundQueryResultModel>(payConfig, merchantInfo, param, isProxy);
        }

        /// <summary>
        /// 公共参数
        /// </summary>
        private static Dictionary<string, string> CommonParam(UnionPayConfig payConfig, PayMerchant merchantInfo, string service)
        {
            // A fresh nonce_str per call makes each signed message differ. The callers' Add calls
            // would throw if they repeated any of these keys.
            return new Dictionary<string, string>()
            {
                { "service", service },
                { "version", "2.0" },
                { "charset", "UTF-8" },
                { "sign_type", "MD5" },
                { "mch_id", merchantInfo.MerchantCode },
                { "sign_agentno", payConfig.Organization },
                { "nonce_str", Guid.NewGuid().ToString("N") }
            };
        }

        /// <summary>
        /// 去掉空值参数，签名，组成XML发送，将XML应答的各元素读入应答模型
        /// </summary>
        private static T Post<T>(UnionPayConfig payConfig, PayMerchant merchantInfo, Dictionary<string, string> param, bool isProxy)
        {
            // Filtering comes first so that the signature covers exactly the pairs that are sent;
            // sign itself is added after it is computed.
            Dictionary<string, string> signParam = param.Where(p => !string.IsNullOrEmpty(p.Value)).ToDictionary(p => p.Key, p => p.Value);
            signParam.Add("sign", ApiParamSign(signParam, payConfig.PlatformKey));//签名信息
            // Element names are the parameter keys, e.g.
            // <xml><service>unified.trade.query</service>...<sign>...</sign></xml>, with no
            // formatting whitespace.
            string postData = new XElement("xml", signParam.Select(p => new XElement(p.Key, p.Value))).ToString(SaveOptions.DisableFormatting);

            string result;
            if (isProxy)
            {
                Hashtable ht = new Hashtable()
                {
                    {"requestURL", payConfig.GatewayURL },
                    {"postData", postData },
                    {"contentType", "text/xml" }
                };
                // Through the proxy, the merchant's MobilePayProxy service posts the XML to the
                // gateway and returns the reply text; PlatformTimeout is not passed on this path.
                result = SoapWSHelper.QuerySoapWebServiceString(merchantInfo.MobilePayProxyURL, "MobilePayProxy", ht);
            }
            else
            {
                // Direct send with PlatformTimeout in seconds; exceptions from the send reach the
                // caller.
                result = ESHttpClient.HttpUrlPost(postData, payConfig.GatewayURL, "text/xml", payConfig.PlatformTimeout);
            }
            // Only the root's direct children are read, each name becoming a property with its
            // text as the value; e.g. <status>0</status> fills status with "0", and names the
            // model lacks are ignored by default.
            return new JObject(XElement.Parse(result).Elements().Select(e => new JProperty(e.Name.LocalName, e.Value))).ToObject<T>();
        }

        /// <summary>
        /// 参数按参数名排序，拼接为k=v&amp;k=v，末尾加&amp;key=MD5Key，MD5后转大写
        /// </summary>
        private static string ApiParamSign(Dictionary<string, string> signParm, string MD5Key)
        {
            // For example, {mch_id=1, body=a} with key k signs "body=a&mch_id=1&key=k"; ordinal
            // order puts uppercase names before lowercase ones.
            string str = string.Join("&", signParm.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value)) + "&key=" + MD5Key;
            // Convert.ToHexString yields the 32 uppercase hex digits of the MD5 digest.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(str)));
        }
    }
}
