using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using PayGateway;
using telneVan;
using telneVan.PayModel;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Xunit;

namespace telneVan.Tests
{
    /// <summary>
    /// Starts the gateway stand-in in-process on a free loopback port and points every setting at
    /// it, once, before any test of the collection runs.
    /// </summary>
    public class GatewayFixture : IDisposable
    {
        private readonly HttpListener listener;

        public string Url { get; }

        public GatewayFixture()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener = Gateway.Start(Url + "/");
            foreach (string name in new[] { "KWYPAY_URL", "UNIONPAY_URL", "CCBPAY_URL", "CCBPAY_REFUND_URL", "GZNXPAY_URL", "ICBCPAY_URL", "UPHICOO_URL" })
            {
                Environment.SetEnvironmentVariable(name, Url);
            }
            Environment.SetEnvironmentVariable("GZNXPAY_PRIVATE_KEY", Gateway.Key("gznx_private"));
            Environment.SetEnvironmentVariable("ICBCPAY_PRIVATE_KEY", Gateway.Key("icbc_app_private"));
            Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", Gateway.Key("icbc_gateway_public"));
        }

        /// <summary>The test merchant of stubs/test-merchant.json, its proxy at the stand-in.</summary>
        public PayMerchant Merchant()
        {
            PayMerchant merchant = JsonConvert.DeserializeObject<PayMerchant>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "test-merchant.json")));
            merchant.MobilePayProxyURL = Url + "/MobilePayProxy.asmx";
            return merchant;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    [CollectionDefinition("Gateway")]
    public class GatewayCollection : ICollectionFixture<GatewayFixture>
    {
    }

    /// <summary>
    /// NorvoRioService calls as a point-of-sale program makes them, read back as PayResultModel.
    /// </summary>
    public static class Pos
    {
        public const string AuthCode = "134567890123456789";

        public static string NewNo(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 24);

        public static PayResultModel Read(string json) => JsonConvert.DeserializeObject<PayResultModel>(json);

        public static PayResultModel Pay(MobilePayOperators op, PayMerchant merchant, string orderCode, bool isProxy = false, string payDesc = "") =>
            Read(NorvoRioService.ESTScanPay(op, merchant, AuthCode, orderCode, "0.01", payDesc, isProxy));

        public static PayResultModel Query(MobilePayOperators op, PayMerchant merchant, string orderCode, string tradeNo) =>
            Read(NorvoRioService.ObveBexQuery(op, merchant, orderCode, tradeNo, "0.01", "WECHAT", 1, false));

        public static PayResultModel Refund(MobilePayOperators op, PayMerchant merchant, string refundCode, string tradeNo, string amount = "0.01") =>
            Read(NorvoRioService.ObveBexRefund(op, merchant, refundCode, tradeNo, amount, false));

        public static PayResultModel RefundQuery(MobilePayOperators op, PayMerchant merchant, string refundCode, string tradeNo) =>
            Read(NorvoRioService.ObveBexRefundQuery(op, merchant, refundCode, tradeNo, "0.01", false));

        /// <summary>
        /// Pays a new order, queries it by the trade_no the pay returned, refunds it whole and
        /// queries the refund; asserts each result_code.
        /// </summary>
        public static void AssertFlow(MobilePayOperators op, PayMerchant merchant, string refundQueryCode = "100", string payDesc = "")
        {
            string orderCode = NewNo("T"), refundCode = NewNo("R");
            PayResultModel pay = Pay(op, merchant, orderCode, false, payDesc);
            Assert.Equal("100", pay.result_code);
            Assert.False(string.IsNullOrEmpty(pay.trade_no));

            PayResultModel query = Query(op, merchant, orderCode, pay.trade_no);
            Assert.Equal("100", query.result_code);
            Assert.Equal(orderCode, query.trade_num);

            Assert.Equal("100", Refund(op, merchant, refundCode, pay.trade_no).result_code);

            PayResultModel refundQuery = RefundQuery(op, merchant, refundCode, pay.trade_no);
            Assert.Equal(refundQueryCode, refundQuery.result_code);
            Assert.Equal(refundCode, refundQuery.trade_num);
        }
    }
}
