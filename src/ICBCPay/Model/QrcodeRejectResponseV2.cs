using telneVan.ICBCPay.Common;

namespace telneVan.ICBCPay.Model
{
    /// <summary>
    /// 退款应答
    /// </summary>
    public class QrcodeRejectResponseV2 : IcbcResponse
    {
        /// <summary>
        /// 工行订单号
        /// </summary>
        public string order_id { get; set; }
    }
}
