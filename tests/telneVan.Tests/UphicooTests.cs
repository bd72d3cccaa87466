using telneVan.PayModel;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class UphicooTests
    {
        private const MobilePayOperators Op = MobilePayOperators.uphicoo;
        private static readonly string RefundError = ((int)EnumResultCode.CODE_REFUNID_ERROR).ToString();
        private readonly GatewayFixture gateway;

        public UphicooTests(GatewayFixture gateway)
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
        public void Merchant_with_a_wrong_key_gets_the_gateway_message()
        {
            PayMerchant merchant = gateway.Merchant();
            merchant.MerchantKey += "x";

            PayResultModel pay = Pos.Pay(Op, merchant, Pos.NewNo("T"));

            Assert.Equal(RefundError, pay.result_code);
            Assert.Equal("签名错误", pay.result_desc);
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_an_unknown_refund_are_refused()
        {
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            Assert.Equal(RefundError, Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02").result_code);
            Assert.Equal(RefundError, Pos.RefundQuery(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no).result_code);
        }
    }
}
