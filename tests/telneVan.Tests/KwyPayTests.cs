/*
 * Runs the shared channel tests on the kwypay operator. Also checks that an oversized refund and
 * an unknown order's query both map to CODE_REFUNID_ERROR while keeping the gateway's message. A
 * refund can be found by the platform order number alone, and KwyPayAPI.WebPay, called directly
 * with a config built from KWYPAY_URL, answers errcode 0 and a link.
 */
using System;
using telneVan.KwyPay;
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    public class KwyPayTests : ChannelTests
    {
        public KwyPayTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.kwypay)
        {
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_carry_the_gateway_errmsg()
        {
            PayResultModel refund = RefundBeyondWhatIsLeft();
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            PayResultModel query = Query(NewNo("T"), "");
            // Unknown-order queries share the refund error code here; only result_desc tells them
            // apart.
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), query.result_code);
            Assert.Equal("订单不存在", query.result_desc);
        }

        [Fact]
        public void Refund_query_by_the_platform_order_number_alone_finds_the_refund()
        {
            string tradeNo = Pay(NewNo("T")).trade_no;
            Refund(NewNo("R"), tradeNo);
            // An empty refund code leaves the trade number as the only key for finding the refund.
            Assert.Equal("100", RefundQuery("", tradeNo).result_code);
        }

        [Fact]
        public void WebPay_answers_a_link_for_a_new_order()
        {
            // The URL is read from the setting the fixture pointed at the gateway.
            KwyPayConfig config = new KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL"));

            var result = KwyPayAPI.WebPay(config, Gateway.Merchant(), NewNo("W"), "0.01", false);

            Assert.Equal("0", result.errcode);
            Assert.False(string.IsNullOrEmpty(result.pay_info.link_url));
        }
    }
}
