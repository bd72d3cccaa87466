using telneVan.ICBCPay.Common;

namespace telneVan.ICBCPay.Model
{
    /// <summary>
    /// 支付查询应答
    /// </summary>
    public class QrcodeQueryResponseV2 : IcbcResponse
    {
        /// <summary>
        /// 支付状态：0 待支付，1 支付成功，2 支付失败，-1 支付记录不存在
        /// </summary>
        public string pay_status { get; set; }
        /// <summary>
        /// 工行订单号
        /// </summary>
        public string order_id { get; set; }
    }
}
