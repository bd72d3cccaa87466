namespace telneVan.CCBPay.Model
{
    /// <summary>
    /// 建行一付通扫码支付
    /// </summary>
    public class CCBPayResultModel
    {
        /// <summary>
        /// 支付结果
        /// </summary>
        public string RESULT { get; set; }

        /// <summary>
        /// 商户交易订单号
        /// </summary>
        public string ORDERID { get; set; }

        /// <summary>
        /// 付款码类型
        /// </summary>
        public string QRCODETYPE { get; set; }

        /// <summary>
        /// 人民币金额
        /// </summary>
        public string AMOUNT { get; set; }

        /// <summary>
        /// 等待时间
        /// </summary>
        public string WAITTIME { get; set; }

        /// <summary>
        /// 追溯号
        /// </summary>
        public string TRACEID { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ERRCODE { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ERRMSG { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public string SIGN { get; set; }
    }
}
