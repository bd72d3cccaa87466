using System;
using PayGateway;
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    [Collection("Gateway")]
    public class ICBCPayTests
    {
        private const MobilePayOperators Op = MobilePayOperators.icbcpay;
        private readonly GatewayFixture gateway;

        public ICBCPayTests(GatewayFixture gateway)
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
        public void Refund_beyond_what_is_left_and_query_of_unknown_order_get_ERROR()
        {
            string error = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();
            PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));

            PayResultModel refund = Pos.Refund(Op, gateway.Merchant(), Pos.NewNo("R"), pay.trade_no, "0.02");
            Assert.Equal(error, refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            PayResultModel query = Pos.Query(Op, gateway.Merchant(), Pos.NewNo("T"), "");
            Assert.Equal(error, query.result_code);
            Assert.Equal("", query.trade_no);
        }

        [Fact]
        public void Reply_whose_signature_does_not_check_gets_EXCEPTION()
        {
            string bankKey = Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY");
            Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", Gateway.Key("icbc_app_public"));
            try
            {
                PayResultModel pay = Pos.Pay(Op, gateway.Merchant(), Pos.NewNo("T"));
                Assert.Equal(((int)CommonEnums.PayCodeEnums.EXCEPTION).ToString(), pay.result_code);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", bankKey);
            }
        }
    }
}
