namespace telneVan.KwyPay.Model
{
    /// <summary>
    /// 发起支付返回值
    /// </summary>
    public class WebPayResultModel
    {
        /// <summary>
        /// 支付相关的错误码
        /// </summary>
        public string errcode { get; set; }
        /// <summary>
        /// 支付相关的错误说明
        /// </summary>
        public string errmsg { get; set; }
        /// <summary>
        /// 支付订单详情
        /// </summary>
        public WebOrder_Info order_info { get; set; }
        /// <summary>
        /// 支付详情
        /// </summary>
        public WebPay_Info pay_info { get; set; }
    }

    /// <summary>
    /// This is the order part of the WebPay reply. Unlike Order_Info, it has no pay_method,
    /// pay_time or refund list, so those keys are not read.
    /// </summary>
    public class WebOrder_Info
    {
        /// <summary>
        /// 订单号
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_no { get; set; }

        /// <summary>
        /// 状态 WAIT:等待付款, FAIL:付款失败, COMPLETE:已完成, REFUND:已退款
        /// </summary>
        public string pay_status { get; set; }

        /// <summary>
        /// 金额 格式为: 1.00
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 平台方交易号
        /// </summary>
        public string transaction_id { get; set; }
    }

    /// <summary>
    /// Holds what the payer needs to finish a WebPay order: a QR image link and a scan link. price
    /// is text in the form 1.00, not a number.
    /// </summary>
    public class WebPay_Info
    {
        /// <summary>
        /// 	金额 格式为: 1.00
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 二维码图片URL链接
        /// </summary>
        public string pic_url { get; set; }

        /// <summary>
        /// 扫码链接 完整的URL, 支付宝需验证openid或者直接跳转唤起支付
        /// </summary>
        public string link_url { get; set; }
    }
}
