// Stands in for the CCB gateway. Pay and query: form posts (MERCHANTID, POSID, BRANCHID, ccbParam)
// whose ccbParam is opened with the merchant's key, the inverse of stubs/CCB_B2CPay_Util's
// makeCCBParam. Refund: fundParams, AES as CCBPayAPI.Encry makes it with the refund key
// CCBPayAPI uses.
using System.Buffers.Text;
using System.Collections.Specialized;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayGateway
{
    public static class CCBPay
    {
        private const string RefundKey = "REFUND_ENCRYPT_KEY_PLACEHOLDER_1";
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/CCBIS/B2CMainPlat_00_ENPAY"] = PayOrQuery;
            routes["/CCBWeb/refund.jsp"] = Refund;
        }

        private static string PayOrQuery(string body)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            if (form["MERCHANTID"] != Gateway.Merchant["MerchantCode"] || form["POSID"] != Gateway.Merchant["MerchantPosCode"])
            {
                return No(null, "商户或终端不存在");
            }
            string opened = Open(form["ccbParam"], Gateway.Merchant["MerchantKey"]);
            if (opened == null) return No(null, "ccbParam校验失败");
            Dictionary<string, string> param = opened.Split('&').Select(pair => pair.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv.Length > 1 ? kv[1] : "");
            string orderId = param.GetValueOrDefault("ORDERID");
            Order order = Book.Find(orderId);
            switch (param.GetValueOrDefault("TXCODE"))
            {
                case "PAY100":
                    if (string.IsNullOrWhiteSpace(param.GetValueOrDefault("QRCODE"))) return No(orderId, "付款码不能为空");
                    if (order != null) return No(orderId, "订单号重复");
                    if (param.TryGetValue("goods_detail_ali", out string goods))
                    {
                        try { JArray.Parse(goods); } catch (JsonReaderException) { return No(orderId, "商品明细格式错误"); }
                    }
                    // Any non-empty payer code pays the full AMOUNT at once in this stub, whereas
                    // a real gateway can decline the code or leave the order waiting for the payer
                    // to confirm.
                    order = Book.Add(orderId, decimal.Parse(param["AMOUNT"], CultureInfo.InvariantCulture), "CCB");
                    string code = param["QRCODE"];
                    // payer code prefix: 62 UnionPay (4), 2x/3x Alipay (3), else WeChat (2)
                    order.State = code.StartsWith("62") ? "4" : code[0] == '2' || code[0] == '3' ? "3" : "2";
                    return Yes(order);
                case "PAY101":
                    return order == null ? No(orderId, "订单不存在") : Yes(order);
                default:
                    return No(orderId, "交易码不存在");
            }
        }

        private static string Yes(Order order) => JsonConvert.SerializeObject(new
        {
            RESULT = "Y",
            ORDERID = order.OrderNo,
            AMOUNT = order.Amount.ToString(CultureInfo.InvariantCulture),
            QRCODETYPE = order.State,
            TRACEID = order.PlatformNo
        });

        private static string No(string orderId, string errmsg) => JsonConvert.SerializeObject(new { RESULT = "N", ORDERID = orderId, ERRMSG = errmsg });

        /// <summary>Opens a sealed ccbParam: Base64url of nonce (12) + ciphertext + tag (16), AES-GCM under SHA-256(key).</summary>
        private static string Open(string text, string key)
        {
            try
            {
                byte[] sealedText = Base64Url.DecodeFromChars(text);
                byte[] plain = new byte[sealedText.Length - 28];
                using AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(key)), 16);
                aes.Decrypt(sealedText.AsSpan(0, 12), sealedText.AsSpan(12, plain.Length), sealedText.AsSpan(12 + plain.Length), plain);
                return Encoding.UTF8.GetString(plain);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException || e is OverflowException)
            {
                return null;
            }
        }

        private static string Refund(string body)
        {
            string[] fund;
            try
            {
                // CCBPayAPI.Encry: a key longer than 16 gives its first 16 chars as key, its last 16 as IV
                using Aes aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes(RefundKey.Substring(0, 16));
                byte[] cipher = Convert.FromBase64String(HttpUtility.ParseQueryString(body)["fundParams"] ?? "");
                fund = Encoding.UTF8.GetString(aes.DecryptCbc(cipher, Encoding.UTF8.GetBytes(RefundKey.Substring(RefundKey.Length - 16)))).Split('&');
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return RefundReply("YBLA00001", "报文解密失败", null, null);
            }
            if (fund.Length != 3 || fund[0] != Gateway.Merchant["MerchantCode"]) return RefundReply("YBLA00002", "商户不存在", null, null);
            Order order = Book.Find(fund[1]);
            if (order == null) return RefundReply("YBLA00003", "订单不存在", fund[1], null);
            if (order.Refund(null, decimal.Parse(fund[2], CultureInfo.InvariantCulture), "CCBR") == null) return RefundReply("YBLA00004", "退款金额超过可退金额", fund[1], null);
            return RefundReply("000000", "交易成功", order.OrderNo, fund[2]);
        }

        private static string RefundReply(string code, string msg, string orderNum, string amount) =>
            JsonConvert.SerializeObject(new { RETURN_CODE = code, RETURN_MSG = msg, ORDER_NUM = orderNum, AMOUNT = amount });
    }
}
