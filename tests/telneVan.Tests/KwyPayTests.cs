using System;
using telneVan.KwyPay;
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class KwyPayTests
    {
        private const MobilePayOperators Op = MobilePayOperators.kwypay;
        private readonly GatewayFixture gateway;

        public KwyPayTests(GatewayFixture gateway)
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
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_carry_the_gateway_errmsg()
        {
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            PayResultModel refund = Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02");
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            PayResultModel query = Pos.Query(Op, gateway.Merchant(), Pos.NewNo("T"), "");
            Assert.Equal(((int)EnumResultCode.CODE_REFUNID_ERROR).ToString(), query.result_code);
            Assert.Equal("订单不存在", query.result_desc);
        }

        [Fact]
        public void WebPay_answers_a_link_for_a_new_order()
        {
            KwyPayConfig config = new KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL"));

            var result = KwyPayAPI.WebPay(config, gateway.Merchant(), Pos.NewNo("W"), "0.01", false);

            Assert.Equal("0", result.errcode);
            Assert.False(string.IsNullOrEmpty(result.pay_info.link_url));
        }
    }
}
