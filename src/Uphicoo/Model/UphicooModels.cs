namespace telneVan.Uphicoo.Model
{
    /// <summary>
    /// 优合合聚条码支付返回模型
    /// </summary>
    public class UphicoobarcodeModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        ///  返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 交易返回数据结构
        /// </summary>
        public Pay data { get; set; }
    }

    /// <summary>
    /// 交易返回数据结构
    /// </summary>
    public class Pay
    {
        /// <summary>
        /// 如知订单号
        /// </summary>
        public string order_number { get; set; }
        /// <summary>
        /// 微信或支付宝订单号
        /// </summary>
        public string trade_no { get; set; }
        /// <summary>
        /// 商户自定义订单号
        /// </summary>
        public string merchant_trade_no { get; set; }
        /// <summary>
        /// 支付通道类型
        /// </summary>
        public string c_channel { get; set; }
        /// <summary>
        /// 支付完成时间   
        /// </summary>
        public int pay_at { get; set; }
        /// <summary>
        /// 交易状态
        /// </summary>
        public string pay_status { get; set; }
        /// <summary>
        /// 手续费 单位：元
        /// </summary>
        public string commission_charge { get; set; }
        /// <summary>
        /// 实际支付金额 单位：元
        /// </summary>
        public string arrive_mount { get; set; }
        /// <summary>
        /// 备注 
        /// </summary>
        public string remarks { get; set; }
        /// <summary>
        /// 商户备注
        /// </summary>
        public string mch_remarks { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string merchant_order_no { get; set; }
        /// <summary>
        /// MD5 签名 sign
        /// </summary>
        public string sign { get; set; }
    }

    /// <summary>
    /// 订单查询模型
    /// </summary>
    public class UphicooqueryModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 交易返回数据结构
        /// </summary>
        public Query data { get; set; }


        /// <summary>
        /// 交易返回数据结构
        /// </summary>
        public class Query
        {
            /// <summary>
            /// 如知订单号
            /// </summary>
            public string order_number { get; set; }
            /// <summary>
            /// 微信或支付宝订单号
            /// </summary>
            public string trade_no { get; set; }
            /// <summary>
            /// 商户自定义订单号
            /// </summary>
            public string merchant_trade_no { get; set; }
            /// <summary>
            /// 交易状态,1-准备支付 2-支付中 3-支付成功 4-支付失败 5-订单关闭  默认1
            /// </summary>
            public int pay_status { get; set; }
            /// <summary>
            /// 支付完成时间   
            /// </summary>
            public int pay_at { get; set; }
            /// <summary>
            /// 交易金额 单位：元
            /// </summary>
            public string deal_mount { get; set; }
            /// <summary>
            /// 退款金额，单位：元
            /// </summary>
            public string refund_amount { get; set; }
            /// <summary>
            /// 手续费 单位：元
            /// </summary>
            public string commission_charge { get; set; }
            /// <summary>
            /// 实收金额 单位：元
            /// </summary>
            public string arrive_mount { get; set; }
            /// <summary>
            /// 备注
            /// </summary>
            public string remarks { get; set; }
            /// <summary>
            /// 商户备注
            /// </summary>
            public string mch_remarks { get; set; }
            /// <summary>
            /// 商户订单号
            /// </summary>
            public string merchant_order_no { get; set; }
            /// <summary>
            /// 支付通道类型
            /// </summary>
            public string c_channel { get; set; }
            /// <summary>
            /// 支付通道
            /// </summary>

            public string channel_type { get; set; }
            /// <summary>
            /// 支付方式
            /// </summary>
            public string pay_resource { get; set; }
            /// <summary>
            /// 签名
            /// </summary>
            public string sign { get; set; }
        }
    }
  
    /// <summary>
    /// 退款返回数据结构
    /// </summary>
    public class UphicoorefundModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        ///  返回消息
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 退款结果信息 
        /// </summary>
        public Refund data { get; set; }
        /// <summary>
        /// 退款结果信息 
        /// </summary>
        public class Refund
        {
            /// <summary>
            /// 如知单号
            /// </summary>
            public string refund_no { get; set; }
            /// <summary>
            /// 退款金额，单位：元
            /// </summary>
            public string refund_amount { get; set; }
            /// <summary>
            /// 退款时间，时间戳格式
            /// </summary>
            public int refund_at { get; set; }
            /// <summary>
            /// 退款状态：1 处理中 2 退款成功 4 退款失败
            /// </summary>
            public int refund_status { get; set; }
            /// <summary>
            /// 退款失败原因
            /// </summary>
            public string fail_reason { get; set; }
            /// <summary>
            /// 商户自定义退款单号
            /// </summary>
            public string merchant_refund_no { get; set; }
            /// <summary>
            /// sign 签名
            /// </summary>
            public string sign { get; set; }
        }
    }

    /// <summary>
    /// 退款查询返回数据结构
    /// </summary>
    public class UphicooreFundqueryModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        ///  返回消息
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// The payment and query models give pay_status different types: string in Pay and int in
        /// Query. A non-numeric status in a query response would fail deserialization.
        /// </summary>
        public Refundquery data { get; set; }
        /// <summary>
        /// 退款查询结果
        /// </summary>
        public class Refundquery
        {
            /// <summary>
            /// 如知单号
            /// </summary>
            public string refund_no { get; set; }
            /// <summary>
            /// 退款金额，单位：元
            /// </summary>
            public string refund_amount { get; set; }
            /// <summary>
            /// 退款时间，时间戳格式
            /// </summary>
            public int refund_at { get; set; }
            /// <summary>
            /// 退款状态：1 处理中 2 退款成功 4 退款失败
            /// </summary>
            public int refund_status { get; set; }
            /// <summary>
            /// 退款失败原因
            /// </summary>
            public string fail_reason { get; set; }
            /// <summary>
            /// 商户自定义退款单号
            /// </summary>
            public string merchant_refund_no { get; set; }
            /// <summary>
            /// sign 签名
            /// </summary>
            public string sign { get; set; }
        }
    }
}
