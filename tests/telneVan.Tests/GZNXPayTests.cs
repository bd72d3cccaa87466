using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class GZNXPayTests
    {
        private const MobilePayOperators Op = MobilePayOperators.gznxpay;
        private readonly GatewayFixture gateway;

        public GZNXPayTests(GatewayFixture gateway)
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
        public void Refund_beyond_what_is_left_and_query_of_an_unknown_refund_get_305()
        {
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            PayResultModel refund = Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02");
            Assert.Equal("305", refund.result_code);
            Assert.Equal("银行交易返回信息[1000006]：退款金额超过可退金额", refund.result_desc);

            Assert.Equal("305", Pos.RefundQuery(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no).result_code);
        }
    }
}
