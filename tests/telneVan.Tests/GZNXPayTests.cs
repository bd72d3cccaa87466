/*
 * Runs the shared channel tests on the gznxpay operator. Also checks that an oversized refund gets
 * 305 with the bank's coded message, and that querying a refund never made gets 305.
 */
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    public class GZNXPayTests : ChannelTests
    {
        public GZNXPayTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.gznxpay)
        {
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_an_unknown_refund_get_305()
        {
            PayResultModel refund = RefundBeyondWhatIsLeft();
            Assert.Equal("305", refund.result_code);
            Assert.Equal("银行交易返回信息[1000006]：退款金额超过可退金额", refund.result_desc);

            Assert.Equal("305", RefundQuery(NewNo("R"), Pay(NewNo("T")).trade_no).result_code);
        }
    }
}
