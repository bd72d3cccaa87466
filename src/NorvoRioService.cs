/*
 * Routes each barcode-payment operation (scan pay, pay query, refund and refund query) to the
 * service class for the operator chosen by a MobilePayOperators value. It returns that service's
 * string result as is. Every method is a static switch over the operator. A value with no case
 * yields a JSON-serialized PayResultModel with result_code "305", an empty trade_no, the caller's
 * order number in trade_num, and a message that names the operator by its integer value. No state
 * is kept, so calls may come in any order and are linked only by the order numbers callers pass
 * in.
 */
using telneVan.VelnoNix;
using telneVan.PayModel;
using telneVan.PayUtils;
using MobilePayConfig = telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;

namespace telneVan
{
    /// <summary>
    /// 电子支付服务接口
    /// </summary>
    public class NorvoRioService
    {
        #region ====交易支付服务====

        /// <summary>
        /// ESE条码扫码支付
        /// </summary>
        /// <param name="mobilePayOperator">手机支付运营商</param>
        /// <param name="payMerchant">支付商户信息</param>
        /// <param name="authCode">扫码支付授权码</param>
        /// <param name="orderCode">商户订单号</param>
        /// <param name="oderAmount">订单金额，单位：元</param>
        /// <param name="payDesc">支付描述</param>
        /// <param name="isProxy">是否服务器代理访问</param>
        public static string ESTScanPay(MobilePayOperators mobilePayOperator, MobilePayConfig.PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, string payDesc, bool isProxy)
        {
            // Each case forwards the merchant, auth code, order number and amount unchanged. Only
            // the ccbpay handler receives payDesc, so a description given for any other operator
            // goes no further than this method.
            switch (mobilePayOperator)
            {
                case MobilePayOperators.kwypay:
                    return KwyPayService.KwyPayScan(payMerchant, authCode, orderCode, oderAmount, isProxy);
                case MobilePayOperators.unionpay:
                    return UnionPayService.UnionPayScan(payMerchant, authCode, orderCode, oderAmount, isProxy);
                case MobilePayOperators.ccbpay:
                    return CCBPayService.CCBPayScan(payMerchant, authCode, orderCode, oderAmount, payDesc, isProxy);
                case MobilePayOperators.gznxpay:
                    return GZNXPayService.GZNXPayScan(payMerchant, authCode, orderCode, oderAmount,  isProxy);
                case MobilePayOperators.icbcpay:
                    return ICBCPayService.ICBCPayScan(payMerchant, authCode, orderCode, oderAmount, isProxy);
                case MobilePayOperators.uphicoo:
                    return UphicooPayService.UphicooPayScan(payMerchant, authCode, orderCode, oderAmount, isProxy);
                default:
                    // An unhandled operator gets a failure result built here rather than an
                    // exception, so callers parsing the returned JSON must check result_code for
                    // 305. For example, passing (MobilePayOperators)99 returns a result whose
                    // message contains 【99】 and whose trade_num is orderCode.
                    return JsonConvert.SerializeObject(new PayResultModel()
                    {
                        result_code = 305.ToString(),
                        trade_no = "",
                        trade_num = orderCode,
                        result_desc = string.Format("系统异常：【{0}】该通道不支持进行交易。",(int)mobilePayOperator)
                    });
            }
        }

        /// <summary>
        /// ESE条码扫码查询
        /// </summary>
        /// <param name="mobilePayOperator">手机支付运营商</param>
        /// <param name="payMerchant">支付商户信息</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">订单金额，单位：元</param>
        /// <param name="payType">支付方式：Unknown=0,WeiXin=1,Alipay=2,UnionPay=3,ICBC=4,CCB=5,CMB=6</param>
        /// <param name="queryCount">查询次数</param>
        /// <param name="isProxy">是否服务器代理访问</param>
        public static string ObveBexQuery(MobilePayOperators mobilePayOperator, MobilePayConfig.PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, string payType, int queryCount, bool isProxy)
        {
            // Only ccbpay receives payType and queryCount, and it gets them in place of payAmount.
            // Every other handler receives payAmount and never sees those two values, so
            // queryCount has an effect only on that channel.
            switch (mobilePayOperator)
            {
                case MobilePayOperators.kwypay:
                    return KwyPayService.KwyPayQuery(payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.unionpay:
                    return UnionPayService.UnionPayQuery(payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.ccbpay:
                    return CCBPayService.CCBPayQuery(payMerchant, merchantOrderCode, platformOrderCode, payType, queryCount, isProxy);
                case MobilePayOperators.gznxpay:
                    return GZNXPayService.GZNXPayQuery(payMerchant, merchantOrderCode,  platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.icbcpay:
                    return ICBCPayService.ICBCPayQuery(payMerchant, merchantOrderCode,  platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.uphicoo:
                    return UphicooPayService.UphicooPayQuery(payMerchant, merchantOrderCode,  platformOrderCode, payAmount, isProxy);
                default:
                    // trade_num carries merchantOrderCode rather than platformOrderCode, even when
                    // the caller supplies both, so the failure is reported against the merchant's
                    // own order number.
                    return JsonConvert.SerializeObject(new PayResultModel()
                    {
                        result_code = 305.ToString(),
                        trade_no = "",
                        trade_num = merchantOrderCode,
                        result_desc = string.Format("系统异常：【{0}】该通道不支持进行交易查询。",(int)mobilePayOperator)
                    });
            }
        }

        #endregion ====交易支付服务====

        #region ====退货服务====

        /// <summary>
        /// ESE条码扫码退货
        /// </summary>
        /// <param name="mobilePayOperator">手机支付运营商</param>
        /// <param name="payMerchant">支付商户信息</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">退款金额，单位：元</param>
        /// <param name="isProxy">是否服务器代理访问</param>
        public static string ObveBexRefund(MobilePayOperators mobilePayOperator, MobilePayConfig.PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // All six handlers, ccbpay included, take the same five arguments in the same order.
            // Refund therefore has no operator-specific extras, unlike scan pay and query.
            switch (mobilePayOperator)
            {
                case MobilePayOperators.kwypay:
                    return KwyPayService.KwyPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.unionpay:
                    return UnionPayService.UnionPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.ccbpay:
                    return CCBPayService.CCBPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.gznxpay:
                    return GZNXPayService.GZNXPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.icbcpay:
                    return ICBCPayService.ICBCPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                case MobilePayOperators.uphicoo:
                    return UphicooPayService.UphicooPayRefund(payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                default:
                    // The failure is keyed by refundOrderCode, not by the platform order being
                    // refunded.
                    return JsonConvert.SerializeObject(new PayResultModel()
                    {
                        result_code = 305.ToString(),
                        trade_no = "",
                        trade_num = refundOrderCode,
                        result_desc = string.Format("系统异常：【{0}】该通道不支持进行退款。",(int)mobilePayOperator)
                    });
            }
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        /// <param name="mobilePayOperator">手机支付运营商</param>
        /// <param name="payMerchant">支付商户信息</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="payAmount">退款金额，单位：元</param>
        /// <param name="isProxy">是否服务器代理访问</param>
        public static string ObveBexRefundQuery(MobilePayOperators mobilePayOperator, MobilePayConfig.PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // Refund query covers five channels. ccbpay has no case and falls through to the 305
            // failure below.
            switch (mobilePayOperator)
            {
                // The kwypay refund query takes only the merchant, both order numbers and the
                // proxy flag; payAmount is not passed to it.
                case MobilePayOperators.kwypay:
                    return KwyPayService.KwyPayRefundQuery(payMerchant, refundOrderCode, platformOrderCode, isProxy);
                case MobilePayOperators.unionpay:
                    // unionpay gets platformOrderCode first, then two empty strings, then
                    // refundOrderCode and payAmount. Argument positions differ between handlers,
                    // so any change here must follow each handler's own parameter list.
                    return UnionPayService.UnionPayRefundQuery(payMerchant, platformOrderCode, "", "", refundOrderCode, payAmount, isProxy);
                case MobilePayOperators.gznxpay:
                    // gznxpay, icbcpay and uphicoo share one shape: platformOrderCode goes in both
                    // the first and third positions with an empty string between, followed by
                    // refundOrderCode and payAmount.
                    return GZNXPayService.GZNXPayRefundQuery(payMerchant, platformOrderCode, "", platformOrderCode, refundOrderCode, payAmount, isProxy);
                case MobilePayOperators.icbcpay:
                    return ICBCPayService.ICBCPayRefundQuery(payMerchant, platformOrderCode, "", platformOrderCode, refundOrderCode, payAmount, isProxy);
                case MobilePayOperators.uphicoo:
                    return UphicooPayService.UphicooPayRefundQuery(payMerchant, platformOrderCode, "", platformOrderCode, refundOrderCode, payAmount, isProxy);
            }

            // Reached by every operator without a case above, because each case returns directly.
            // The result has the same form as the other methods' fallbacks and is keyed by
            // refundOrderCode.
            return JsonConvert.SerializeObject(new PayResultModel()
            {
                result_code = 305.ToString(),
                trade_no = "",
                trade_num = refundOrderCode,
                result_desc = string.Format("系统异常：【{0}】该通道不支持进行退款查询。",(int)mobilePayOperator)
            });
        }

        #endregion ====退货服务====

    }
}
