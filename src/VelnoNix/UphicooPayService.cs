/*
 * Sends barcode payments, payment queries, refunds and refund queries to the 重庆嗨客 open API, and
 * returns each outcome as a PayResultModel serialized to JSON. Each method builds an UphicooConfig
 * from the merchant's own app id, key and merchant code, calls one Uphicoo.UphicooAPI method and
 * maps the reply. A reply is handled in three steps: a null reply, then code "000000", then a
 * numeric pay or refund status. Each method returns once, at its end, so every branch and the
 * catch only fill fields of one shared PayResultModel. A refund that is still pending is checked
 * once more, with the refund query API, after a short pause.
 */
using telneVan.PayModel;
using telneVan.PayUtils.MobilePayConfig;
using Newtonsoft.Json;
using System;

namespace telneVan.VelnoNix
{
    class UphicooPayService
    {
        #region 重庆嗨客支付服务接口集合

        /// <summary>
        /// 重庆嗨客支付扫码交易
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="authCode">授权码</param>
        /// <param name="orderCode">内部订单号</param>
        /// <param name="oderAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UphicooPayScan(PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, bool isProxy)
        {
            // Credentials come from payMerchant, so a null payMerchant throws here, outside the
            // try, and that exception reaches the caller. UPHICOO_URL, when set, overrides the
            // default base address.
            Uphicoo.UphicooConfig uphicooConfig = new Uphicoo.UphicooConfig(payMerchant.MerchantAPPID, payMerchant.MerchantKey, payMerchant.MerchantCode, Environment.GetEnvironmentVariable("UPHICOO_URL") ?? "https://openapi.uphicoo.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // A null reply is read as the store having no merchant number set up, not as a
                // network error.
                Uphicoo.Model.UphicoobarcodeModel queryResultModel = Uphicoo.UphicooAPI.UphicooBarcode(uphicooConfig, payMerchant, authCode, orderCode, oderAmount, isProxy);
                if (queryResultModel != null)
                {
                    //返回状态吗 000000交易成功
                    if (queryResultModel.code == "000000")
                    {
                        // 交易状态:0:等待支付,1:已支付,2:交易失败,3:交易关闭,4:正在退款,5:退款成功,6:退款失败
                        switch (queryResultModel.data.pay_status)
                        {
                            // In the scan reply pay_status is compared as a string, while the
                            // query reply compares it as a number, so the two models' pay_status
                            // fields have different types.
                            case "0":
                                // Waiting for payment maps to CODE_NOTSURE, so the caller keeps
                                // querying until the order settles.
                                payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = orderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            // Only status "1" is a paid order, and it reports SUCCESS with the
                            // platform's merchant_trade_no.
                            case "1":
                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = orderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            // A failed transaction maps to CODE_REVOKED_PAY_ORDER; closed ("3")
                            // and refund-failed ("6") share CODE_TRADENO_ERROR.
                            case "2":
                                payResult.result_code = EnumResultCode.CODE_REVOKED_PAY_ORDER.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = orderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            case "3":
                                payResult.result_code = EnumResultCode.CODE_TRADENO_ERROR.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = orderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            // Refund succeeded maps to CODE_CLOSED_PAY_ORDER with an empty
                            // trade_no and SUCCESS as result_desc.
                            case "5":
                                payResult.result_code = EnumResultCode.CODE_CLOSED_PAY_ORDER.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = orderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            case "6":
                                payResult.result_code = EnumResultCode.CODE_TRADENO_ERROR.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = orderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            // Refund in progress, and any unlisted status, give a refund error
                            // with no trade number.
                            case "4":
                            default:
                                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = orderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                        }
                    }
                    else
                    {
                        // Any code other than "000000" means the call failed, and the platform's
                        // message is passed through.
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = orderCode;
                        payResult.result_desc = queryResultModel.message;
                    }

                }
                else
                {
                    // Same null-reply meaning as above, with the order code echoed back.
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = orderCode;
                    payResult.result_desc = "该门店未配置商户号信息";
                }
            }
            catch (Exception ex)
            {
                // A send that failed or timed out may have taken the payment: query it again.
                payResult.result_code = (PayUtils.ESHttpClient.IsSendFailure(ex) ? EnumResultCode.CODE_NOTSURE : EnumResultCode.CODE_FAIL).GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = orderCode;
                payResult.result_desc = "重庆嗨客反扫交易接口调用失败：" + ex.Message;
            }
            // The single return serializes whatever branch or catch filled payResult.
            return JsonConvert.SerializeObject(payResult);
        }

        /// <summary>
        /// 重庆嗨客支付查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="merchantOrderCode">内部订单号</param>
        /// <param name="platformOrderCode">支付平台订单号</param>
        /// <param name="payAmount">交易金额</param>
        ///  <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UphicooPayQuery(PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            // The query uses the same merchant credentials as the scan, so it must be given the
            // same PayMerchant.
            Uphicoo.UphicooConfig uphicooConfig = new Uphicoo.UphicooConfig(payMerchant.MerchantAPPID, payMerchant.MerchantKey, payMerchant.MerchantCode, Environment.GetEnvironmentVariable("UPHICOO_URL") ?? "https://openapi.uphicoo.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Both the internal and platform order codes are forwarded; payAmount goes along
                // too.
                Uphicoo.Model.UphicooqueryModel queryResultModel = Uphicoo.UphicooAPI.UphicooQuery(uphicooConfig, payMerchant, merchantOrderCode, platformOrderCode, payAmount, isProxy);
                if (queryResultModel != null)
                {
                    // data is read only after code "000000", and a null data would throw into the
                    // catch.
                    if (queryResultModel.code == "000000")
                    {
                        // 交易状态:0:等待支付,1:已支付,2:交易失败,3:交易关闭,4:正在退款,5:退款成功,6:退款失败
                        switch (queryResultModel.data.pay_status)
                        {
                            // Statuses mirror the scan mapping but are compared as integers here.
                            case 0:
                                payResult.result_code = EnumResultCode.CODE_NOTSURE.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            case 1:
                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            case 2:
                                payResult.result_code = EnumResultCode.CODE_REVOKED_PAY_ORDER.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            case 3:
                                payResult.result_code = EnumResultCode.CODE_TRADENO_ERROR.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            // Refund succeeded maps to CODE_CLOSED_PAY_ORDER with result_desc
                            // SUCCESS and an empty trade_no, exactly as in the scan.
                            case 5:
                                payResult.result_code = EnumResultCode.CODE_CLOSED_PAY_ORDER.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            case 6:
                                payResult.result_code = EnumResultCode.CODE_TRADENO_ERROR.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.merchant_trade_no;
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                            // Status 4, refund in progress, has no case of its own and lands here
                            // with no trade number.
                            default:
                                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = merchantOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                        }
                    }
                    else
                    {
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = merchantOrderCode;
                        payResult.result_desc = queryResultModel.message;
                    }
                }
                else
                {
                    // result_desc is set before the trade fields, but the finished result matches
                    // the other null-reply branches.
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.result_desc = "该门店未配置商户号信息";
                    payResult.trade_no = "";
                    payResult.trade_num = merchantOrderCode;
                }
            }
            catch (Exception ex)
            {
                // Query failures always yield CODE_FAIL; no send-failure check is made here.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.result_desc = "重庆嗨客支付查询接口调用失败：" + ex.Message;
                payResult.trade_no = "";
                payResult.trade_num = merchantOrderCode;
            }
            return JsonConvert.SerializeObject(payResult);
        }

        /// <summary>
        /// 重庆嗨客退款
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="refundOrderCode">内部退款单号</param>
        /// <param name="platformOrderCode">支付平台支付订单号</param>
        /// <param name="payAmount">退款金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UphicooPayRefund(PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            Uphicoo.UphicooConfig uphicooConfig = new Uphicoo.UphicooConfig(payMerchant.MerchantAPPID, payMerchant.MerchantKey, payMerchant.MerchantCode, Environment.GetEnvironmentVariable("UPHICOO_URL") ?? "https://openapi.uphicoo.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // UphicooRefund takes the platform order code before the refund code;
                // UphicooRefundquery below takes them the other way round.
                Uphicoo.Model.UphicoorefundModel queryResultModel = Uphicoo.UphicooAPI.UphicooRefund(uphicooConfig, payMerchant, platformOrderCode, refundOrderCode, payAmount, isProxy);
                if (queryResultModel != null)
                {
                    if (queryResultModel.code == "000000")
                    {
                        // Refund status 1 is done, 0 is still pending and triggers one follow-up
                        // query, and 2 or anything else is an error.
                        switch (queryResultModel.data.refund_status)
                        {
                            // A finished refund reports the platform refund_no as trade_no.
                            case 1:
                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.refund_no;
                                payResult.trade_num = refundOrderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            case 0:
                                //延时300毫秒
                                System.Threading.Thread.Sleep(300);
                                // The pause lets the platform settle the refund before this single
                                // re-check; there is no further retry. Thread.Sleep blocks the
                                // calling thread for those 300 ms.
                                Uphicoo.Model.UphicooreFundqueryModel refundQueryResultModel = Uphicoo.UphicooAPI.UphicooRefundquery(uphicooConfig, payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                                if (refundQueryResultModel != null)
                                {
                                    //退款请求成功
                                    if (refundQueryResultModel.code == "000000")
                                    {
                                        // After the re-check, both finished (1) and still pending
                                        // (0) are reported as CODE_SUCCESS with the re-check's
                                        // refund_no.
                                        switch (refundQueryResultModel.data.refund_status)
                                        {
                                            case 1:
                                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                                payResult.trade_no = refundQueryResultModel.data.refund_no;
                                                payResult.trade_num = refundOrderCode;
                                                payResult.result_desc = "SUCCESS";
                                                break;
                                            case 0:
                                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                                payResult.trade_no = refundQueryResultModel.data.refund_no;
                                                payResult.trade_num = refundOrderCode;
                                                payResult.result_desc = "SUCCESS";
                                                break;
                                            // Only an explicit failure, or a status the code does
                                            // not know, turns the pending refund into an error,
                                            // using the re-check's message.
                                            case 2:
                                            default:
                                                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                                                payResult.trade_no = "";
                                                payResult.trade_num = refundOrderCode;
                                                payResult.result_desc = refundQueryResultModel.message;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // If the re-check call itself fails, the first reply's
                                        // pending refund is still reported as success, with the
                                        // refund_no from that first reply.
                                        payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                        payResult.trade_no = queryResultModel.data.refund_no;
                                        payResult.trade_num = refundOrderCode;
                                        payResult.result_desc = "SUCCESS";
                                    }
                                }
                                else
                                {
                                    // The same holds when the re-check returns null: the accepted
                                    // pending refund counts as success.
                                    payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                    payResult.trade_no = queryResultModel.data.refund_no;
                                    payResult.trade_num = refundOrderCode;
                                    payResult.result_desc = "SUCCESS";
                                }
                                break;
                            // Status 2 and any unknown status give a refund error with the
                            // platform's message and no refund number.
                            case 2:
                            default:
                                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = refundOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                        }
                    }
                    else
                    {
                        // A non-"000000" code on the refund call itself is reported as a refund
                        // error.
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = refundOrderCode;
                        payResult.result_desc = queryResultModel.message;
                    }
                }
                else
                {
                    // A null reply means the store's merchant number is not configured.
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.result_desc = "该门店未配置商户号信息";
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                }
            }
            catch (Exception ex)
            {
                // Refund exceptions always give CODE_FAIL with the caller's refund code, whether
                // or not the request reached the platform.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.result_desc = "重庆嗨客退款交易接口调用失败：" + ex.Message;
                payResult.trade_no = "";
                payResult.trade_num = refundOrderCode;
            }
            return JsonConvert.SerializeObject(payResult);
        }

        /// <summary>
        /// 重庆嗨客退款交易查询
        /// </summary>
        /// <param name="payMerchant">条码支付商户详情</param>
        /// <param name="platformOrderCode">支付平台订单号</param>
        /// <param name="merchantOrderCode">商户订单号</param>
        /// <param name="platformRefundCode">支付平台退款单号</param>
        /// <param name="refundOrderCode">退款订单号</param>
        /// <param name="payAmount">交易金额</param>
        /// <param name="isProxy">是否为代理商订单</param>
        /// <returns></returns>
        public static string UphicooPayRefundQuery(PayMerchant payMerchant, string platformOrderCode, string merchantOrderCode, string platformRefundCode, string refundOrderCode, string payAmount, bool isProxy)
        {
            Uphicoo.UphicooConfig uphicooConfig = new Uphicoo.UphicooConfig(payMerchant.MerchantAPPID, payMerchant.MerchantKey, payMerchant.MerchantCode, Environment.GetEnvironmentVariable("UPHICOO_URL") ?? "https://openapi.uphicoo.com", 5);
            PayResultModel payResult = new PayResultModel();
            try
            {
                // Only the refund code, platform order code and amount are sent; merchantOrderCode
                // and platformRefundCode are accepted but not passed on.
                Uphicoo.Model.UphicooreFundqueryModel queryResultModel = Uphicoo.UphicooAPI.UphicooRefundquery(uphicooConfig, payMerchant, refundOrderCode, platformOrderCode, payAmount, isProxy);
                if (queryResultModel != null)
                {
                    if (queryResultModel.code == "000000")
                    {
                        // Pending (0) and finished (1) are both reported as success, as in the
                        // refund method's re-check.
                        switch (queryResultModel.data.refund_status)
                        {
                            case 1:
                            case 0:
                                payResult.result_code = EnumResultCode.CODE_SUCCESS.GetHashCode().ToString();
                                payResult.trade_no = queryResultModel.data.refund_no;
                                payResult.trade_num = refundOrderCode;
                                payResult.result_desc = "SUCCESS";
                                break;
                            // Failed (2) or an unknown status gives CODE_REFUNID_ERROR with no
                            // refund number.
                            case 2:
                            default:
                                payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                                payResult.trade_no = "";
                                payResult.trade_num = refundOrderCode;
                                payResult.result_desc = queryResultModel.message;
                                break;
                        }
                    }
                    else
                    {
                        // A rejected query call passes the platform's message through as a refund
                        // error.
                        payResult.result_code = EnumResultCode.CODE_REFUNID_ERROR.GetHashCode().ToString();
                        payResult.trade_no = "";
                        payResult.trade_num = refundOrderCode;
                        payResult.result_desc = queryResultModel.message;
                    }
                }
                else
                {
                    // Same null-reply message as the other methods in this file.
                    payResult.result_code = EnumResultCode.CODE_PARAM_PRESENT_ERROR.GetHashCode().ToString();
                    payResult.trade_no = "";
                    payResult.trade_num = refundOrderCode;
                    payResult.result_desc = "该门店未配置商户号信息";
                }

            }
            catch (Exception ex)
            {
                // Exceptions become CODE_FAIL carrying the caller's refund code.
                payResult.result_code = EnumResultCode.CODE_FAIL.GetHashCode().ToString();
                payResult.trade_no = "";
                payResult.trade_num = refundOrderCode;
                payResult.result_desc = "重庆嗨客退款查询接口调用失败：" + ex.Message;
            }
            return JsonConvert.SerializeObject(payResult);
        }
        #endregion
    }
}
