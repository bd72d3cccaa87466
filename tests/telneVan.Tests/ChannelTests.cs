/*
 * Each subclass fixes one operator and runs the shared tests against the in-process gateway that
 * GatewayFixture starts for the "Gateway" collection. The helpers call NorvoRioService with the
 * fixture's merchant and an amount of 0.01, then read its JSON reply into a PayResultModel.
 * Assertions then check result_code, result_desc and the echoed numbers. Subclasses tune the round
 * trip through RefundQueryCode and GoodsDetail, and reuse NewNo and RefundBeyondWhatIsLeft for
 * their own error cases.
 */
using System;
using Newtonsoft.Json;
using telneVan.PayModel;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Xunit;

namespace telneVan.Tests
{
    /// <summary>
    /// The jobs every channel offers, through NorvoRioService as a point-of-sale program calls it:
    /// pay, query, refund and refund query in a row, a pay through the MobilePayProxy stand-in, and a
    /// pay whose send fails.
    /// </summary>
    [Collection("Gateway")]
    public abstract class ChannelTests
    {
        /// <summary>
        /// One fixture for the whole collection; it supplies the gateway's base URL and a fresh
        /// test merchant on each call.
        /// </summary>
        protected readonly GatewayFixture Gateway;
        /// <summary>
        /// Picks the channel inside NorvoRioService and, upper-cased, names that channel's URL
        /// setting.
        /// </summary>
        protected readonly MobilePayOperators Op;

        protected ChannelTests(GatewayFixture gateway, MobilePayOperators op)
        {
            Gateway = gateway;
            Op = op;
        }

        /// <summary>
        /// Code the round-trip test expects from refund query; channels without one override it.
        /// </summary>
        protected virtual string RefundQueryCode => "100";

        /// <summary>
        /// Passed as payDesc in the round-trip pay; empty unless a channel needs a goods list.
        /// </summary>
        protected virtual string GoodsDetail => "";

        [Fact]
        public void Pay_query_refund_and_refund_query()
        {
            // Fresh numbers keep tests from clashing in the gateway's shared order book, where a
            // repeated merchant order number is refused.
            string orderCode = NewNo("T"), refundCode = NewNo("R");
            PayResultModel pay = Pay(orderCode, GoodsDetail);
            Assert.Equal("100", pay.result_code);
            Assert.False(string.IsNullOrEmpty(pay.trade_no));

            PayResultModel query = Query(orderCode, pay.trade_no);
            Assert.Equal("100", query.result_code);
            // The query goes by the platform trade number, yet the reply must carry back the
            // merchant order code.
            Assert.Equal(orderCode, query.trade_num);

            Assert.Equal("100", Refund(refundCode, pay.trade_no).result_code);

            PayResultModel refundQuery = RefundQuery(refundCode, pay.trade_no);
            Assert.Equal(RefundQueryCode, refundQuery.result_code);
            Assert.Equal(refundCode, refundQuery.trade_num);
        }

        [Fact]
        public void Pay_through_the_proxy()
        {
            Assert.Equal("100", Pay(NewNo("T"), isProxy: true).result_code);
        }

        /// <summary>A pay whose send fails (here the gateway answers 404) may have been taken: 101, with the real error.</summary>
        [Fact]
        public void Pay_whose_send_fails_is_uncertain_and_tells_why()
        {
            // For example, ccbpay gives "CCBPAY_URL", one of the names the fixture sets.
            string setting = Op.ToString().ToUpperInvariant() + "_URL";
            Environment.SetEnvironmentVariable(setting, Gateway.Url + "/down");
            try
            {
                PayResultModel pay = Pay(NewNo("T"));
                Assert.Equal("101", pay.result_code);
                Assert.Contains("(404)", pay.result_desc);
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave later tests sending to
                // the "/down" path.
                Environment.SetEnvironmentVariable(setting, Gateway.Url);
            }
        }

        /// <summary>
        /// Prefix plus the first 24 hex digits of a GUID, so "T" gives a 25-character number.
        /// </summary>
        protected static string NewNo(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 24);

        private static PayResultModel Read(string json) => JsonConvert.DeserializeObject<PayResultModel>(json);

        /// <summary>
        /// The auth code and the amount are fixed, and the fixture's merchant is used unless a test
        /// passes its own.
        /// </summary>
        protected PayResultModel Pay(string orderCode, string payDesc = "", PayMerchant merchant = null, bool isProxy = false) =>
            Read(NorvoRioService.ESTScanPay(Op, merchant ?? Gateway.Merchant(), "134567890123456789", orderCode, "0.01", payDesc, isProxy));

        protected PayResultModel Query(string orderCode, string tradeNo) =>
            Read(NorvoRioService.ObveBexQuery(Op, Gateway.Merchant(), orderCode, tradeNo, "0.01", "WECHAT", 1, false));

        protected PayResultModel Refund(string refundCode, string tradeNo, string amount = "0.01") =>
            Read(NorvoRioService.ObveBexRefund(Op, Gateway.Merchant(), refundCode, tradeNo, amount, false));

        protected PayResultModel RefundQuery(string refundCode, string tradeNo) =>
            Read(NorvoRioService.ObveBexRefundQuery(Op, Gateway.Merchant(), refundCode, tradeNo, "0.01", false));

        /// <summary>Pays a new order and asks to refund twice its amount.</summary>
        protected PayResultModel RefundBeyondWhatIsLeft() => Refund(NewNo("R"), Pay(NewNo("T")).trade_no, "0.02");
    }
}
