// Stands in for the KwyPay gateway: form posts at the five paths KwyPayConfig builds, JSON replies.
// sign is checked as the gateway does (sorted pairs, &key=, MD5, upper-case) with the platform key,
// and openid with the app id, that KwyPayService uses.
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using Newtonsoft.Json;

namespace PayGateway
{
    public static class KwyPay
    {
        private const string AppId = "YOUR_KWY_APP_ID";
        private const string PlatformKey = "YOUR_KWY_MD5_KEY";
        private static readonly OrderBook Book = new OrderBook();

        public static void Register(Dictionary<string, Func<string, string>> routes)
        {
            routes["/Payapi/Index/microPay"] = body => Handle(body, MicroPay);
            routes["/Payapi/Index/Webpay"] = body => Handle(body, WebPay);
            routes["/Payapi/Index/orderQuery"] = body => Handle(body, OrderQuery);
            routes["/Payapi/Index/refundPrice"] = body => Handle(body, RefundPrice);
            routes["/Payapi/Index/refundOrderQuery"] = body => Handle(body, RefundOrderQuery);
        }

        private static string Handle(string body, Func<NameValueCollection, object> job)
        {
            NameValueCollection form = HttpUtility.ParseQueryString(body);
            string sign = Gateway.Md5(Gateway.Join(form.AllKeys.Where(k => k != "sign").OrderBy(k => k).Select(k => KeyValuePair.Create(k, form[k]))) + "&key=" + PlatformKey);
            object reply = form["sign"] != sign || form["openid"] != AppId ? Error("40001", "签名错误")
                : form["bind_code"] != Gateway.Merchant["MerchantCode"] ? Error("40002", "商户不存在")
                : job(form);
            return JsonConvert.SerializeObject(reply);
        }

        private static object Error(string errcode, string errmsg) => new { errcode, errmsg };

        private static object OrderInfo(Order o) => new
        {
            no = o.PlatformNo,
            out_no = o.OrderNo,
            pay_status = o.Left == 0 ? "已退款" : o.State,
            price = o.Amount.ToString("0.00", CultureInfo.InvariantCulture),
            transaction_id = o.PlatformNo
        };

        private static Order NewOrder(NameValueCollection form, string state)
        {
            if (Book.Find(form["no"]) != null) return null;
            Order order = Book.Add(form["no"], decimal.Parse(form["price"], CultureInfo.InvariantCulture), "KWY");
            order.State = state;
            return order;
        }

        private static object MicroPay(NameValueCollection form)
        {
            if (string.IsNullOrWhiteSpace(form["auth_code"])) return Error("40003", "auth_code不能为空");
            Order order = NewOrder(form, "已支付");
            return order == null ? Error("40004", "订单号已存在") : new { errcode = "0", errmsg = "ok", order_info = OrderInfo(order) };
        }

        private static object WebPay(NameValueCollection form)
        {
            // The order stays 待支付 for good in this stub, since nothing here ever pays it, whereas
            // a real gateway marks it paid once the payer completes the payment at the link.
            Order order = NewOrder(form, "待支付");
            if (order == null) return Error("40004", "订单号已存在");
            string link = Gateway.DefaultPrefix + "pay/" + order.PlatformNo;
            return new
            {
                errcode = "0",
                errmsg = "ok",
                order_info = OrderInfo(order),
                pay_info = new { price = order.Amount.ToString("0.00", CultureInfo.InvariantCulture), pic_url = link + ".png", link_url = link }
            };
        }

        private static object OrderQuery(NameValueCollection form)
        {
            Order order = Book.Find(form["transaction_id"], form["out_no"]);
            return order == null ? Error("40005", "订单不存在") : new { errcode = "0", errmsg = "ok", order_info = OrderInfo(order) };
        }

        private static object RefundPrice(NameValueCollection form)
        {
            Order order = Book.Find(form["transaction_id"], form["out_no"]);
            if (order == null) return Error("40005", "订单不存在");
            Refund refund = order.Refund(form["refund_no"], decimal.Parse(form["refund_price"], CultureInfo.InvariantCulture), "KWYR");
            return refund == null ? Error("40006", "退款金额超过可退金额") : new { errcode = "0", errmsg = "ok", order_info = OrderInfo(order) };
        }

        private static object RefundOrderQuery(NameValueCollection form)
        {
            Refund refund = string.IsNullOrEmpty(form["out_refund_no"]) ? Book.Find(form["transaction_id"])?.Refunds.LastOrDefault() : Book.FindRefund(form["out_refund_no"]);
            return refund == null ? Error("40007", "退款单不存在") : new { errcode = "0", errmsg = "ok", status = "退款成功" };
        }
    }
}
