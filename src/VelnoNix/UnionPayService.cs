/*
 * Sends barcode payments, payment queries, refunds and refund queries to the UnionPay QR platform,
 * returning each outcome as a PayResultModel serialized to JSON. Every public method builds a
 * fresh UnionPayConfig, calls one UnionPay.UnionPayAPI method and checks the reply in a fixed
 * order. A null reply is checked first, then the communication status, then result_code, and last
 * the trade or refund state. Each method fills a single PayResultModel created before its try
 * block, so the catch writes into the same object the normal path would have used. Nothing is
 * shared between calls.
 */
using telneVan.PayModel;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;

namespace telneVan.VelnoNix
{
    class UnionPayService
    {
        #region 银联支付服务接口集合

        /// <summary>
        /// 银联支付扫码交易
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="authCode">授权码</param>
        /// <param name="orderCode">内部订单号</param>
        /// <param name="oderAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UnionPayScan(PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, bool isProxy)
        {
            // The first config value is empty here, while the other two are fixed. UNIONPAY_URL,
            // when set, overrides the built-in base address. As in the other methods, the config
            // is built outside the try, so its failures propagate.
            UnionPay.UnionPayConfig unionPayConfig = new UnionPay.UnionPayConfig("", "YOUR_UNIONPAY_MD5_KEY", "YOUR_UNIONPAY_ORG_SN", Environment.GetEnvironmentVariable("UNIONPAY_URL") ?? "https://qra.95516.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Reading the clock once keeps the start time and the expiry exactly five minutes
                // apart.
                DateTime dateTime = DateTime.Now;
                // The terminal IP is fixed to loopback and the goods description to 服务区商品. Both
                // times use yyyyMMddHHmmss in local time, so a start at 23:57:30 gives an expiry
                // of 00:02:30 on the next day's date.
                UnionPay.Model.ScanResultModel queryResultModel = UnionPay.UnionPayAPI.MerchantScanPay(unionPayConfig, payMerchant, authCode, "127.0.0.1", orderCode, "服务区商品", oderAmount, dateTime.ToString("yyyyMMddHHmmss"), dateTime.AddMinutes(5).ToString("yyyyMMddHHmmss"), "", "", isProxy);
                // A null reply is reported as missing request parameters, with the internal order
                // code echoed back.
                if (queryResultModel == null)
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = orderCode;
                    payResult.result_desc = "交易请求参数缺失";
                    return JsonConvert.SerializeObject(payResult);
                }
                // status "0" means the request reached the platform. A non-"0" status is treated
                // as failed and carries message.
                if (queryResultModel.status == "0")
                {
                    // result_code "0" is the only case treated as paid, and trade_num then comes
                    // from the platform's out_trade_no.
                    if (queryResultModel.result_code == "0")
                    {
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = "SUCCESS";
                        return JsonConvert.SerializeObject(payResult);
                    }
                    else
                    {
                        // A reachable platform with a non-"0" result_code is reported as
                        // CODE_NOTSURE, not as a failure, so the caller queries the order instead
                        // of giving up on it.
                        payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = orderCode;
                        payResult.result_desc = queryResultModel.err_msg;
                        return JsonConvert.SerializeObject(payResult);
                    }
                }
                else
                {
                    // The platform's message text explains why the request itself was rejected.
                    payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = orderCode;
                    payResult.result_desc = queryResultModel.message;
                    return JsonConvert.SerializeObject(payResult);
                }
            }
            catch (Exception ex)
            {
                // A send that failed or timed out may have taken the payment: query it again.
                payResult.result_code = (PayUtils.ESHttpClient.IsSendFailure(ex) ? EnumResultCode.CODE_NOTSURE : EnumResultCode.CODE_FAIL).GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = orderCode;
                // The exception message is prefixed with 系统异常 so callers see it was raised
                // locally, not returned by the platform.
                payResult.result_desc = "系统异常：" + ex.Message;
                return JsonConvert.SerializeObject(payResult);
            }
        }

        /// <summary>
        /// 银联查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="merchantOrderCode">内部订单号</param>
        /// <param name="platformOrderCode">支付平台订单号</param>
        /// <param name="payAmount">交易金额</param>
        ///  <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UnionPayQuery(PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // Same config as the scan, so the query goes to the platform the payment was sent to.
            UnionPay.UnionPayConfig unionPayConfig = new UnionPay.UnionPayConfig("", "YOUR_UNIONPAY_MD5_KEY", "YOUR_UNIONPAY_ORG_SN", Environment.GetEnvironmentVariable("UNIONPAY_URL") ?? "https://qra.95516.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Passes both the internal and the platform order code, so the platform can find
                // the order by either one.
                UnionPay.Model.QueryResultModel queryResultModel = UnionPay.UnionPayAPI.QueryPay(unionPayConfig, payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                if (queryResultModel == null)
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = merchantOrderCode;
                    payResult.result_desc = "交易请求参数缺失";
                    return JsonConvert.SerializeObject(payResult);
                }
                // A failed status and a failed result_code are both reported as
                // CODE_PARAM_PRESENT_ERROR; they differ only in which text (message or err_msg)
                // fills result_desc.
                if (queryResultModel.status != "0")
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = merchantOrderCode;
                    payResult.result_desc = queryResultModel.message;
                    return JsonConvert.SerializeObject(payResult);
                }
                if (queryResultModel.result_code != "0")
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = merchantOrderCode;
                    payResult.result_desc = queryResultModel.err_msg;
                    return JsonConvert.SerializeObject(payResult);
                }
                // Upper-casing lets lower-case states match the cases below. A null trade_state
                // throws here, and the catch reports it as CODE_FAIL.
                switch (queryResultModel.trade_state.ToUpper())
                {
                    // A refunded order also counts as successfully paid, and result_desc is set to
                    // SUCCESS rather than the state text.
                    case "SUCCESS":
                    case "REFUND":
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = "SUCCESS";
                        break;
                    // Still paying gives CODE_NOTSURE, so the caller keeps polling.
                    case "USERPAYING":
                        payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                    // NOTPAY gets its own CODE_AWAIT_PAY instead of NOTSURE, so callers can tell
                    // an untouched order from one being paid.
                    case "NOTPAY":
                        payResult.result_code = EnumResultCode.CODE_AWAIT_PAY.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                    // Closed and revoked orders map to separate codes, each with the platform's
                    // trade_state_desc in result_desc.
                    case "CLOSED":
                        payResult.result_code = EnumResultCode.CODE_CLOSED_PAY_ORDER.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                    // The three spellings of a revoked or reversed order all lead to
                    // CODE_REVOKED_PAY_ORDER.
                    case "REVOKED":
                    case "REVERSE":
                    case "REVOKED/REVERSE":
                        payResult.result_code = EnumResultCode.CODE_REVOKED_PAY_ORDER.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                    // PAYERROR and any unlisted state give the same code; they are kept apart only
                    // for reading.
                    case "PAYERROR":
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                    default:
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.transaction_id;
                        payResult.trade_num = queryResultModel.out_trade_no;
                        payResult.result_desc = queryResultModel.trade_state_desc;
                        break;
                }
                return JsonConvert.SerializeObject(payResult);
            }
            catch (Exception ex)
            {
                // Every query exception is CODE_FAIL; no send-failure check is made, since a
                // repeated query moves no money.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = merchantOrderCode;
                payResult.result_desc = "系统异常：" + ex.Message;
                return JsonConvert.SerializeObject(payResult);
            }
        }

        /// <summary>
        /// 银联退款
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="refundOrderCode">内部退款单号</param>
        /// <param name="platformOrderCode">支付平台支付订单号</param>
        /// <param name="payAmount">退款金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UnionPayRefund(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            UnionPay.UnionPayConfig unionPayConfig = new UnionPay.UnionPayConfig("", "YOUR_UNIONPAY_MD5_KEY", "YOUR_UNIONPAY_ORG_SN", Environment.GetEnvironmentVariable("UNIONPAY_URL") ?? "https://qra.95516.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Argument order is platform order code, an empty string, then the refund code,
                // followed by the amount and the literal ORIGINAL.
                UnionPay.Model.RefundResultModel queryResultModel = UnionPay.UnionPayAPI.RefundPay(unionPayConfig, payMerchant, platformOrderCode, "", refundOrderCode, payAmount, "ORIGINAL", isProxy);
                if (queryResultModel == null)
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = "交易请求参数缺失";
                    return JsonConvert.SerializeObject(payResult);
                }
                // A status other than "0" means the platform did not accept the request, which
                // gives CODE_PARAM_PRESENT_ERROR below.
                if (queryResultModel.status == "0")
                {
                    // On success, trade_no is the platform refund_id and trade_num is the
                    // platform's out_refund_no.
                    if (queryResultModel.result_code == "0")
                    {
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.refund_id;
                        payResult.trade_num = queryResultModel.out_refund_no;
                        payResult.result_desc = "SUCCESS";
                        return JsonConvert.SerializeObject(payResult);
                    }
                    else
                    {
                        // A refused refund reports err_code, not a message text, in result_desc,
                        // together with any refund_id the platform returned.
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.refund_id;
                        payResult.trade_num = refundOrderCode;
                        payResult.result_desc = queryResultModel.err_code;
                        return JsonConvert.SerializeObject(payResult);
                    }
                }
                else
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = queryResultModel.message;
                    return JsonConvert.SerializeObject(payResult);
                }
            }
            catch (Exception ex)
            {
                // Every refund exception is CODE_FAIL; no send-failure check is made, unlike the
                // scan.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = refundOrderCode;
                payResult.result_desc = "系统异常：" + ex.Message;
                return JsonConvert.SerializeObject(payResult);
            }
        }

        /// <summary>
        /// 银联退款交易查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="platformOrderCode">支付平台订单号</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformRefundCode">支付平台退款单号</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UnionPayRefundQuery(PayMerchant payMerchant, string platformOrderCode, string merchantOrderCode, string platformRefundCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            UnionPay.UnionPayConfig unionPayConfig = new UnionPay.UnionPayConfig("", "YOUR_UNIONPAY_MD5_KEY", "YOUR_UNIONPAY_ORG_SN", Environment.GetEnvironmentVariable("UNIONPAY_URL") ?? "https://qra.95516.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Platform order, merchant order, platform refund and refund codes are all
                // forwarded. payAmount is accepted but never passed on.
                UnionPay.Model.RefundQueryResultModel queryResultModel = UnionPay.UnionPayAPI.RefundQuery(unionPayConfig, payMerchant, platformOrderCode, merchantOrderCode, platformRefundCode, refundOrderCode, isProxy);
                if (queryResultModel == null)
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = "交易请求参数缺失";
                    return JsonConvert.SerializeObject(payResult);
                }
                // A status other than "0" means the query never reached a result, which is
                // reported as missing parameters.
                if (queryResultModel.status != "0")
                {
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = queryResultModel.message;
                    return JsonConvert.SerializeObject(payResult);
                }
                // A failed result_code still echoes refund_id_0 and gives err_code as the
                // description.
                if (queryResultModel.result_code != "0")
                {
                    payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                    payResult.trade_no = queryResultModel.refund_id_0;
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = queryResultModel.err_code;
                    return JsonConvert.SerializeObject(payResult);
                }
                // Only the fields ending in _0 are read, so any further refund records in the
                // reply are ignored. An unmatched or null status falls to default.
                switch (queryResultModel.refund_status_0)
                {
                    // On success, trade_num comes from the platform's out_refund_no_0 rather than
                    // the caller's refund code.
                    case "SUCCESS":
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.refund_id_0;
                        payResult.trade_num = queryResultModel.out_refund_no_0;
                        payResult.result_desc = "SUCCESS";
                        break;
                    // PROCESSING maps to CODE_NOTSURE so the caller can ask again later.
                    case "PROCESSING":
                        payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.refund_id_0;
                        payResult.trade_num = queryResultModel.out_refund_no_0;
                        payResult.result_desc = queryResultModel.refund_status_0;
                        break;
                    // CHANGE, FAIL, NOTSURE and any unknown status are all reported as a refund
                    // error, with the raw status in result_desc.
                    case "CHANGE":
                    case "FAIL":
                    case "NOTSURE":
                    default:
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.refund_id_0;
                        payResult.trade_num = queryResultModel.out_refund_no_0;
                        payResult.result_desc = queryResultModel.refund_status_0;
                        break;
                }
                return JsonConvert.SerializeObject(payResult);
            }
            catch (Exception ex)
            {
                // Exceptions become CODE_FAIL with the caller's refund code, since the platform
                // reply was never read.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = refundOrderCode;
                payResult.result_desc = "系统异常：" + ex.Message;
                return JsonConvert.SerializeObject(payResult);
            }
        }
        #endregion
    }
}
