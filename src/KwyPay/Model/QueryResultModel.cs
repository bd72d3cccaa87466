namespace telneVan.KwyPay.Model
{
    /// <summary>
    /// 统一支付查询返回对象
    /// </summary>
    public class QueryResultModel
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
        public Order_Info order_info { get; set; }
    }

    /// <summary>
    /// 支付详情
    /// </summary>
    public class Order_Info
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
        /// 支付方式 ["wechat"=>"微信", "express"=>"分付易","alipay"=>"支付宝","kwytpos"=>"wiseIPOS"]
        /// </summary>
        public string pay_method { get; set; }

        /// <summary>
        /// 状态 WAIT:等待付款, FAIL:付款失败, COMPLETE:已完成, REFUND:已退款
        /// </summary>
        public string pay_status { get; set; }

        /// <summary>
        /// 金额 格式为: 1.00
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 付款时间
        /// </summary>
        public string pay_time { get; set; }

        /// <summary>
        /// 平台方交易号
        /// </summary>
        public string transaction_id { get; set; }

        /// <summary>
        /// 订单退款详情
        /// </summary>
        public Refund_Order[] refund_order { get; set; }
    }

    /// <summary>
    /// 退款详情
    /// </summary>
    public class Refund_Order
    {
        /// <summary>
        /// 退款金额
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 退款平台方交易号
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// 退款平台退款方的交易编号
        /// </summary>
        public string refund_no { get; set; }

        /// <summary>
        /// 平台退款商户退款单号
        /// </summary>
        public string out_refund_no { get; set; }

        /// <summary>
        /// 退款时间
        /// </summary>
        public string refund_time { get; set; }
    }
}
