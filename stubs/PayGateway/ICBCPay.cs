// Stands in for the ICBC open platform: form posts at the four paths ICBCPayConfig builds. The
// request's RSA2 signature (sorted pairs but sign) is checked with keys/icbc_app_public.txt; every
// reply is {"response_biz_content":{...},"sign":"..."}, signed over the business content's JSON
// with keys/icbc_gateway_private.txt.
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayGateway
{
    public static class ICBCPay
    {
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/api/qrcode/V2/pay"] = body => Handle(body, Pay);
            routes["/api/qrcode/V2/query"] = body => Handle(body, Query);
            routes["/api/qrcode/V2/reject"] = body => Handle(body, Reject);
            routes["/api/qrcode/reject/query/V3"] = body => Handle(body, RejectQuery);
        }

        private static string Handle(string body, Func<JObject, object> job)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            string signed = Gateway.Join(form.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal).Select(k => KeyValuePair.Create(k, form[k])));
            JObject biz = JObject.FromObject(Gateway.RsaVerify(signed, form["sign"], "icbc_app_public")
                ? job(JObject.Parse(form["biz_content"] ?? "{}"))
                : Fail("40001", "签名验证失败"));
            string content = biz.ToString(Formatting.None);
            return JsonConvert.SerializeObject(new { response_biz_content = biz, sign = Convert.ToBase64String(Gateway.RsaSign(content, "icbc_gateway_private")) });
        }

        private static object Fail(string code, string msg) => new { return_code = code, return_msg = msg };

        private static object Paid(Order order) => new { return_code = "0", return_msg = "success", pay_status = "1", order_id = order.PlatformNo, out_trade_no = order.OrderNo };

        private static Order Find(JObject biz) => Book.Find((string)biz["order_id"], (string)biz["out_trade_no"]);

        private static object Pay(JObject biz)
        {
            if (string.IsNullOrWhiteSpace((string)biz["qr_code"])) return Fail("1", "付款码不能为空");
            if (Book.Find((string)biz["out_trade_no"]) != null) return Fail("2", "商户订单号重复");
            // Any non-empty qr_code pays at once with pay_status 1 in this stub, whereas a real
            // gateway can decline the code or leave the order waiting for the payer.
            return Paid(Book.Add((string)biz["out_trade_no"], decimal.Parse((string)biz["order_amt"], CultureInfo.InvariantCulture), "ICBC"));
        }

        private static object Query(JObject biz)
        {
            Order order = Find(biz);
            return order == null ? new { return_code = "0", return_msg = "支付记录不存在", pay_status = "-1" } : Paid(order);
        }

        private static object Reject(JObject biz)
        {
            Order order = Find(biz);
            if (order == null) return Fail("3", "订单不存在");
            Refund refund = order.Refund((string)biz["reject_no"], decimal.Parse((string)biz["reject_amt"], CultureInfo.InvariantCulture), "ICBCR");
            return refund == null ? Fail("4", "退款金额超过可退金额") : new { return_code = "0", return_msg = "success", order_id = order.PlatformNo };
        }

        private static object RejectQuery(JObject biz)
        {
            Order order = Find(biz);
            if (order == null) return Fail("5", "订单不存在");
            List<Refund> refunds = order.Refunds.Where(r => r.RefundNo == (string)biz["reject_no"]).ToList();
            return new
            {
                return_code = "0",
                return_msg = "success",
                order_id = order.PlatformNo,
                out_trade_no = order.OrderNo,
                refund_json_list = JsonConvert.SerializeObject(refunds.Select(r => new { reject_no = r.RefundNo, reject_amt = r.Amount.ToString(CultureInfo.InvariantCulture), refund_id = r.PlatformRefundNo }))
            };
        }
    }
}
