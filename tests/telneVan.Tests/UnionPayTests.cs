using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class UnionPayTests
    {
        private const MobilePayOperators Op = MobilePayOperators.unionpay;
        private readonly GatewayFixture gateway;

        public UnionPayTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public void Pay_query_refund_and_refund_query_succeed()
        {
            Pos.AssertFlow(Op, gateway.Merchant());
        }

        [Fact]
        public void Pay_through_the_proxy_succeeds()
        {
            Assert.Equal("100", Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"), isProxy: true).result_code);
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_are_refused()
        {
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            PayResultModel refund = Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02");
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), refund.result_code);
            Assert.Equal("REFUND_FEE_EXCEED", refund.result_desc);

            PayResultModel query = Pos.Query(Op, gateway.Merchant(), Pos.NewNo("T"), "");
            Assert.Equal(((int)EnumResultCode.CODE_PARAM_PRESENT_ERROR).ToString(), query.result_code);
            Assert.Equal("订单不存在", query.result_desc);
        }
    }
}
