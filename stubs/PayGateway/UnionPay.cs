// Stands in for the UnionPay QR gateway: XML posts at the path UnionPayConfig builds, the service
// field choosing the call. sign is checked as the gateway does (non-empty pairs sorted, &key=, MD5,
// upper-case) with the platform key that UnionPayService uses. status is the communication result,
// result_code the business result.
using System.Globalization;
using System.Xml.Linq;

namespace PayGateway
{
    public static class UnionPay
    {
        private const string PlatformKey = "YOUR_UNIONPAY_MD5_KEY";
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/pay/gateway"] = Handle;
        }

        private static string Handle(string body)
        {
            Dictionary<string, string> request = XElement.Parse(body).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            string sign = Gateway.Md5(Gateway.Join(request.Where(p => p.Key != "sign" && p.Value != "").OrderBy(p => p.Key, StringComparer.Ordinal)) + "&key=" + PlatformKey);
            if (request.GetValueOrDefault("sign") != sign)
            {
                return Xml(new Dictionary<string, string> { { "status", "400" }, { "message", "签名错误" } });
            }
            Dictionary<string, string> reply = request.GetValueOrDefault("service") switch
            {
                "unified.trade.micropay" => Pay(request),
                "unified.trade.query" => Query(request),
                "unified.trade.refund" => RefundPay(request),
                "unified.trade.refundquery" => RefundQuery(request),
                _ => Fail("SERVICE_NOT_EXIST", "接口不存在")
            };
            reply["status"] = "0";
            return Xml(reply);
        }

        private static string Xml(Dictionary<string, string> fields) => new XElement("xml", fields.Select(p => new XElement(p.Key, p.Value))).ToString(SaveOptions.DisableFormatting);

        private static Dictionary<string, string> Fail(string errCode, string errMsg) =>
            new Dictionary<string, string> { { "result_code", "1" }, { "err_code", errCode }, { "err_msg", errMsg } };

        private static decimal Yuan(string fen) => decimal.Parse(fen, CultureInfo.InvariantCulture) / 100;

        private static Dictionary<string, string> Pay(Dictionary<string, string> request)
        {
            if (string.IsNullOrWhiteSpace(request.GetValueOrDefault("auth_code"))) return Fail("AUTHCODE_EMPTY", "付款码不能为空");
            if (Book.Find(request.GetValueOrDefault("out_trade_no")) != null) return Fail("ORDERNO_USED", "商户订单号重复");
            // Any non-empty auth_code pays the full total_fee at once in this stub, whereas a real
            // gateway can decline the code or leave the order waiting for the payer.
            Order order = Book.Add(request["out_trade_no"], Yuan(request["total_fee"]), "UP");
            return new Dictionary<string, string> { { "result_code", "0" }, { "transaction_id", order.PlatformNo }, { "out_trade_no", order.OrderNo } };
        }

        private static Dictionary<string, string> Query(Dictionary<string, string> request)
        {
            Order order = Book.Find(request.GetValueOrDefault("transaction_id"), request.GetValueOrDefault("out_trade_no"));
            if (order == null) return Fail("ORDERNOTEXIST", "订单不存在");
            string state = order.Refunds.Count > 0 ? "REFUND" : "SUCCESS";
            return new Dictionary<string, string>
            {
                { "result_code", "0" }, { "transaction_id", order.PlatformNo }, { "out_trade_no", order.OrderNo },
                { "trade_state", state }, { "trade_state_desc", state == "REFUND" ? "转入退款" : "支付成功" }
            };
        }

        private static Dictionary<string, string> RefundPay(Dictionary<string, string> request)
        {
            Order order = Book.Find(request.GetValueOrDefault("transaction_id"), request.GetValueOrDefault("out_trade_no"));
            if (order == null) return Fail("ORDERNOTEXIST", "订单不存在");
            Refund refund = order.Refund(request.GetValueOrDefault("out_refund_no"), Yuan(request["refund_fee"]), "UPR");
            if (refund == null) return Fail("REFUND_FEE_EXCEED", "退款金额超过可退金额");
            return new Dictionary<string, string> { { "result_code", "0" }, { "out_refund_no", refund.RefundNo }, { "refund_id", refund.PlatformRefundNo } };
        }

        private static Dictionary<string, string> RefundQuery(Dictionary<string, string> request)
        {
            // The most specific number given decides: refund_id, then out_refund_no, then the order's numbers.
            string refundId = request.GetValueOrDefault("refund_id"), refundNo = request.GetValueOrDefault("out_refund_no");
            List<Refund> refunds = !string.IsNullOrEmpty(refundId) ? Book.Refunds.Where(r => r.PlatformRefundNo == refundId).ToList()
                : !string.IsNullOrEmpty(refundNo) ? Book.Refunds.Where(r => r.RefundNo == refundNo).ToList()
                : Book.Find(request.GetValueOrDefault("transaction_id"), request.GetValueOrDefault("out_trade_no"))?.Refunds ?? new List<Refund>();
            if (refunds.Count == 0) return Fail("REFUNDNOTEXIST", "退款单不存在");
            Dictionary<string, string> reply = new Dictionary<string, string> { { "result_code", "0" }, { "refund_count", refunds.Count.ToString() } };
            for (int i = 0; i < refunds.Count; i++)
            {
                reply["out_refund_no_" + i] = refunds[i].RefundNo;
                reply["refund_id_" + i] = refunds[i].PlatformRefundNo;
                reply["refund_status_" + i] = "SUCCESS";
            }
            return reply;
        }
    }
}
