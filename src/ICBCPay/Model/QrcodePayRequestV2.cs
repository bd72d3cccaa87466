/*
 * Describes the barcode-payment request: a nested business object holding the payment fields, plus
 * overrides that tell the shared request base which response type to build, that no encryption is
 * needed, and that the call is a POST.
 */
using telneVan.ICBCPay.Common;
using System;

namespace telneVan.ICBCPay.Model
{
    public class QrcodePayRequestV2 : AbstractIcbcRequest<QrcodePayResponseV2>
    {
        /// <summary>
        /// ScanPay fills all six properties of this class.
        /// </summary>
        public class QrcodePayRequestV2Biz : BizContent
        {
            /// <summary>
            /// 卡券号
            /// </summary>
            public string qr_code { get; set; }
            /// <summary>
            /// 商户编号
            /// </summary>
            public string mer_id { get; set; }
            /// <summary>
            /// 订单号
            /// </summary>
            public string out_trade_no { get; set; }
            /// <summary>
            /// 交易金额
            /// </summary>
            public string order_amt { get; set; }
            /// <summary>
            /// 交易日期
            /// </summary>
            public string trade_date { get; set; }
            /// <summary>
            /// 交易时间
            /// </summary>
            public string trade_time { get; set; }
        }
        /// <summary>
        /// The lookup is by name string, and Type.GetType returns null here if the name stops
        /// matching, e.g. after a rename or namespace change.
        /// </summary>
        public override Type getResponseClass()
        {
            return Type.GetType("telneVan.ICBCPay.Model.QrcodePayResponseV2");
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
            // Nested types are named with '+'. Because throwOnError is true and case is ignored, a
            // mismatched name throws TypeLoadException instead of returning null.
            return Type.GetType("telneVan.ICBCPay.Model.QrcodePayRequestV2+QrcodePayRequestV2Biz", true, true);
        }
    }
}
