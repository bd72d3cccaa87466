/*
 * Runs every shared channel test on the ccbpay operator, with a JSON goods list as the pay
 * description and 305 as the expected refund-query code. Adds checks that a plain-text description
 * still pays, and that an oversized refund and an unknown order's query both get 305.
 */
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    public class CCBPayTests : ChannelTests
    {
        public CCBPayTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.ccbpay)
        {
        }

        /// <summary>CCB has no refund query: NorvoRioService answers 305.</summary>
        protected override string RefundQueryCode => "305";

        protected override string GoodsDetail => "[{\"goods_id\":\"G001\",\"goods_name\":\"矿泉水\",\"quantity\":1,\"price\":0.01}]";

        [Fact]
        public void Pay_drops_a_payDesc_that_is_not_json()
        {
            Assert.Equal("100", Pay(NewNo("T"), "矿泉水 x1").result_code);
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_get_305()
        {
            PayResultModel refund = RefundBeyondWhatIsLeft();
            Assert.Equal("305", refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            // A fresh order code with an empty trade number names an order the gateway never took.
            Assert.Equal("305", Query(NewNo("T"), "").result_code);
        }
    }
}
