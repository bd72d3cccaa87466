/*
 * Runs the shared channel tests on the uphicoo operator. Also checks that a merchant with a wrong
 * key gets CODE_REFUNID_ERROR carrying the gateway's signature message. An oversized refund and a
 * query of a refund never made get the same code.
 */
using telneVan.PayModel;
using telneVan.PayUtils;
using telneVan.PayUtils.MobilePayConfig;
using Xunit;

namespace telneVan.Tests
{
    public class UphicooTests : ChannelTests
    {
        private static readonly string RefundError = ((int)EnumResultCode.CODE_REFUNID_ERROR).ToString();

        public UphicooTests(GatewayFixture gateway) : base(gateway, MobilePayOperators.uphicoo)
        {
        }

        [Fact]
        public void Merchant_with_a_wrong_key_gets_the_gateway_message()
        {
            PayMerchant merchant = Gateway.Merchant();
            // Any change to the key makes the gateway's MD5 sign differ, so it answers 100001 with
            // 签名错误 before looking at the order.
            merchant.MerchantKey += "x";

            PayResultModel pay = Pay(NewNo("T"), merchant: merchant);

            Assert.Equal(RefundError, pay.result_code);
            Assert.Equal("签名错误", pay.result_desc);
        }

        [Fact]
        public void Refund_beyond_what_is_left_and_query_of_an_unknown_refund_are_refused()
        {
            Assert.Equal(RefundError, RefundBeyondWhatIsLeft().result_code);
            Assert.Equal(RefundError, RefundQuery(NewNo("R"), Pay(NewNo("T")).trade_no).result_code);
        }
    }
}
