using telneVan.ICBCPay.Common;

namespace telneVan.ICBCPay.Model
{
    /// <summary>
    /// refund_json_list stays a raw string, so callers must parse the refund entries themselves.
    /// </summary>
    public class QrcodeRejectQueryResponseV3 : IcbcResponse
    {
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string out_trade_no { get; set; }
        /// <summary>
        /// 工行订单号
        /// </summary>
        public string order_id { get; set; }
        /// <summary>
        /// 退款交易列表
        /// </summary>
        public string refund_json_list { get; set; }
    }
}
