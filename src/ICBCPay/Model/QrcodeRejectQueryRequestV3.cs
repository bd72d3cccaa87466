/*
 * Refund query request that pairs its nested biz-content class with QrcodeRejectQueryResponseV3;
 * DefaultIcbcClient uses the two types returned here to serialize the content and to read the
 * reply.
 */
using telneVan.ICBCPay.Common;
using System;

namespace telneVan.ICBCPay.Model
{
    public class QrcodeRejectQueryRequestV3 : AbstractIcbcRequest<QrcodeRejectQueryResponseV3>
    {
        /// <summary>
        /// PayQueryRefund sets mer_id, out_trade_no, order_id and reject_no.
        /// </summary>
        public class QrcodeRejectQueryRequestV3Biz : BizContent
        {
            /// <summary>
            /// 商户编号
            /// </summary>
            public string mer_id { get; set; }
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
        }

        public override Type getResponseClass()
        {
            // Type.GetType with only a name searches the calling assembly and the core library,
            // and returns null when the type is not found.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeRejectQueryResponseV3");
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
            // The '+' names the nested class; throwOnError true makes a wrong name throw here
            // instead of returning null.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodeRejectQueryRequestV3+QrcodeRejectQueryRequestV3Biz", true, true);
        }
    }
}
