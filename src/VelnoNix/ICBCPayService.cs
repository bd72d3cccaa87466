/*
 * Wraps four bank QR-code operations (scan payment, payment query, refund and refund query), each
 * a static method that builds a fresh ICBCPayConfig, calls the matching ICBCPayAPI method and maps
 * its response into a PayResultModel returned as a JSON string. The methods share no state and can
 * be called in any order. The trade_no and trade_num a scan returns are the values the query
 * method takes as platformOrderCode and merchantOrderCode. Each method maps the response the same
 * way: a null response becomes CONFIGERROR, a return_code other than "0" becomes ERROR, and a
 * caught exception becomes EXCEPTION, except that a failed send during a scan becomes ORDERING.
 */
using System;
using telneVan.ICBCPay;
using telneVan.ICBCPay.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using telneVan.PayModel;
using telneVan.PayUtils.MobilePayConfig;

namespace telneVan.VelnoNix
{
    /// <summary>
    /// Stateless holder of the four static entry points; every method rebuilds its own config, so
    /// the environment variables ICBCPAY_PRIVATE_KEY, ICBCPAY_PUBLIC_KEY and ICBCPAY_URL are read
    /// again on each call and the constants after `??` apply only when a variable is unset.
    /// </summary>
    class ICBCPayService
    {
        /// <summary>
        /// 工商银行反扫支付API接口
        /// </summary>
        /// <param name="payMerchant"></param>       【必传】 商户member_id
        /// <param name="authCode"></param>          【必传】 消费者付款码
        /// <param name="orderCode"></param>         【必传】 商户订单号
        /// <param name="oderAmount"></param>        【必传】 支付金额
        /// <param name="isProxy"></param>           【必传】 是否通过代理接口交易
        /// <returns></returns>
        public static string ICBCPayScan(PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, bool isProxy)
        {
            //声明工商银行支付配置实体类
            ICBCPayConfig _ICBCPayConfig = new ICBCPayConfig(
                    "YOUR_ICBC_APP_ID",
                    Environment.GetEnvironmentVariable("ICBCPAY_PRIVATE_KEY") ?? "YOUR_ICBC_APP_PRIVATE_KEY",
                    "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2Bt55DyNAjdmRUNcMa6vftZhPGke0cKCmHc+WHCLPyMeDQb2M8H85ETpRMgLdyHto1pE5DqdfvmWMMtnnLg9Pkmhr7PxxLFsOaFaf/OzznZpokDAPOnbzxHrgYYI5Sd2wzyx5zWnfiEcz7x13T6l5aFZg8jr/bokBdplVBDzL1l33wyxbN3M/MefmYhc14gVH9U/1rwTJygiTuo1tQ6q1DFknFfXspujaYrEvGI/sqmMdV3+Zf9FXjIgtaEfDN6BKM4tDxtQHZcnlNk0D4Bvo1tibgVfFkEee/sURcu92uJPBOT/CG2H3LzqM3DNHYLa4hVw7y+MdS1VhIkZwg/0TQIDAQAB",
                    Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY") ?? "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCMpjaWjngB4E3ATh+G1DVAmQnIpiPEFAEDqRfNGAVvvH35yDetqewKi0l7OEceTMN1C6NPym3zStvSoQayjYV+eIcZERkx31KhtFu9clZKgRTyPjdKMIth/wBtPKjL/5+PYalLdomM4ONthrPgnkN4x4R0+D4+EBpXo8gNiAFsNwIDAQAB",
                    "",
                    Environment.GetEnvironmentVariable("ICBCPAY_URL") ?? "https://gw.open.icbc.com.cn",
                    5);
            //声明返回实体类
            PayResultModel _PayResultModel = new PayResultModel();
            // Amount parsing sits inside the try, so an amount string that decimal.Parse rejects
            // gives a JSON result with EXCEPTION or ORDERING instead of a thrown exception. For
            // example, "12.34" becomes 1234.00, and "F0" formats it as "1234" fen.
            try
            {
                //工商银行交易参数单位为分
                string _oderAmount = (decimal.Parse(oderAmount) * 100).ToString("F0");
                //调用针对个体商户的支付反扫接口
                QrcodePayResponseV2 _res = ICBCPayAPI.ScanPay(_ICBCPayConfig, payMerchant, authCode, orderCode, _oderAmount, isProxy);
                // A null response from ScanPay is read as the store having no merchant number
                // configured, and it is reported as CONFIGERROR with a fixed message rather than
                // as a bank error.
                if (_res != null)
                {
                    // The if has no braces, so the whole switch is its single statement and the
                    // else below pairs with this if. pay_status is examined only when return_code
                    // is exactly "0".
                    if (_res.return_code == "0")//0为正常
                        switch (_res.pay_status)//0：预下单成功 待支付
                        {
                            // Status "0" means the order was created but is not yet paid. The bank
                            // order_id is kept in trade_no so that the caller can poll
                            // ICBCPayQuery with it.
                            case "0":
                                // ORDERING tells the caller the outcome is still open, so the
                                // order must not be treated as failed yet.
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ORDERING).ToString();//正在支付
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = orderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                            // Status "1" is a completed payment. result_desc is set to the literal
                            // "SUCCESS" rather than the bank's return_msg, so callers can compare
                            // against a fixed string.
                            case "1":
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.SUCCESS).ToString();//支付成功
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = orderCode;//商户订单号
                                _PayResultModel.result_desc = "SUCCESS";
                                break;
                            // Status "2" is a definite failure, but the bank order_id is still
                            // kept because the bank created a record for it.
                            case "2":
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//支付失败
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = orderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                            // "-1" (no payment record) and any other value, including a null
                            // pay_status, share this branch. trade_no is blank because there is no
                            // bank order to refer to.
                            case "-1"://支付记录不存在
                            default:
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();
                                _PayResultModel.trade_no = "";//工商银行支付单号
                                _PayResultModel.trade_num = orderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                        }
                    else
                    {
                        // A non-zero return_code is a request-level failure, and the bank's
                        // return_msg is passed through as the description.
                        _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//支付失败
                        _PayResultModel.trade_no = "";//工商银行支付单号
                        _PayResultModel.trade_num = orderCode;//商户订单号
                        _PayResultModel.result_desc = _res.return_msg;
                    }
                }
                else
                {
                    // The only branch whose message is fixed text; trade_num still echoes the
                    // merchant order code so the caller can match the result.
                    _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.CONFIGERROR).ToString();//未配置
                    _PayResultModel.trade_no = "";//工商银行支付单号
                    _PayResultModel.trade_num = orderCode;//商户订单号
                    _PayResultModel.result_desc = "该门店未配置商户号信息";
                }
            }
            catch (Exception ex)
            {
                // The exception message is appended to a fixed prefix, so the text shows which of
                // the four operations failed. A send that failed or timed out is ORDERING, as the
                // bank may have taken the payment.
                _PayResultModel.result_code = ((int)(PayUtils.ESHttpClient.IsSendFailure(ex) ? CommonEnums.PayCodeEnums.ORDERING : CommonEnums.PayCodeEnums.EXCEPTION)).ToString();//异常或发送失败
                // trade_no stays blank because no bank order id is known when the call threw.
                _PayResultModel.trade_no = "";//工商银行支付单号
                _PayResultModel.trade_num = orderCode;//商户订单号
                _PayResultModel.result_desc = "工商银行反扫交易接口调用失败：" + ex.Message;
            }
            // Every branch above sets result_code, trade_no, trade_num and result_desc, so the
            // serialized JSON carries all four whatever path was taken.
            return JsonConvert.SerializeObject(_PayResultModel);
        }

        /// <summary>
        /// 工行支付查询API接口
        /// </summary>
        /// <param name="payMerchant"></param>       【必传】 商户member_id
        /// <param name="merchantOrderCode"></param> 【必传】 商户订单号
        /// <param name="platformOrderCode"></param> 【必传】 工行支付单号
        /// <param name="payAmount"></param>         【必传】 支付金额
        /// <param name="isProxy"></param>           【必传】 是否通过代理接口交易
        /// <returns></returns>
        public static string ICBCPayQuery(PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            //声明工商银行支付配置实体类
            ICBCPayConfig _ICBCPayConfig = new ICBCPayConfig(
                "YOUR_ICBC_APP_ID",
                Environment.GetEnvironmentVariable("ICBCPAY_PRIVATE_KEY") ?? "YOUR_ICBC_APP_PRIVATE_KEY",
                "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2Bt55DyNAjdmRUNcMa6vftZhPGke0cKCmHc+WHCLPyMeDQb2M8H85ETpRMgLdyHto1pE5DqdfvmWMMtnnLg9Pkmhr7PxxLFsOaFaf/OzznZpokDAPOnbzxHrgYYI5Sd2wzyx5zWnfiEcz7x13T6l5aFZg8jr/bokBdplVBDzL1l33wyxbN3M/MefmYhc14gVH9U/1rwTJygiTuo1tQ6q1DFknFfXspujaYrEvGI/sqmMdV3+Zf9FXjIgtaEfDN6BKM4tDxtQHZcnlNk0D4Bvo1tibgVfFkEee/sURcu92uJPBOT/CG2H3LzqM3DNHYLa4hVw7y+MdS1VhIkZwg/0TQIDAQAB",
                Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY") ?? "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCMpjaWjngB4E3ATh+G1DVAmQnIpiPEFAEDqRfNGAVvvH35yDetqewKi0l7OEceTMN1C6NPym3zStvSoQayjYV+eIcZERkx31KhtFu9clZKgRTyPjdKMIth/wBtPKjL/5+PYalLdomM4ONthrPgnkN4x4R0+D4+EBpXo8gNiAFsNwIDAQAB",
                "",
                Environment.GetEnvironmentVariable("ICBCPAY_URL") ?? "https://gw.open.icbc.com.cn",
                5);
            //声明返回实体类
            PayResultModel _PayResultModel = new PayResultModel();
            // Unlike the scan, no amount conversion happens here; payAmount is not passed to
            // QueryPay, which receives both the merchant and the bank order codes.
            try
            {
                //调用工商银行支付查询接口
                QrcodeQueryResponseV2 _res = ICBCPayAPI.QueryPay(_ICBCPayConfig, payMerchant, merchantOrderCode, platformOrderCode, isProxy);
                // As in the scan, a null response is taken to mean missing merchant configuration
                // for the store.
                if (_res != null)
                {
                    // The braceless if wraps the whole switch; its pay_status mapping is the same
                    // as the scan's, so a polled ORDERING turns into SUCCESS or ERROR through the
                    // same codes.
                    if (_res.return_code == "0")//0为正常
                        switch (_res.pay_status)//0：预下单成功 待支付
                        {
                            // Still waiting for payment, so a caller polling this method keeps
                            // getting ORDERING until the status changes.
                            case "0":
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ORDERING).ToString();//正在支付
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                            // The fixed "SUCCESS" description matches the scan method, so both
                            // paths report success with identical text.
                            case "1":
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.SUCCESS).ToString();//支付成功
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                                _PayResultModel.result_desc = "SUCCESS";
                                break;
                            // Failure keeps the bank order_id, so the result can still be tied to
                            // the bank's record.
                            case "2":
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//支付失败
                                _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                                _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                            // A missing record or an unknown status is reported as ERROR with a
                            // blank trade_no, and the bank's message is kept for diagnosis.
                            case "-1"://支付记录不存在
                            default:
                                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();
                                _PayResultModel.trade_no = "";//工商银行支付单号
                                _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                                _PayResultModel.result_desc = _res.return_msg;
                                break;
                        }
                    else
                    {
                        // Request-level rejection: trade_no is blank and the bank's return_msg
                        // explains the reason.
                        _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//支付失败
                        _PayResultModel.trade_no = "";//工商银行支付单号
                        _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                        _PayResultModel.result_desc = _res.return_msg;
                    }
                }
                else
                {
                    // The same fixed not-configured message is used by all four methods.
                    _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.CONFIGERROR).ToString();//未配置
                    _PayResultModel.result_desc = "该门店未配置商户号信息";
                    _PayResultModel.trade_no = "";//工商银行支付单号
                    _PayResultModel.trade_num = merchantOrderCode;//商户订单号
                }
            }
            catch (Exception ex)
            {
                // Here every exception maps to EXCEPTION, with no send-failure distinction as in
                // the scan; the fixed prefix identifies the query operation.
                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.EXCEPTION).ToString();//异常
                _PayResultModel.result_desc = "工商银行支付查询接口调用失败：" + ex.Message;
                _PayResultModel.trade_no = "";//工商银行支付单号
                _PayResultModel.trade_num = merchantOrderCode;//商户订单号
            }
            // Serialized the same way as the other methods, so callers can parse all four results
            // with one model.
            return JsonConvert.SerializeObject(_PayResultModel);
        }

        /// <summary>
        /// 工商银行退款API接口
        /// </summary>
        /// <param name="payMerchant"></param>      【必传】 商户member_id
        /// <param name="refundOrderCode"></param>  【必传】 退款订单号
        /// <param name="platformOrderCode"></param> 【必传】 工商银行支付单号
        /// <param name="payAmount"></param>        【付输】 工商银行支付金额
        /// <param name="isProxy"></param>          【必传】 是否通过代理接口交易
        /// <returns></returns>
        public static string ICBCPayRefund(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            //声明工商银行支付配置实体类
            ICBCPayConfig _ICBCPayConfig = new ICBCPayConfig(
                "YOUR_ICBC_APP_ID",
                Environment.GetEnvironmentVariable("ICBCPAY_PRIVATE_KEY") ?? "YOUR_ICBC_APP_PRIVATE_KEY",
                "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2Bt55DyNAjdmRUNcMa6vftZhPGke0cKCmHc+WHCLPyMeDQb2M8H85ETpRMgLdyHto1pE5DqdfvmWMMtnnLg9Pkmhr7PxxLFsOaFaf/OzznZpokDAPOnbzxHrgYYI5Sd2wzyx5zWnfiEcz7x13T6l5aFZg8jr/bokBdplVBDzL1l33wyxbN3M/MefmYhc14gVH9U/1rwTJygiTuo1tQ6q1DFknFfXspujaYrEvGI/sqmMdV3+Zf9FXjIgtaEfDN6BKM4tDxtQHZcnlNk0D4Bvo1tibgVfFkEee/sURcu92uJPBOT/CG2H3LzqM3DNHYLa4hVw7y+MdS1VhIkZwg/0TQIDAQAB",
                Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY") ?? "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCMpjaWjngB4E3ATh+G1DVAmQnIpiPEFAEDqRfNGAVvvH35yDetqewKi0l7OEceTMN1C6NPym3zStvSoQayjYV+eIcZERkx31KhtFu9clZKgRTyPjdKMIth/wBtPKjL/5+PYalLdomM4ONthrPgnkN4x4R0+D4+EBpXo8gNiAFsNwIDAQAB",
                "",
                Environment.GetEnvironmentVariable("ICBCPAY_URL") ?? "https://gw.open.icbc.com.cn",
                5);
            //声明返回实体类
            PayResultModel _PayResultModel = new PayResultModel();
            // Amount conversion is inside the try, so an unparseable refund amount is reported as
            // EXCEPTION in the JSON instead of escaping to the caller.
            try
            {
                // Converts yuan to fen for the refund call, e.g. "5" gives 500 and is formatted as
                // "500". The refund order code and the converted amount then go to PayRefund.
                string _PayAmount = (decimal.Parse(payAmount) * 100).ToString("F0");//工行退款参数以分为单位
                //调用工商银行退款接口
                QrcodeRejectResponseV2 _res = ICBCPayAPI.PayRefund(_ICBCPayConfig, payMerchant,
                    platformOrderCode, platformOrderCode, refundOrderCode, _PayAmount, isProxy);
                // A null refund response is treated like the other methods' null responses: no
                // merchant configuration for the store.
                if (_res != null)
                {
                    // Refunds have no pay_status; return_code "0" alone is taken as a completed
                    // refund.
                    if (_res.return_code == "0")
                    {

                        _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.SUCCESS).ToString();//退款成功
                        // trade_no carries the bank order id from the response, while trade_num
                        // carries the refund order code rather than a merchant payment order code.
                        _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                        _PayResultModel.trade_num = refundOrderCode;//退款单号
                        _PayResultModel.result_desc = "SUCCESS";
                    }
                    else
                    {
                        // Rejection keeps the bank's return_msg and blanks trade_no.
                        _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//退款失败
                        _PayResultModel.trade_no = "";//工商银行支付单号
                        _PayResultModel.trade_num = refundOrderCode;//退款单号
                        _PayResultModel.result_desc = _res.return_msg;
                    }
                }
                else
                {
                    // Fixed not-configured message, with the refund order code echoed so the
                    // caller can match the result.
                    _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.CONFIGERROR).ToString();//未配置
                    _PayResultModel.result_desc = "该门店未配置商户号信息";
                    _PayResultModel.trade_no = "";//工商银行支付单号
                    _PayResultModel.trade_num = refundOrderCode;//退款单号
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed amount parse, lands here as EXCEPTION, and the
                // prefix names the refund operation.
                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.EXCEPTION).ToString();//异常
                _PayResultModel.result_desc = "工商银行退款交易接口调用失败：" + ex.Message;
                _PayResultModel.trade_no = "";//工商银行支付单号
                _PayResultModel.trade_num = refundOrderCode;//退款单号
            }
            return JsonConvert.SerializeObject(_PayResultModel);
        }

        /// <summary>
        /// 工商银行退款查询API接口
        /// </summary>
        /// <param name="payMerchant"></param>          【必传】 商户member_id
        /// <param name="platformOrderCode"></param>    【必传】 工商银行平台订单号
        /// <param name="merchantOrderCode"></param>    【必传】 商户订单号
        /// <param name="platformRefundCode"></param>   【必传】 工商银行平台退款号
        /// <param name="refundOrderCode"></param>      【必传】 退款订单号
        /// <param name="payAmount"></param>            【必传】 退款金额
        /// <param name="isProxy"></param>              【必传】 是否通过代理接口交易
        /// <returns></returns>
        public static string ICBCPayRefundQuery(PayMerchant payMerchant, string platformOrderCode,
            string merchantOrderCode, string platformRefundCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            //声明工商银行支付配置实体类
            ICBCPayConfig _ICBCPayConfig = new ICBCPayConfig(
                "YOUR_ICBC_APP_ID",
                Environment.GetEnvironmentVariable("ICBCPAY_PRIVATE_KEY") ?? "YOUR_ICBC_APP_PRIVATE_KEY",
                "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA2Bt55DyNAjdmRUNcMa6vftZhPGke0cKCmHc+WHCLPyMeDQb2M8H85ETpRMgLdyHto1pE5DqdfvmWMMtnnLg9Pkmhr7PxxLFsOaFaf/OzznZpokDAPOnbzxHrgYYI5Sd2wzyx5zWnfiEcz7x13T6l5aFZg8jr/bokBdplVBDzL1l33wyxbN3M/MefmYhc14gVH9U/1rwTJygiTuo1tQ6q1DFknFfXspujaYrEvGI/sqmMdV3+Zf9FXjIgtaEfDN6BKM4tDxtQHZcnlNk0D4Bvo1tibgVfFkEee/sURcu92uJPBOT/CG2H3LzqM3DNHYLa4hVw7y+MdS1VhIkZwg/0TQIDAQAB",
                Environment.GetEnvironmentVariable("ICBCPAY_PUBLIC_KEY") ?? "MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCMpjaWjngB4E3ATh+G1DVAmQnIpiPEFAEDqRfNGAVvvH35yDetqewKi0l7OEceTMN1C6NPym3zStvSoQayjYV+eIcZERkx31KhtFu9clZKgRTyPjdKMIth/wBtPKjL/5+PYalLdomM4ONthrPgnkN4x4R0+D4+EBpXo8gNiAFsNwIDAQAB",
                "",
                Environment.GetEnvironmentVariable("ICBCPAY_URL") ?? "https://gw.open.icbc.com.cn",
                5);
            //声明返回实体类
            PayResultModel _PayResultModel = new PayResultModel();
            // Passes both order codes and the refund order code to PayQueryRefund, whose V3
            // response carries the refunds as a JSON array string in refund_json_list.
            try
            {
                //调用工商银行退款查询接口
                QrcodeRejectQueryResponseV3 _res = ICBCPayAPI.PayQueryRefund(_ICBCPayConfig, payMerchant,
                    merchantOrderCode, platformOrderCode, refundOrderCode, payAmount, isProxy);
                // A null response again maps to CONFIGERROR rather than to a refund failure.
                if (_res != null)
                {
                    // Only when return_code is "0" is the refund list inspected at all.
                    if (_res.return_code == "0")
                    {
                        // Success needs refund_json_list to hold at least one refund; a list that
                        // is missing or empty is reported below as a failed or unknown refund.
                        if (!string.IsNullOrWhiteSpace(_res.refund_json_list) && JArray.Parse(_res.refund_json_list).Count > 0)
                        {
                            // At least one refund entry is present, so the result is SUCCESS with
                            // the bank order id in trade_no and the refund order code in
                            // trade_num.
                            _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.SUCCESS).ToString();//成功
                            _PayResultModel.trade_no = _res.order_id;//工商银行支付单号
                            _PayResultModel.trade_num = refundOrderCode;//退款单号
                            _PayResultModel.result_desc = "SUCCESS";
                        }
                        else
                        {
                            // return_code was "0" but the list was blank or "[]", so the result is
                            // ERROR with the bank's return_msg as the description.
                            _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//失败
                            _PayResultModel.trade_no = "";//工商银行支付单号
                            _PayResultModel.trade_num = refundOrderCode;//退款单号
                            _PayResultModel.result_desc = _res.return_msg;
                        }
                    }
                    else
                    {
                        // Request-level rejection of the refund query; the refund list is not
                        // read.
                        _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.ERROR).ToString();//失败
                        _PayResultModel.trade_no = "";//工商银行支付单号
                        _PayResultModel.trade_num = refundOrderCode;//退款单号
                        _PayResultModel.result_desc = _res.return_msg;
                    }
                }
                else
                {
                    // Fixed not-configured message, the same as in the other three methods.
                    _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.CONFIGERROR).ToString();//未配置
                    _PayResultModel.trade_no = "";//工商银行支付单号
                    _PayResultModel.trade_num = refundOrderCode;//退款单号
                    _PayResultModel.result_desc = "该门店未配置商户号信息";
                }
            }
            catch (Exception ex)
            {
                // JArray.Parse throws when refund_json_list is not a JSON array, so a malformed
                // list also arrives here as EXCEPTION rather than as ERROR.
                _PayResultModel.result_code = ((int)CommonEnums.PayCodeEnums.EXCEPTION).ToString();//异常
                _PayResultModel.trade_no = "";//工商银行支付单号
                _PayResultModel.trade_num = refundOrderCode;//退款单号
                _PayResultModel.result_desc = "工商银行退款查询接口调用失败：" + ex.Message;
            }
            // The result carries the same four fields as the other methods, with trade_num holding
            // the refund order code.
            return JsonConvert.SerializeObject(_PayResultModel);
        }
    }
}
