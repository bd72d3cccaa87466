using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class CCBPayTests
    {
        private const MobilePayOperators Op = MobilePayOperators.ccbpay;
        private readonly GatewayFixture gateway;

        public CCBPayTests(GatewayFixture gateway)
        {
            this.gateway = gateway;
        }

        [Fact]
        public void Pay_with_goods_detail_query_and_refund_succeed_and_refund_query_is_unsupported()
        {
            Pos.AssertFlow(Op, gateway.Merchant(), refundQueryCode: "305",
                payDesc: "[{\"goods_id\":\"G001\",\"goods_name\":\"矿泉水\",\"quantity\":1,\"price\":0.01}]");
        }

        [Fact]
        public void Pay_through_the_proxy_succeeds()
        {
            Assert.Equal("100", Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"), isProxy: true).result_code);
        }

        [Fact]
        public void Pay_drops_a_payDesc_that_is_not_json()
        {
            Assert.Equal("100", Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"), payDesc: "矿泉水 x1").result_code);
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_get_305()
        {
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            PayResultModel refund = Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02");
            Assert.Equal("305", refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            Assert.Equal("305", Pos.Query(Op, gateway.Merchant(), Pos.NewNo("T"), "").result_code);
        }
    }
}
