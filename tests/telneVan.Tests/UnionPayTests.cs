/*
 * Runs the shared channel tests on the unionpay operator. Also checks that an oversized refund and
 * a query of a refund never made get CODE_REFUNID_ERROR with the gateway's code word. An unknown
 * order's query gets CODE_PARAM_PRESENT_ERROR instead.
 */
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    public class UnionPayTests : ChannelTests
    {
        public UnionPayTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.unionpay)
        {
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_queries_of_unknown_order_and_refund_are_refused()
        {
            PayResultModel refund = RefundBeyondWhatIsLeft();
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), refund.result_code);
            Assert.Equal("REFUND_FEE_EXCEED", refund.result_desc);

            PayResultModel query = Query(NewNo("T"), "");
            Assert.Equal(((int)EnumResultCode.CODE_PARAM_PRESENT_ERROR).ToString(), query.result_code);
            Assert.Equal("订单不存在", query.result_desc);

            // A real refund is made first, so the trade exists and only the refund number is
            // unknown.
            string tradeNo = Pay(NewNo("T")).trade_no;
            Assert.Equal("100", Refund(NewNo("R"), tradeNo).result_code);
            PayResultModel refundQuery = RefundQuery(NewNo("R"), tradeNo);
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), refundQuery.result_code);
            Assert.Equal("REFUNDNOTEXIST", refundQuery.result_desc);
        }
    }
}
