/*
 * Sends barcode payments, payment queries, refunds and refund queries to the 客无忧 gateway, and
 * turns each gateway reply into a PayResultModel serialized as a JSON string. Each public method
 * builds its own KwyPayConfig, calls one KwyPay.KwyPayAPI method and maps the reply to an
 * EnumResultCode. Scan and query share KwyPayServiceResult for that mapping, while refund and
 * refund query map their own replies. Nothing is kept between calls. No exception raised inside a
 * try block reaches the caller; it comes back as a failure result that still names the caller's
 * order or refund code.
 */
using telneVan.PayModel;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;

namespace telneVan.VelnoNix
{
    class KwyPayService
    {
        #region 客无忧支付服务接口集合

        /// <summary>
        /// 客无忧支付扫码交易
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="authCode">授权码</param>
        /// <param name="orderCode">内部订单号</param>
        /// <param name="oderAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string KwyPayScan(PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, bool isProxy)
        {
            // The config is rebuilt on every call. The KWYPAY_URL environment variable, when set,
            // replaces the built-in base address. It is built outside the try, so an exception
            // from the constructor reaches the caller instead of becoming a JSON result.
            KwyPay.KwyPayConfig kwyPayConfig = new KwyPay.KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL") ?? "https://apisvbak2.ke51.cn", 5);
            try
            {
                // MicroPay returns a QueryResultModel, the same type OrderQuery returns, so the
                // scan and the query can share one mapper.
                KwyPay.Model.QueryResultModel queryResultModel = KwyPay.KwyPayAPI.MicroPay(kwyPayConfig, payMerchant, authCode, orderCode, oderAmount, isProxy);
                return KwyPayServiceResult(orderCode, queryResultModel);
            }
            catch (Exception ex)
            {
                // If an exception reaches here, the result is CODE_FAIL with an empty trade_no,
                // or CODE_NOTSURE when the send failed or timed out, as the gateway may have taken
                // the payment. trade_num still carries the caller's order code, so the caller can
                // match the result to its order and query it.
                return JsonConvert.SerializeObject(new PayResultModel { result_code = (PayUtils.ESHttpClient.IsSendFailure(ex) ? EnumResultCode.CODE_NOTSURE : EnumResultCode.CODE_FAIL).GetHashCode().ToString(), trade_no = "", trade_num = orderCode, result_desc = "客无忧反扫交易接口调用失败：" + ex.Message });
            }
        }

        /// <summary>
        /// 客无忧支付查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="merchantOrderCode">内部订单号</param>
        /// <param name="platformOrderCode">支付平台订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string KwyPayQuery(PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // Uses the same config values as the scan, so a query reaches the same gateway and app
            // the payment went to.
            KwyPay.KwyPayConfig kwyPayConfig = new KwyPay.KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL") ?? "https://apisvbak2.ke51.cn", 5);
            try
            {
                KwyPay.Model.QueryResultModel queryResultModel = KwyPay.KwyPayAPI.OrderQuery(kwyPayConfig, payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                // A null reply, a non-"0" errcode and each pay_status are mapped by
                // KwyPayServiceResult exactly as for a scan.
                return KwyPayServiceResult(merchantOrderCode, queryResultModel);
            }
            catch (Exception ex)
            {
                // Unlike the scan, every exception here becomes CODE_FAIL, with no send-failure
                // check, because a query that fails takes no money and can simply be repeated.
                return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString(), trade_no = "", trade_num = merchantOrderCode, result_desc = "客无忧支付查询接口调用失败：" + ex.Message });
            }
        }

        /// <summary>
        /// 客无忧支付退款交易
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="refundOrderCode">内部退款单号</param>
        /// <param name="platformOrderCode">支付平台支付订单号</param>
        /// <param name="payAmount">退款金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string KwyPayRefund(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            KwyPay.KwyPayConfig kwyPayConfig = new KwyPay.KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL") ?? "https://apisvbak2.ke51.cn", 5);
            try
            {
                // Argument order is platform order code, an empty string, then the internal refund
                // code; moving these around would send the codes in the wrong fields.
                KwyPay.Model.QueryResultModel queryResultModel = KwyPay.KwyPayAPI.RefundPrice(kwyPayConfig, payMerchant, platformOrderCode, "", refundOrderCode, payAmount, isProxy);
                // A null reply is reported as missing request parameters, not as a failed refund.
                if (queryResultModel == null)
                {
                    return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = "交易请求参数缺失" });
                }
                // errcode "0" alone counts as success; no refund status is read, so trade_no stays
                // empty and the refund code is echoed back in trade_num.
                if (queryResultModel.errcode == "0")
                {
                    return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = "SUCCESS" });
                }
                else
                {
                    // The gateway's errmsg is passed through unchanged as result_desc.
                    return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = queryResultModel.errmsg });
                }
            }
            catch (Exception ex)
            {
                return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = "客无忧退款交易接口调用失败：" + ex.Message });
            }
        }

        /// <summary>
        /// 客无忧支付退款交易查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="refundOrderCode">内部退款单号</param>
        /// <param name="platformOrderCode">支付平台支付订单号</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string KwyPayRefundQuery(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, bool isProxy)
        {
            KwyPay.KwyPayConfig kwyPayConfig = new KwyPay.KwyPayConfig("YOUR_KWY_APP_ID", "YOUR_KWY_MD5_KEY", "", Environment.GetEnvironmentVariable("KWYPAY_URL") ?? "https://apisvbak2.ke51.cn", 5);
            try
            {
                // Here the platform order code comes before the refund code, while RefundPrice
                // takes them in the reverse position.
                KwyPay.Model.RefundQueryResultModel refundQueryResultModel = KwyPay.KwyPayAPI.RefundOrderQuery(kwyPayConfig, payMerchant, platformOrderCode, refundOrderCode, isProxy);
                if (refundQueryResultModel == null)
                {
                    return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = "交易请求参数缺失" });
                }
                PayResultModel payResult = new PayResultModel();
                if (refundQueryResultModel.errcode == "0")
                {
                    // Only an exact match on the status text 退款成功 counts as success; any other
                    // status, pending ones included, goes to the error branch.
                    if (refundQueryResultModel.status == "退款成功")
                    {
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = refundOrderCode;
                        payResult.result_desc = "SUCCESS";
                    }
                    else
                    {
                        // A refund that is not yet done is reported with the gateway's remark
                        // text, not errmsg.
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = refundOrderCode;
                        payResult.result_desc = refundQueryResultModel.remark;
                    }
                }
                else
                {
                    // A non-"0" errcode means the query itself was rejected, so errmsg is used
                    // instead of remark.
                    payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = refundQueryResultModel.errmsg;
                }
                return JsonConvert.SerializeObject(payResult);
            }
            catch (Exception ex)
            {
                return JsonConvert.SerializeObject(new PayResultModel { result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString(), trade_no = "", trade_num = refundOrderCode, result_desc = "客无忧退款支付查询接口调用失败：" + ex.Message });
            }
        }
        #endregion

        #region 公共结果处理
        /// <summary>
        /// 结果处理
        /// </summary>
        /// <param name="orderCode"></param>
        /// <param name="queryResultModel"></param>
        /// <returns></returns>
        private static string KwyPayServiceResult(string orderCode, KwyPay.Model.QueryResultModel queryResultModel)
        {
            // Shared mapper for MicroPay and OrderQuery replies; orderCode is the caller's code,
            // used whenever the reply does not supply one.
            PayResultModel payResult = new PayResultModel();
            if (queryResultModel == null)
            {
                payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = orderCode;
                payResult.result_desc = "交易请求参数缺失";
                return JsonConvert.SerializeObject(payResult);
            }
            // errcode "0" only says the call succeeded; the payment outcome is read from
            // order_info.pay_status below.
            if (queryResultModel.errcode == "0")
            {
                // order_info is dereferenced without a null check, so a null there throws and the
                // calling method's catch turns it into a failure result.
                switch (queryResultModel.order_info.pay_status)
                {
                    // Only the paid case takes trade_num from the gateway's out_no; every other
                    // case echoes the caller's orderCode.
                    case "已支付":
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.order_info.transaction_id;
                        payResult.trade_num = queryResultModel.order_info.out_no;
                        payResult.result_desc = "SUCCESS";
                        break;
                    // Both in-progress texts map to CODE_NOTSURE so the caller queries again
                    // rather than treating the order as failed.
                    case "支付中":
                    case "用户支付中":
                        payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.order_info.transaction_id;
                        payResult.trade_num = orderCode;
                        payResult.result_desc = queryResultModel.order_info.pay_status;
                        break;
                    // A refunded order still reports CODE_SUCCESS, with the status text in
                    // result_desc, so the caller can tell it apart from a plain payment.
                    case "已退款":
                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.order_info.transaction_id;
                        payResult.trade_num = orderCode;
                        payResult.result_desc = queryResultModel.order_info.pay_status;
                        break;
                    // Any other status text is reported as CODE_REFUNID_ERROR, carrying that text
                    // in result_desc.
                    default:
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = queryResultModel.order_info.transaction_id;
                        payResult.trade_num = orderCode;
                        payResult.result_desc = queryResultModel.order_info.pay_status;
                        break;
                }
                return JsonConvert.SerializeObject(payResult);
            }
            else
            {
                //非正常
                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                // On a rejected call there is no order_info to read, so trade_no is left empty.
                payResult.trade_no = "";
                payResult.trade_num = orderCode;
                payResult.result_desc = queryResultModel.errmsg;
                return JsonConvert.SerializeObject(payResult);
            }
        }
        #endregion
    }
}
