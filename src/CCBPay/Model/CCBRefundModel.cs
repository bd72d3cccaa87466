namespace telneVan.CCBPay.Model
{
    /// <summary>
    /// 建行退款
    /// </summary>
    public class CCBRefundModel
    {
        /// <summary>
        /// 平台交易流水号
        /// </summary>
        public string REQUEST_SN { get; set; }

        /// <summary>
        /// 商户代码
        /// </summary>
        public string CUST_ID { get; set; }

        /// <summary>
        /// 交易代码
        /// </summary>
        public string TX_CODE { get; set; }

        /// <summary>
        /// 处理响应码
        /// </summary>
        public string RETURN_CODE { get; set; }

        /// <summary>
        /// 处理返回信息
        /// </summary>
        public string RETURN_MSG { get; set; }

        /// <summary>
        /// 平台订单号
        /// </summary>
        public string ORDER_NUM { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public string PAY_AMOUNT { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public string AMOUNT { get; set; }
    }
}
