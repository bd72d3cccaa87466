/*
 * Describes the payment-query request. It pairs a business object that identifies the order with
 * the same response-type, no-encryption and POST settings as the payment request.
 */
using telneVan.ICBCPay.Common;
using System;

namespace telneVan.ICBCPay.Model
{
    public class QrcodeQueryRequestV2 : AbstractIcbcRequest<QrcodeQueryResponseV2>
    {
        /// <summary>
        /// QueryPay sets mer_id, out_trade_no and order_id, and leaves cust_id unset.
        /// </summary>
        public class QrcodeQueryRequestV2Biz : BizContent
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
        }

        public override Type getResponseClass()
        {
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeQueryResponseV2");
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
            // A stale name string throws here, while the response lookup above returns null
            // instead.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeQueryRequestV2+QrcodeQueryRequestV2Biz", true, true);
        }
    }
}
