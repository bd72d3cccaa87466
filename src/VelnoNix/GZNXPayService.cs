/*
 * Sends four kinds of request to a bank payment gateway (a scan payment using the customer's
 * authorization code, a payment query, a refund and a refund query) and turns each reply into a
 * PayResultModel that is returned as a JSON string. Each public method builds its own
 * GZNXPayConfig, makes one GZNXPayAPI call and then checks the reply in the same order. A null
 * reply gives code 201. A gateway head other than agw.success, or a missing body, gives 305. A
 * body result code other than "0000000" or "00000" also gives 305. Only after those checks is the
 * order or refund status mapped to 100 (done), 101 (pending) or 305. No state is shared between
 * calls, and exceptions are caught, so every call returns JSON.
 */
using System;
using telneVan.GZNXPay;
using telneVan.GZNXPay.Model;
using telneVan.PayModel;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;

namespace telneVan.VelnoNix
{
    /// <summary>
    /// Top-level class with no access modifier, so it is internal. It holds only static methods and
    /// no fields, so concurrent calls share nothing here beyond what GZNXPayAPI itself does.
    /// </summary>
    class GZNXPayService
    {
        /// <summary>
        /// 反扫接口
        /// </summary>
        /// <param name="authCode">授权码</param>
        /// <param name="orderCode">内部订单</param>
        /// <param name="oderAmount">交易金额</param>
        /// <param name="payMerchant">支付商户</param>
        /// <returns></returns>
        public static string GZNXPayScan(PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, bool isProxy)
        {
            // The configuration is rebuilt on every call. The private key and gateway address come
            // from the GZNXPAY_PRIVATE_KEY and GZNXPAY_URL environment variables, with fixed
            // fallbacks when either is unset. A changed variable therefore takes effect on the
            // next call without a restart. The other three arguments are passed as they stand.
            GZNXPayConfig gzNXPayConfig = new GZNXPayConfig("MD5_KEY_PLACEHOLDER", Environment.GetEnvironmentVariable("GZNXPAY_PRIVATE_KEY") ?? "RSA_PRIVATE_KEY_PLACEHOLDER", "", Environment.GetEnvironmentVariable("GZNXPAY_URL") ?? "https://pay-gateway.example", 5);
            // Every branch below sets all four fields (result_code, trade_no, trade_num and
            // result_desc), so the serialized result never carries a field left at its default.
            PayResultModel model = new PayResultModel();
            try
            {
                // The amount is passed through as the caller's string with no parsing or
                // formatting here, so its format is whatever the caller supplies.
                GZNXPayResultModel refrm = GZNXPayAPI.ScanPay(gzNXPayConfig, payMerchant, authCode, orderCode, oderAmount, isProxy);
                // A null reply is read as the store having no merchant number configured and leads
                // to the 201 branch at the bottom, not to a bank error.
                if (refrm != null)
                {

                    // The head is checked before the body. ToLower makes the comparison
                    // case-insensitive, so "AGW.SUCCESS" passes as well as "agw.success".
                    if (refrm.AgwHead.resp_code.ToLower() == "agw.success")
                    {
                        // The head can report success while the body is absent. That case is still
                        // a 305 failure, and the head's own code and message are reported because
                        // there is no body to read.
                        if (refrm.AgwBody != null)
                        {
                            // This is an exact string match on two forms only. "0000000" and
                            // "00000" pass, while "000000" or a value with surrounding spaces
                            // falls through to the 305 branch below.
                            if (refrm.AgwBody.result_code == "0000000" || refrm.AgwBody.result_code == "00000")
                            {
                                // The status is uppercased before matching, so "waitpay" from the
                                // gateway matches WAITPAY. Only SUCCESS and REFUND lead to 100 and
                                // only WAITPAY leads to 101; every other status ends as 305.
                                switch (refrm.AgwBody.order_status.ToUpper())
                                {
                                    // Cancelled and closed orders share one branch. The bank's
                                    // payment number is reported when pay_info is present and left
                                    // empty otherwise, and the status name itself becomes the
                                    // description.
                                    case "CANCEL":
                                    case "CLOSE":
                                        model.result_code = 305.ToString();
                                        if (refrm.AgwBody.pay_info != null)
                                        {
                                            model.trade_no = refrm.AgwBody.pay_info.pay_no;
                                        }
                                        else
                                        {
                                            model.trade_no = "";
                                        }
                                        model.trade_num = orderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper();
                                        break;
                                    // A completed payment reports the bank's payment number from
                                    // pay_info as trade_no and the fixed text SUCCESS as the
                                    // description.
                                    case "SUCCESS":
                                        model.result_code = 100.ToString();
                                        model.trade_no = refrm.AgwBody.pay_info.pay_no;
                                        model.trade_num = orderCode;
                                        model.result_desc = "SUCCESS";
                                        break;
                                    // An order the gateway already marks as refunded is still
                                    // reported as paid (100, SUCCESS). Its trade_no comes from
                                    // main_order_no rather than pay_info.pay_no.
                                    case "REFUND":
                                        model.result_code = 100.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = orderCode;
                                        model.result_desc = "SUCCESS";
                                        break;
                                    // 101 marks a payment that is not final yet. The outcome is
                                    // then learned through GZNXPayQuery, which takes the same
                                    // internal order number that this method returns in trade_num.
                                    case "WAITPAY":
                                        model.result_code = 101.ToString();
                                        if (refrm.AgwBody.pay_info != null)
                                        {
                                            model.trade_no = refrm.AgwBody.pay_info.pay_no;
                                        }
                                        else
                                        {
                                            model.trade_no = "";
                                        }
                                        model.trade_num = orderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper();
                                        break;
                                    // Any status not listed above is treated as a failure. For
                                    // example, a status "unknown" gives result_code 305 with
                                    // result_desc "UNKNOWN".
                                    default:
                                        model.result_code = 305.ToString();
                                        if (refrm.AgwBody.pay_info != null)
                                        {
                                            model.trade_no = refrm.AgwBody.pay_info.pay_no;
                                        }
                                        else
                                        {
                                            model.trade_no = "";
                                        }
                                        model.trade_num = orderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper();
                                        break;
                                }
                            }
                            else
                            {
                                // The bank answered but its result code is not one of the two
                                // accepted forms. The description joins that code and the order
                                // status; for example, result_code "1001" with status "close"
                                // yields 银行交易返回信息[1001]：CLOSE.
                                model.result_code = 305.ToString();
                                model.trade_no = "";
                                model.trade_num = orderCode;
                                model.result_desc = "银行交易返回信息[" + refrm.AgwBody.result_code + "]：" + refrm.AgwBody.order_status.ToUpper();

                            }

                        }
                        else
                        {
                            // With no body, the description falls back to the head's resp_code and
                            // resp_msg, in the same format as the head-failure branch below.
                            model.result_code = 305.ToString();
                            model.trade_no = "";
                            model.trade_num = orderCode;
                            model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                        }

                    }
                    else
                    {
                        // The gateway head did not report agw.success. Its code and message are
                        // reported unchanged inside the 银行接口返回信息 prefix, and the body is not read
                        // at all.
                        model.result_code = 305.ToString();
                        model.trade_no = "";
                        model.trade_num = orderCode;
                        model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                    }
                }
                else
                {
                    // 201 sets a missing merchant configuration apart from every bank-side
                    // failure, which is reported as 305.
                    model.result_code = 201.ToString();
                    model.trade_no = "";
                    model.trade_num = orderCode;
                    model.result_desc = "该门店未配置商户号信息";

                }

            }
            catch (Exception ex)
            {
                // Any exception becomes code 999 with the exception message, or 101 when the send
                // failed or timed out, as the bank may have taken the payment; callers always get
                // JSON back and never a thrown error. trade_num still echoes the caller's order
                // number so the result can be matched to its order.
                model.result_code = (PayUtils.ESHttpClient.IsSendFailure(ex) ? 101 : 999).ToString();
                model.trade_no = "";
                model.trade_num = orderCode;
                model.result_desc = "贵州农信反扫交易接口调用失败：" + ex.Message;

            }
            // Newtonsoft.Json serializes the model with default settings, so the JSON property
            // names are PayResultModel's own member names.
            return JsonConvert.SerializeObject(model);
        }

        /// <summary>
        /// 查询接口
        /// </summary>
        /// <param name="merchantOrderCode">内部订单号</param>
        /// <param name="platformOrderCode">银行订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="payMerchant">支付商户</param>
        /// <returns></returns>
        public static string GZNXPayQuery(PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // Built the same way as in GZNXPayScan. A call made right after a scan therefore reads
            // the same environment values, unless they changed in between.
            GZNXPayConfig gzNXPayConfig = new GZNXPayConfig("MD5_KEY_PLACEHOLDER", Environment.GetEnvironmentVariable("GZNXPAY_PRIVATE_KEY") ?? "RSA_PRIVATE_KEY_PLACEHOLDER", "", Environment.GetEnvironmentVariable("GZNXPAY_URL") ?? "https://pay-gateway.example", 5);
            PayResultModel model = new PayResultModel();
            try
            {
                // Both the internal order number and the bank's order number are sent. trade_num
                // in the result always echoes merchantOrderCode.
                GZNXPayResultModel refrm = GZNXPayAPI.QueryPay(gzNXPayConfig, payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                if (refrm != null)
                {

                    if (refrm.AgwHead.resp_code.ToLower() == "agw.success")
                    {
                        if (refrm.AgwBody != null)
                        {
                            if (refrm.AgwBody.result_code == "0000000" || refrm.AgwBody.result_code == "00000")
                            {
                                // The mapping matches the scan method with two differences.
                                // trade_no always comes from main_order_no, never from pay_info,
                                // and SUCCESS and REFUND share one branch that reports 100.
                                switch (refrm.AgwBody.order_status.ToUpper())
                                {
                                    // A cancelled or closed order is reported as 305. Unlike the
                                    // scan, the bank's main order number is still returned here.
                                    case "CANCEL":
                                    case "CLOSE":
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = merchantOrderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper();
                                        break;
                                    case "SUCCESS":
                                    case "REFUND":
                                        model.result_code = 100.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = merchantOrderCode;
                                        model.result_desc = "SUCCESS";
                                        break;
                                    // The order is still awaiting payment. The caller gets 101 and
                                    // can query again later with the same numbers.
                                    case "WAITPAY":
                                        model.result_code = 101.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = merchantOrderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper();
                                        break;
                                    // Any unlisted status is a 305 failure, with the uppercased
                                    // status as the description.
                                    default:
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = merchantOrderCode;
                                        model.result_desc = refrm.AgwBody.order_status.ToUpper(); ;
                                        break;
                                }
                            }
                            else
                            {
                                // The description uses the same 银行交易返回信息 format as the scan
                                // method, with the body's result code and uppercased order status.
                                model.result_code = 305.ToString();
                                model.trade_no = "";
                                model.trade_num = merchantOrderCode;
                                model.result_desc = "银行交易返回信息[" + refrm.AgwBody.result_code + "]：" + refrm.AgwBody.order_status.ToUpper();

                            }

                        }
                        else
                        {
                            // The body is missing even though the head reported success, so the
                            // head's resp_code and resp_msg are reported instead.
                            model.result_code = 305.ToString();
                            model.trade_no = "";
                            model.trade_num = merchantOrderCode;
                            model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                        }

                    }
                    else
                    {
                        // The head-level failure is reported with the gateway's own code and
                        // message.
                        model.result_code = 305.ToString();
                        model.trade_no = "";
                        model.trade_num = merchantOrderCode;
                        model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                    }

                }
                else
                {
                    // A null reply from QueryPay gets the same 201 meaning and text as in the scan
                    // method.
                    model.result_code = 201.ToString();
                    model.result_desc = "该门店未配置商户号信息";
                    model.trade_no = "";
                    model.trade_num = merchantOrderCode;
                }

            }
            catch (Exception ex)
            {
                // Every exception here becomes 999, send failures included. Only the scan method
                // turns a send failure into 101.
                model.result_code = 999.ToString();
                model.result_desc = "贵州农信支付查询接口调用失败：" + ex.Message;
                model.trade_no = "";
                model.trade_num = merchantOrderCode;

            }

            // The same JSON shape as the other three methods, so callers can parse every result
            // the same way.
            return JsonConvert.SerializeObject(model);
        }
        /// <summary>
        /// 退款接口
        /// </summary>
        /// <param name="refundOrderCode">内部退款订单号</param>
        /// <param name="platformOrderCode">银行订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="payMerchant">支付商户</param>
        /// <returns></returns>
        public static string GZNXPayRefund(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // The configuration is rebuilt for the refund in the same way as for the other calls.
            GZNXPayConfig gzNXPayConfig = new GZNXPayConfig("MD5_KEY_PLACEHOLDER", Environment.GetEnvironmentVariable("GZNXPAY_PRIVATE_KEY") ?? "RSA_PRIVATE_KEY_PLACEHOLDER", "", Environment.GetEnvironmentVariable("GZNXPAY_URL") ?? "https://pay-gateway.example", 5);
            PayResultModel model = new PayResultModel();
            try
            {
                // The reply type is GZNXRefundModel. Its body carries refund_status and msg, which
                // replace the order_status used by the payment methods.
                GZNXRefundModel refrm = GZNXPayAPI.PayRefund(gzNXPayConfig, payMerchant, platformOrderCode, platformOrderCode, refundOrderCode, payAmount, isProxy);
                if (refrm != null)
                {

                    if (refrm.AgwHead.resp_code.ToLower() == "agw.success")
                    {
                        if (refrm.AgwBody != null)
                        {
                            if (refrm.AgwBody.result_code == "0000000" || refrm.AgwBody.result_code == "00000")
                            {
                                // Refund states are single letters, uppercased before matching so
                                // lowercase letters also work. F maps to 305, S to 100, P to 101,
                                // and anything else to 305.
                                switch (refrm.AgwBody.refund_status.ToUpper())
                                {
                                    // A failed refund reports the bank's msg as the description
                                    // together with the main order number.
                                    case "F":
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                    // A completed refund reports the fixed text SUCCESS rather
                                    // than the bank's msg.
                                    case "S":
                                        model.result_code = 100.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = "SUCCESS";
                                        break;
                                    // The refund is still in progress. The caller gets 101 and
                                    // finds the outcome through GZNXPayRefundQuery with the same
                                    // refundOrderCode.
                                    case "P":
                                        model.result_code = 101.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                    // An unknown refund letter counts as a failure, and the bank's
                                    // msg explains it.
                                    default:
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                }
                            }
                            else
                            {
                                // Unlike the payment methods, this description joins the body's
                                // result code with msg, because a refund body has no order_status.
                                model.result_code = 305.ToString();
                                model.trade_no = "";
                                model.trade_num = refundOrderCode;
                                model.result_desc = "银行交易返回信息[" + refrm.AgwBody.result_code + "]：" + refrm.AgwBody.msg;

                            }

                        }
                        else
                        {
                            // The body is missing after a successful head, so the head's resp_code
                            // and resp_msg are reported.
                            model.result_code = 305.ToString();
                            model.trade_no = "";
                            model.trade_num = refundOrderCode;
                            model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                        }

                    }
                    else
                    {
                        // The gateway head did not report agw.success, so the refund result
                        // carries the head's code and message.
                        model.result_code = 305.ToString();
                        model.trade_no = "";
                        model.trade_num = refundOrderCode;
                        model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                    }

                }
                else
                {
                    // A null refund reply gets the same 201 meaning and text as the payment
                    // methods.
                    model.result_code = 201.ToString();
                    model.result_desc = "该门店未配置商户号信息";
                    model.trade_no = "";
                    model.trade_num = refundOrderCode;

                }

            }
            catch (Exception ex)
            {
                // Every exception in the refund path becomes 999, and the refund number is still
                // echoed in trade_num.
                model.result_code = 999.ToString();
                model.result_desc = "贵州农信退款交易接口调用失败：" + ex.Message;
                model.trade_no = "";
                model.trade_num = refundOrderCode;

            }

            // The refund result is serialized to the same JSON shape as the payment results.
            return JsonConvert.SerializeObject(model);
        }
        /// <summary>
        /// 退款查询接口
        /// </summary>
        /// <param name="platformRefundCode">银行退款订单号</param>
        /// <param name="refundOrderCode">内部退款订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="payMerchant">支付商户</param>
        /// <returns></returns>
        public static string GZNXPayRefundQuery(PayMerchant payMerchant, string platformOrderCode, string merchantOrderCode,
           string platformRefundCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            // The configuration is rebuilt for the refund query in the same way as for the other
            // calls.
            GZNXPayConfig gzNXPayConfig = new GZNXPayConfig("MD5_KEY_PLACEHOLDER", Environment.GetEnvironmentVariable("GZNXPAY_PRIVATE_KEY") ?? "RSA_PRIVATE_KEY_PLACEHOLDER", "", Environment.GetEnvironmentVariable("GZNXPAY_URL") ?? "https://pay-gateway.example", 5);
            PayResultModel model = new PayResultModel();
            try
            {
                // The refund is found by refundOrderCode, the number PayRefund sent as
                // ext_refund_no; platformRefundCode and merchantOrderCode are not sent.
                GZNXRefundModel refrm = GZNXPayAPI.PayQueryRefund(gzNXPayConfig, payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                if (refrm != null)
                {

                    if (refrm.AgwHead.resp_code.ToLower() == "agw.success")
                    {
                        if (refrm.AgwBody != null)
                        {
                            if (refrm.AgwBody.result_code == "0000000" || refrm.AgwBody.result_code == "00000")
                            {
                                // The letters map exactly as in GZNXPayRefund, so a refund and a
                                // later query for it return the same code for the same refund
                                // state.
                                switch (refrm.AgwBody.refund_status.ToUpper())
                                {
                                    // A failed refund: 305, with the bank's msg as the
                                    // description.
                                    case "F":
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                    // A refund confirmed as complete: 100 and the text SUCCESS.
                                    case "S":
                                        model.result_code = 100.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = "SUCCESS";
                                        break;
                                    // Still in progress: 101, so the caller may query again with
                                    // the same refundOrderCode.
                                    case "P":
                                        model.result_code = 101.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                    // Any other letter is a 305 failure, described by the bank's
                                    // msg.
                                    default:
                                        model.result_code = 305.ToString();
                                        model.trade_no = refrm.AgwBody.main_order_no;
                                        model.trade_num = refundOrderCode;
                                        model.result_desc = refrm.AgwBody.msg;
                                        break;
                                }
                            }
                            else
                            {
                                // Same format as the refund method: the body's result code joined
                                // with msg.
                                model.result_code = 305.ToString();
                                model.trade_no = "";
                                model.trade_num = refundOrderCode;
                                model.result_desc = "银行交易返回信息[" + refrm.AgwBody.result_code + "]：" + refrm.AgwBody.msg;

                            }

                        }
                        else
                        {
                            // The body is missing after a successful head, so the head's code and
                            // message are reported.
                            model.result_code = 305.ToString();
                            model.trade_no = "";
                            model.trade_num = refundOrderCode;
                            model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                        }

                    }
                    else
                    {
                        // The gateway head failed, and its code and message are passed through.
                        model.result_code = 305.ToString();
                        model.trade_no = "";
                        model.trade_num = refundOrderCode;
                        model.result_desc = "银行接口返回信息[" + refrm.AgwHead.resp_code + "]：" + refrm.AgwHead.resp_msg;
                    }

                }
                else
                {
                    // A null reply means no merchant number is configured for the store, giving
                    // 201.
                    model.result_code = 201.ToString();
                    model.trade_no = "";
                    model.trade_num = refundOrderCode;
                    model.result_desc = "该门店未配置商户号信息";

                }

            }
            catch (Exception ex)
            {
                // Every exception becomes 999 with its message appended to the fixed text.
                model.result_code = 999.ToString();
                model.trade_no = "";
                model.trade_num = refundOrderCode;
                model.result_desc = "贵州农信退款查询接口调用失败：" + ex.Message;
            }

            // The result is serialized into the same JSON shape returned by the other three
            // methods.
            return JsonConvert.SerializeObject(model);
        }
    }
}
