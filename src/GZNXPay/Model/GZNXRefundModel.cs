namespace telneVan.GZNXPay.Model
{
    /// <summary>
    /// Envelope for both the refund request and the refund query. Its head matches the payment
    /// result's, but its body has its own type, so refund fields never appear on
    /// GZNXPayResultModel.
    /// </summary>
    public class GZNXRefundModel
    {
        /// <summary>
        /// 报文头
        /// </summary>
        public AgwheadRefund AgwHead { get; set; }

        /// <summary>
        /// 报文体
        /// </summary>
        public AgwbodyRefund AgwBody { get; set; }
    }
    public class AgwheadRefund
    {
        /// <summary>
        /// 订单请求序号
        /// </summary>
        public string seq_no { get; set; }

        /// <summary>
        /// 返回时间
        /// </summary>
        public string resp_time { get; set; }

        /// <summary>
        /// 交易代码
        /// </summary>
        public string msg_code { get; set; }

        /// <summary>
        /// 报文签名
        /// </summary>
        public string signature { get; set; }

        /// <summary>
        /// 返回码
        /// </summary>
        public string resp_code { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string resp_msg { get; set; }
    }

    public class AgwbodyRefund
    {
        /// <summary>
        /// 处理结果码
        /// </summary>
        public string result_code { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string result_msg { get; set; }

        /// <summary>
        /// 退款订单号
        /// </summary>
        public string refund_order_no { get; set; }

        /// <summary>
        /// 原订单号
        /// </summary>
        public string main_order_no { get; set; }

        /// <summary>
        /// 退款状态
        /// </summary>
        public string refund_status { get; set; }

        /// <summary>
        /// 退款完成时间
        /// </summary>
        public string refund_finish_time { get; set; }

        public string msg { get; set; }
    }
}
