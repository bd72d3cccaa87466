// Stands in for the GZNX gateway: JSON {AgwHead, AgwBody} at /agw/mpopenapi, msg_code choosing the
// call. AgwHead.signature is checked over head=<head JSON without the signature>&body=<body JSON>
// (SHA256withRSA) with the test public key keys/gznx_public.txt.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayGateway
{
    public static class GZNXPay
    {
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/agw/mpopenapi"] = Handle;
        }

        private static string Handle(string body)
        {
            JObject request = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            JObject head = (JObject)request["AgwHead"];
            JObject biz = (JObject)request["AgwBody"];
            string signature = (string)head["signature"];
            head.Remove("signature");
            string signed = "head=" + head.ToString(Formatting.None) + "&body=" + biz.ToString(Formatting.None);
            if (!Gateway.RsaVerify(signed, signature, "gznx_public"))
            {
                return Reply(head, "agw.sign_error", "签名验证失败", null);
            }
            object reply = (string)head["msg_code"] switch
            {
                "siip_order_create_and_pay" => Pay(biz),
                "siip_order_result_query" => Query(biz),
                "siip_order_refund" => RefundPay(biz),
                _ => Fail("1000009", "服务编码不存在")
            };
            return Reply(head, "agw.success", "成功", reply);
        }

        private static string Reply(JObject head, string respCode, string respMsg, object body) => JsonConvert.SerializeObject(new
        {
            AgwHead = new { seq_no = (string)head["seq_no"], msg_code = (string)head["msg_code"], resp_time = DateTime.Now.ToString("yyyyMMddHHmmss"), resp_code = respCode, resp_msg = respMsg },
            AgwBody = body
        });

        private static object Fail(string code, string msg) => new { result_code = code, result_msg = msg, msg, order_status = "FAIL" };

        private static object PaidOrder(Order order) => new
        {
            result_code = "0000000",
            result_msg = "成功",
            order_status = order.Refunds.Count > 0 ? "REFUND" : "SUCCESS",
            main_order_no = order.PlatformNo,
            ext_order_no = order.OrderNo,
            total_amt = (int)(order.Amount * 100),
            pay_info = new { pay_no = order.PayNo, pay_amt = ((int)(order.Amount * 100)).ToString() }
        };

        private static object RefundResult(Refund refund) => new
        {
            result_code = "0000000",
            result_msg = "成功",
            refund_status = "S",
            main_order_no = refund.Order.PlatformNo,
            refund_order_no = refund.PlatformRefundNo
        };

        private static object Pay(JObject biz)
        {
            if (string.IsNullOrWhiteSpace((string)biz["auth_code"])) return Fail("1000001", "付款码不能为空");
            if (Book.Find((string)biz["ext_order_no"]) != null) return Fail("1000002", "商户订单号重复");
            // Any non-empty auth_code pays the full total_amt at once in this stub, whereas a real
            // gateway can decline the code or leave the order waiting for the payer.
            Order order = Book.Add((string)biz["ext_order_no"], decimal.Parse((string)biz["total_amt"]) / 100, "GZM");
            order.PayNo = Gateway.NewNo("GZP");
            return PaidOrder(order);
        }

        private static object Query(JObject biz)
        {
            string number = (string)biz["query_no"];
            switch (((string)biz["query_type"])?.ToUpperInvariant())
            {
                case "EXT_ORDER_NO":
                    Order order = Book.Find(number);
                    return order == null ? Fail("1000003", "订单不存在") : PaidOrder(order);
                case "EXT_REFUND_NO":
                    Refund refund = Book.FindRefund(number);
                    return refund == null ? Fail("1000004", "退款单不存在") : RefundResult(refund);
                default:
                    return Fail("1000005", "查询类型错误");
            }
        }

        /// <summary>The order is known by main_order_no or pay_info.pay_no, whichever the caller was given.</summary>
        private static object RefundPay(JObject biz)
        {
            Order order = Book.Find((string)biz["main_order_no"]);
            if (order == null) return Fail("1000003", "订单不存在");
            Refund refund = order.Refund((string)biz["ext_refund_no"], decimal.Parse((string)biz["refund_amt"]) / 100, "GZR");
            return refund == null ? Fail("1000006", "退款金额超过可退金额") : RefundResult(refund);
        }
    }
}
