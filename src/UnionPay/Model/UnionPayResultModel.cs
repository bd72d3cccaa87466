namespace telneVan.UnionPay.Model
{
    /// <summary>
    /// 银联应答公共字段：status为通讯结果，result_code为业务结果，均以"0"为成功
    /// </summary>
    public class UnionPayResultModel
    {
        /// <summary>
        /// 通讯状态码
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 通讯返回信息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 业务结果
        /// </summary>
        public string result_code { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public string err_code { get; set; }
        /// <summary>
        /// 错误代码描述
        /// </summary>
        public string err_msg { get; set; }
    }

    /// <summary>
    /// 被扫支付应答
    /// </summary>
    public class ScanResultModel : UnionPayResultModel
    {
        /// <summary>
        /// 平台订单号
        /// </summary>
        public string transaction_id { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
    }

    /// <summary>
    /// 支付查询应答
    /// </summary>
    public class QueryResultModel : ScanResultModel
    {
        /// <summary>
        /// 交易状态 SUCCESS/REFUND/NOTPAY/CLOSED/REVOKED/USERPAYING/PAYERROR
        /// </summary>
        public string trade_state { get; set; }
        /// <summary>
        /// 交易状态描述
        /// </summary>
        public string trade_state_desc { get; set; }
    }

    /// <summary>
    /// 退款应答
    /// </summary>
    public class RefundResultModel : UnionPayResultModel
    {
        /// <summary>
        /// 平台退款单号
        /// </summary>
        public string refund_id { get; set; }
        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string out_refund_no { get; set; }
    }

    /// <summary>
    /// 退款查询应答，退款记录以 _N 后缀编号，只读取第一条(_0)
    /// </summary>
    public class RefundQueryResultModel : UnionPayResultModel
    {
        /// <summary>
        /// 商户退款单号
        /// </summary>
        public string out_refund_no_0 { get; set; }
        /// <summary>
        /// 平台退款单号
        /// </summary>
        public string refund_id_0 { get; set; }
        /// <summary>
        /// 退款状态 SUCCESS/FAIL/PROCESSING/NOTSURE/CHANGE
        /// </summary>
        public string refund_status_0 { get; set; }
    }
}
