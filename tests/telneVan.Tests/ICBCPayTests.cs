/*
 * Runs the shared channel tests on the icbcpay operator, where gateway refusals map to the ERROR
 * code. Covers an oversized refund, a query of an unknown order and a query of a refund never
 * made. Also checks that a reply whose signature fails to verify gets EXCEPTION instead.
 */
using System;
using telneVan.PayModel;
using telneVan.PayUtils;
using Xunit;

namespace telneVan.Tests
{
    public class ICBCPayTests : ChannelTests
    {
        /// <summary>
        /// Expected result_code as text: the enum's integer value, not its name.
        /// </summary>
        private static readonly string Error = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();

        public ICBCPayTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.icbcpay)
        {
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_queries_of_unknown_order_and_refund_get_ERROR()
        {
            PayResultModel refund = RefundBeyondWhatIsLeft();
            Assert.Equal(Error, refund.result_code);
            Assert.Equal("退款金额超过可退金额", refund.result_desc);

            PayResultModel query = Query(NewNo("T"), "");
            Assert.Equal(Error, query.result_code);
            Assert.Equal("支付记录不存在", query.result_desc);

            Assert.Equal(Error, RefundQuery(NewNo("R"), Pay(NewNo("T")).trade_no).result_code);
        }

        [Fact]
        public void Reply_whose_signature_does_not_check_gets_EXCEPTION()
        {
            string bankKey = Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY");
            // Verifying with the app's own public key cannot match a reply signed with the
            // gateway's key.
            Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", PayGateway.Gateway.Key("icbc_app_public"));
            try
            {
                Assert.Equal(((int)CommonEnums.PayCodeEnums.EXCEPTION).ToString(), Pay(NewNo("T")).result_code);
            }
            finally
            {
                // Put back in finally so later tests still verify with the gateway key.
                Environment.SetEnvironmentVariable("ICBCPAY_PUBLIC_KEY", bankKey);
            }
        }
    }
}
