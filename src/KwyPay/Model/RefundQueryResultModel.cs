namespace telneVan.KwyPay.Model
{
    /// <summary>
    /// This is deserialized from the RefundOrderQuery reply. Any key missing from the JSON leaves
    /// the matching property null.
    /// </summary>
    public class RefundQueryResultModel
    {
        /// <summary>
        /// 查询相关的错误码
        /// </summary>
        public string errcode { get; set; }
        /// <summary>
        /// 查询相关的错误说明
        /// </summary>
        public string errmsg { get; set; }
        /// <summary>
        /// 退款错误描述(code!=0000 退款才有记录)
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 支付宝退款返回状态(code=0000,退款才有该笔记录)
        /// </summary>
        public string status { get; set; }
    }
}
