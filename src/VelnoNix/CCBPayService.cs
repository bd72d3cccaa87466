/*
 * Wraps the bank's scan-pay, query and refund calls and turns each reply into a PayResultModel
 * that is returned as JSON. Each method builds a fresh CCBPayConfig, calls the matching CCBPayAPI
 * method and maps the reply to result_code values. These are 100 for success, 305 for failure, 101
 * for in progress, 201 for a null reply and 999 for an unknown status or a caught exception.
 * Gateway exceptions are turned into a result instead of being rethrown.
 */
using telneVan.CCBPay;
using telneVan.CCBPay.Model;
using telneVan.PayModel;
using Newtonsoft.Json;
using PayUtils = telneVan.PayUtils;
using System;
using System.Collections.Generic;

namespace telneVan.VelnoNix
{
    /// <summary>
    /// 建设银行扫码支付服务接口
    /// </summary>
    class CCBPayService
    {
        public static string CCBPayScan(PayUtils.MobilePayConfig.PayMerchant payMerchant, string authCode, string orderCode, string oderAmount, string payDesc, bool isProxy)
        {
            // A null payMerchant throws here, before the try block. The config is rebuilt on every
            // call from the CCBPAY_URL and CCBPAY_REFUND_URL settings, else fixed hosts; only the
            // shop code comes from the merchant.
            CCBPayConfig CCBIPayConfig = new CCBPayConfig("", "", payMerchant.MerchantShopCode, Environment.GetEnvironmentVariable("CCBPAY_URL") ?? "https://ibsbjstar.ccb.com.cn", Environment.GetEnvironmentVariable("CCBPAY_REFUND_URL") ?? "http://203.0.113.10:13080", 5);
            PayResultModel resultData = new PayResultModel();
            //开始调用服务接口
            try
            {
                List<GoodsDetailAlipayModel> goodsDetail = null;
                // payDesc is read as a JSON array of GoodsDetailAlipayModel. Blank or unparsable
                // text leaves goodsDetail null, and the payment still goes ahead without goods
                // details.
                if (!string.IsNullOrWhiteSpace(payDesc))
                {
                    try
                    {
                        goodsDetail = JsonConvert.DeserializeObject<List<GoodsDetailAlipayModel>>(payDesc);
                    }
                    catch
                    {
                        goodsDetail = null;
                    }
                }
                // oderAmount is passed on as the caller's string, without parsing or checking
                // here.
                var orderPay = CCBPayAPI.ScanPay(CCBIPayConfig, payMerchant, authCode, orderCode, oderAmount, goodsDetail, isProxy);
                if (orderPay != null)
                {
                    // RESULT Y, N, U and Q map to 100, 305, 101 and 101; any other value, null
                    // included, falls to 999. In every branch trade_no takes ORDERID and trade_num
                    // echoes the caller's orderCode.
                    switch (orderPay.RESULT)
                    {
                        case "Y"://成功
                            resultData.result_code = 100.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = orderCode;
                            resultData.result_desc = "SUCCESS";
                            break;

                        case "N"://失败
                            resultData.result_code = 305.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = orderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;

                        case "U":
                        case "Q"://进行中
                            resultData.result_code = 101.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = orderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;

                        default://未知错误
                            resultData.result_code = 999.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = orderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;
                    }
                }
                else
                {
                    // A null reply from CCBPayAPI is reported as 201 with a message saying the
                    // store has no merchant number configured, and trade_no is left empty.
                    resultData.result_code = 201.ToString();
                    resultData.trade_no = "";
                    resultData.trade_num = orderCode;
                    resultData.result_desc = "该门店未配置商户号信息";
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the gateway call, including JSON parse errors, become 999 with
                // the exception text appended, or 101 when the send failed or timed out, as the
                // bank may have taken the payment.
                resultData.result_code = (PayUtils.ESHttpClient.IsSendFailure(ex) ? 101 : 999).ToString();
                resultData.trade_no = "";
                resultData.trade_num = orderCode;
                resultData.result_desc = "建设银行反扫交易接口调用失败：" + ex.Message;
            }
            // The outcome is always returned as JSON text, so callers read result_code instead of
            // catching exceptions.
            return JsonConvert.SerializeObject(resultData);
        }

        /// <summary>
        /// payType and queryCount go straight through to CCBPayAPI.QueryPay; this method makes one
        /// call and does not loop.
        /// </summary>
        public static string CCBPayQuery(PayUtils.MobilePayConfig.PayMerchant payMerchant, string merchantOrderCode, string platformOrderCode, string payType, int queryCount, bool isProxy)
        {
            // As in CCBPayScan, the config is built before the try block, so a null payMerchant
            // throws instead of producing a JSON result.
            CCBPayConfig CCBIPayConfig = new CCBPayConfig("", "", payMerchant.MerchantShopCode, Environment.GetEnvironmentVariable("CCBPAY_URL") ?? "https://ibsbjstar.ccb.com.cn", Environment.GetEnvironmentVariable("CCBPAY_REFUND_URL") ?? "http://203.0.113.10:13080", 5);
            PayResultModel resultData = new PayResultModel();
            //开始调用服务接口
            try
            {
                var orderPay = CCBPayAPI.QueryPay(CCBIPayConfig, payMerchant, merchantOrderCode, platformOrderCode, payType, queryCount, isProxy);
                if (orderPay != null)
                {
                    // Query replies use the same RESULT letter mapping as CCBPayScan, with
                    // trade_num set to the merchant order code.
                    switch (orderPay.RESULT)
                    {
                        case "Y"://支付成功
                            resultData.result_code = 100.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = merchantOrderCode;
                            resultData.result_desc = "SUCCESS";
                            break;

                        case "N"://支付失败
                            resultData.result_code = 305.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = merchantOrderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;

                        case "U":
                        case "Q"://进行中
                            resultData.result_code = 101.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = merchantOrderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;

                        default://未知错误
                            resultData.result_code = 999.ToString();
                            resultData.trade_no = orderPay.ORDERID;
                            resultData.trade_num = merchantOrderCode;
                            resultData.result_desc = orderPay.ERRMSG;
                            break;
                    }
                }
                else
                {
                    resultData.result_code = 201.ToString();
                    resultData.result_desc = "该门店未配置商户号信息";
                    resultData.trade_no = "";
                    resultData.trade_num = merchantOrderCode;
                }

            }
            catch (Exception ex)
            {
                // Unlike CCBPayScan, every exception here becomes 999; a send failure or timeout
                // gets no separate in-progress code.
                resultData.result_code = 999.ToString();
                resultData.result_desc = "建设银行支付查询接口调用失败：" + ex.Message;
                resultData.trade_no = "";
                resultData.trade_num = merchantOrderCode;
            }
            return JsonConvert.SerializeObject(resultData);
        }

        public static string CCBPayRefund(PayUtils.MobilePayConfig.PayMerchant payMerchant, string refundOrderCode, string platformOrderCode, string payAmount, bool isProxy)
        {
            CCBPayConfig CCBIPayConfig = new CCBPayConfig("", "", payMerchant.MerchantShopCode, Environment.GetEnvironmentVariable("CCBPAY_URL") ?? "https://ibsbjstar.ccb.com.cn", Environment.GetEnvironmentVariable("CCBPAY_REFUND_URL") ?? "http://203.0.113.10:13080", 5);
            PayResultModel resultData = new PayResultModel();
            //开始调用服务接口
            try
            {
                // The result is read from RETURN_CODE and RETURN_MSG, not from the RESULT letters
                // used for payments and queries.
                var orderPay = CCBPayAPI.RefundPay(CCBIPayConfig, payMerchant, platformOrderCode, platformOrderCode, refundOrderCode, payAmount, isProxy);
                if (orderPay != null)
                {
                    // Only the exact string "000000" counts as success; any other code, null
                    // included, is reported as 305.
                    if (orderPay.RETURN_CODE == "000000")
                    {
                        resultData.result_code = 100.ToString();
                        resultData.result_desc = "SUCCESS";
                        resultData.trade_no = orderPay.ORDER_NUM;
                        resultData.trade_num = refundOrderCode;
                    }
                    else
                    {
                        // On failure trade_no is left empty and RETURN_MSG becomes the
                        // description, while trade_num still carries the refund order code.
                        resultData.result_code = 305.ToString();
                        resultData.result_desc = orderPay.RETURN_MSG;
                        resultData.trade_no = "";
                        resultData.trade_num = refundOrderCode;
                    }
                }
                else
                {
                    resultData.result_code = 201.ToString();
                    resultData.result_desc = "该门店未配置商户号信息";
                    resultData.trade_no = "";
                    resultData.trade_num = refundOrderCode;
                }
            }
            catch (Exception ex)
            {
                resultData.result_code = 999.ToString();
                resultData.result_desc = "建设银行退款交易接口调用失败：" + ex.Message;
                resultData.trade_no = "";
                resultData.trade_num = refundOrderCode;
            }
            return JsonConvert.SerializeObject(resultData);
        }
    }
}
