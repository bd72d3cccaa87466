/*
 * Wraps four ICBC QR-code operations (barcode payment, payment query, refund and refund query) as
 * static methods. Each method checks its inputs and returns null at the first check that fails. It
 * then builds a DefaultIcbcClient from the app id and keys in ICBCPayConfig and creates the
 * matching request object. The request is pointed at the config's endpoint address and the
 * merchant's proxy address, its nested business object is filled, and it is sent. The isProxy flag
 * picks executeProxy or execute; nothing is kept between calls, since a new client is built each
 * time.
 */
using telneVan.ICBCPay.Common;
using telneVan.ICBCPay.Model;
using telneVan.PayUtils.MobilePayConfig;
using System;

namespace telneVan.ICBCPay
{
    /// <summary>
    /// Holds no fields, so config or merchant changes take effect on the very next call.
    /// </summary>
    public class ICBCPayAPI
    {
        /// <summary>
        /// 条码支付
        /// </summary>
        /// <param name="payConfig">付款用户配置</param>
        /// <param name="merchantInfo">收款商户配置(商户号不能为空)</param>
        /// <param name="authCode">授权码</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="payAmount">金额(单位元)</param>
        /// <param name="isProxy">是否代理模式</param>
        /// <returns></returns>
        public static QrcodePayResponseV2 ScanPay(ICBCPayConfig payConfig, PayMerchant merchantInfo, string authCode, string merchantOrderCode, string payAmount, bool isProxy)
        {
            // A null config gives null rather than an exception, so callers must treat null as a
            // rejected call whose cause is not reported.
            if (payConfig == null)
            {
                return null;
            }
            // The merchant code is required because it becomes mer_id; a whitespace-only code such
            // as " " is rejected like an empty one.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }
            decimal amount;
            // The amount must parse to a positive decimal under the current culture: "0" and "-1"
            // parse but fail the range check, and "abc" fails to parse, so all three give null.
            // The parsed value only serves as a check: the original string, e.g. "12.50", is what
            // gets sent.
            if (!decimal.TryParse(payAmount, out amount) || amount <= 0)
            {
                return null;
            }

            string userPrivateKey = payConfig.UserPrivateKey;
            string icbcPublicKey = payConfig.ICBCPublicKey;
            string APPID = payConfig.ICBCAPPID;

            // The client is created per call with the RSA2 sign-type constant, using the user's
            // private key and the bank's public key straight from the config, with no empty-key
            // check.
            var client = new DefaultIcbcClient(APPID, IcbcConstants.SIGN_TYPE_RSA2, userPrivateKey, icbcPublicKey);
            QrcodePayRequestV2 request = new QrcodePayRequestV2();
            // The direct endpoint and the merchant's proxy address are both set whatever isProxy
            // is; only the choice of execute method at the end differs.
            request.setServiceUrl(payConfig.ScanURL);
            request.setProxyServiceUrl(merchantInfo.MobilePayProxyURL);
            QrcodePayRequestV2.QrcodePayRequestV2Biz biz = new QrcodePayRequestV2.QrcodePayRequestV2Biz();
            biz.mer_id = merchantInfo.MerchantCode;     //商户编号
            biz.qr_code = authCode;                     //授权码
            biz.out_trade_no = merchantOrderCode;       //商户订单号
            // Both values come from the local clock, giving an eight-digit yyyyMMdd date and a
            // six-digit HHmmss time.
            biz.trade_date = DateTime.Now.ToString("yyyyMMdd");   //交易日期
            biz.trade_time = DateTime.Now.ToString("HHmmss");       //交易时间
            biz.order_amt = payAmount;   //支付金额，单位：人民币元                           
            request.setBizContent(biz);

            // True goes through executeProxy and false through execute; both are typed by the
            // response class, and their result is returned unchanged.
            if (isProxy)
            {
                return client.executeProxy<QrcodePayResponseV2>(request);
            }
            else
            {
                return client.execute<QrcodePayResponseV2>(request);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="payConfig">商户配置(除商户号外都不能为空)</param>
        /// <param name="merchantInfo">商户配置(商户号不能为空)</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="isProxy">是否代理模式支付</param>
        /// <returns></returns>
        public static QrcodeQueryResponseV2 QueryPay(ICBCPayConfig payConfig, PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, bool isProxy)
        {
            // Runs the same config and merchant checks as ScanPay; there is no amount to validate
            // in a query.
            if (payConfig == null)
            {
                return null;
            }
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }

            string userPrivateKey = payConfig.UserPrivateKey;
            string icbcPublicKey = payConfig.ICBCPublicKey;
            string APPID = payConfig.ICBCAPPID;

            var client = new DefaultIcbcClient(APPID, IcbcConstants.SIGN_TYPE_RSA2, userPrivateKey, icbcPublicKey);

            QrcodeQueryRequestV2 request = new QrcodeQueryRequestV2();
            request.setServiceUrl(payConfig.QueryURL);
            request.setProxyServiceUrl(merchantInfo.MobilePayProxyURL);
            QrcodeQueryRequestV2.QrcodeQueryRequestV2Biz biz = new QrcodeQueryRequestV2.QrcodeQueryRequestV2Biz();
            biz.mer_id = merchantInfo.MerchantCode;     //商户编号
            biz.out_trade_no = merchantOrderCode;       //商户订单号
            // Both order numbers are sent as given, null included, because no check here requires
            // either one.
            biz.order_id = platformOrderCode;           //工行订单号

            request.setBizContent(biz);

            if (isProxy)
            {
                return client.executeProxy<QrcodeQueryResponseV2>(request);
            }
            else
            {
                return client.execute<QrcodeQueryResponseV2>(request);
            }
        }

        /// <summary>
        /// 退款
        /// </summary>
        /// <param name="payConfig">商户配置(除商户号外都不能为空)</param>
        /// <param name="merchantInfo">商户配置(商户号不能为空)</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="refundOrderCode">商户退款单号</param>
        /// <param name="payAmount">退款金额(单位元)</param>
        /// <param name="isProxy">是否代理模式</param>
        /// <returns></returns>
        public static QrcodeRejectResponseV2 PayRefund(ICBCPayConfig payConfig, PayMerchant merchantInfo, string platformOrderCode, string merchantOrderCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null)
            {
                return null;
            }
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }
            decimal amount;
            // Applies the same positive-decimal rule as ScanPay, and the checked string is
            // forwarded unchanged as reject_amt.
            if (!decimal.TryParse(payAmount, out amount) || amount <= 0)
            {
                return null;
            }

            string userPrivateKey = payConfig.UserPrivateKey;
            string icbcPublicKey = payConfig.ICBCPublicKey;
            string APPID = payConfig.ICBCAPPID;

            var client = new DefaultIcbcClient(APPID, IcbcConstants.SIGN_TYPE_RSA2, userPrivateKey, icbcPublicKey);
            QrcodeRejectRequestV2 request = new QrcodeRejectRequestV2();
            request.setServiceUrl(payConfig.PayRefundURL);
            request.setProxyServiceUrl(merchantInfo.MobilePayProxyURL);
            QrcodeRejectRequestV2.QrcodeRejectRequestV2Biz biz = new QrcodeRejectRequestV2.QrcodeRejectRequestV2Biz();
            biz.mer_id = merchantInfo.MerchantCode;     //商户编号
            biz.out_trade_no = merchantOrderCode;       //商户订单号
            biz.order_id = platformOrderCode;           //工行订单号
            // This is the merchant's own refund number, the same value PayQueryRefund sends as
            // reject_no to look this refund up.
            biz.reject_no = refundOrderCode;            //商户退款单号
            biz.reject_amt = payAmount;                 //退款金额

            request.setBizContent(biz);
            if (isProxy)
            {
                return client.executeProxy<QrcodeRejectResponseV2>(request);
            }
            else
            {
                return client.execute<QrcodeRejectResponseV2>(request);
            }
        }

        /// <summary>
        /// 退款查询
        /// </summary>
        /// <param name="payConfig">商户配置(除商户号外都不能为空)</param>
        /// <param name="merchantInfo">商户配置(商户号不能为空)</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformOrderCode">平台订单号</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="payAmount">退款金额(单位元)</param>
        /// <param name="isProxy">是否代理模式</param>
        /// <returns></returns>
        public static QrcodeRejectQueryResponseV3 PayQueryRefund(ICBCPayConfig payConfig, PayMerchant merchantInfo, string merchantOrderCode, string platformOrderCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            if (payConfig == null)
            {
                return null;
            }
            // Only the config and the merchant code are checked before the request is built.
            if (merchantInfo == null || string.IsNullOrWhiteSpace(merchantInfo.MerchantCode))
            {
                return null;
            }

            string userPrivateKey = payConfig.UserPrivateKey;
            string icbcPublicKey = payConfig.ICBCPublicKey;
            string APPID = payConfig.ICBCAPPID;

            var client = new DefaultIcbcClient(APPID, IcbcConstants.SIGN_TYPE_RSA2, userPrivateKey, icbcPublicKey);
            QrcodeRejectQueryRequestV3 request = new QrcodeRejectQueryRequestV3();
            // Refund query uses the V3 request and response types, unlike the V2 types of the
            // other three methods.
            request.setServiceUrl(payConfig.PayQueryRefundURL);
            request.setProxyServiceUrl(merchantInfo.MobilePayProxyURL);
            QrcodeRejectQueryRequestV3.QrcodeRejectQueryRequestV3Biz biz = new QrcodeRejectQueryRequestV3.QrcodeRejectQueryRequestV3Biz();
            biz.mer_id = merchantInfo.MerchantCode;     //商户编号
            biz.out_trade_no = merchantOrderCode;       //商户订单号
            biz.order_id = platformOrderCode;           //工行订单号
            biz.reject_no = refundOrderCode;            //商户退款单号

            request.setBizContent(biz);
            if (isProxy)
            {
                return client.executeProxy<QrcodeRejectQueryResponseV3>(request);
            }
            else
            {
                return client.execute<QrcodeRejectQueryResponseV3>(request);
            }
        }
    }
}
