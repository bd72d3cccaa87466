/*
 * Describes the refund request: a business object naming the order and the refund. Its overrides
 * give the response type, no encryption and POST, with both types resolved by name through
 * Type.GetType.
 */
using telneVan.ICBCPay.Common;
using System;

namespace telneVan.ICBCPay.Model
{
    public class QrcodeRejectRequestV2 : AbstractIcbcRequest<QrcodeRejectResponseV2>
    {
        /// <summary>
        /// PayRefund sets mer_id, out_trade_no, order_id, reject_no and reject_amt, leaving cust_id
        /// and oper_id unset.
        /// </summary>
        public class QrcodeRejectRequestV2Biz : BizContent
        {
            /// <summary>
            /// 商户编号
            /// </summary>
            public string mer_id { get; set; }
            /// <summary>
            /// 客户号
            /// </summary>
            public string cust_id { get; set; }
            /// <summary>
            /// 商户订单号
            /// </summary>
            public string out_trade_no { get; set; }
            /// <summary>
            /// 工行订单号
            /// </summary>
            public string order_id { get; set; }
            /// <summary>
            /// 商户退款单号
            /// </summary>
            public string reject_no { get; set; }
            /// <summary>
            /// 退款金额，人民币元，格式：0.01
            /// </summary>
            public string reject_amt { get; set; }
            /// <summary>
            /// 操作员号
            /// </summary>
            public string oper_id { get; set; }
        }

        public override Type getResponseClass()
        {
            // Returns null rather than throwing if this string stops matching the response class
            // name.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeRejectResponseV2");
        }

        public override bool isNeedEncrypt()
        {
            return false;
        }

        public override string getMethod()
        {
            return "POST";
        }

        public override Type getBizContentClass()
        {
            // Throws on a mismatched name because throwOnError is true, and the match ignores
            // case.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeRejectRequestV2+QrcodeRejectRequestV2Biz", true, true);
        }
    }
}
