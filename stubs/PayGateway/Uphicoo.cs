// Stands in for the Uphicoo open API: JSON posts at the four paths UphicooConfig builds. appid and
// sign (sorted pairs, &key=, MD5, lower-case) are checked with the test merchant's app id and key.
using System.Globalization;
using Newtonsoft.Json;

namespace PayGateway
{
    public static class Uphicoo
    {
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/v2/pay/barcode"] = body => Handle(body, Barcode);
            routes["/v2/order/query"] = body => Handle(body, Query);
            routes["/v2/order/refund"] = body => Handle(body, RefundPay);
            routes["/v2/order/refundquery"] = body => Handle(body, RefundQuery);
        }

        private static string Handle(string body, Func<Dictionary<string, string>, object> job)
        {
            Dictionary<string, string> request = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
            string sign = Gateway.Md5(Gateway.Join(request.Where(p => p.Key != "sign").OrderBy(p => p.Key)) + "&key=" + Gateway.Merchant["MerchantKey"]).ToLowerInvariant();
            bool signed = request.GetValueOrDefault("appid") == Gateway.Merchant["MerchantAPPID"] && request.GetValueOrDefault("sign") == sign;
            return JsonConvert.SerializeObject(signed ? job(request) : Error("100001", "签名错误"));
        }

        private static object Error(string code, string message) => new { code, message };

        private static object Success(object data) => new { code = "000000", message = "成功", data };

        private static object OrderData(Order order) => new
        {
            pay_status = order.Left == 0 ? 5 : 1,
            merchant_trade_no = order.PlatformNo,
            order_number = order.PlatformNo,
            merchant_order_no = order.OrderNo
        };

        private static object Barcode(Dictionary<string, string> request)
        {
            if (string.IsNullOrWhiteSpace(request.GetValueOrDefault("auth_code"))) return Error("100002", "付款码不能为空");
            if (Book.Find(request.GetValueOrDefault("merchant_order_no")) != null) return Error("100003", "商户订单号重复");
            return Success(OrderData(Book.Add(request["merchant_order_no"], decimal.Parse(request["amount"], CultureInfo.InvariantCulture), "UPH")));
        }

        private static object Query(Dictionary<string, string> request)
        {
            Order order = Book.Find(request.GetValueOrDefault("merchant_order_no"), request.GetValueOrDefault("order_number"));
            return order == null ? Error("100004", "订单不存在") : Success(OrderData(order));
        }

        private static object RefundPay(Dictionary<string, string> request)
        {
            Order order = Book.Find(request.GetValueOrDefault("order_number"));
            if (order == null) return Error("100004", "订单不存在");
            Refund refund = order.Refund(request.GetValueOrDefault("merchant_refund_no"), decimal.Parse(request["amount"], CultureInfo.InvariantCulture), "UPHR");
            return refund == null ? Error("100005", "退款金额超过可退金额") : Success(RefundData(refund));
        }

        private static object RefundQuery(Dictionary<string, string> request)
        {
            Refund refund = Book.FindRefund(request.GetValueOrDefault("merchant_refund_no"));
            return refund == null ? Error("100006", "退款单不存在") : Success(RefundData(refund));
        }

        private static object RefundData(Refund refund) => new
        {
            refund_status = 1,
            refund_no = refund.PlatformRefundNo,
            merchant_refund_no = refund.RefundNo,
            refund_amount = refund.Amount.ToString(CultureInfo.InvariantCulture)
        };
    }
}
