/*
 * Describes the JSON reply of the payment and payment-query calls for Json.NET. The reply has an
 * AgwHead envelope holding the response code and signature, and an AgwBody holding the order
 * result with a nested pay_info block.
 */
namespace telneVan.GZNXPay.Model
{
    public class GZNXPayResultModel
    {
        /// <summary>
        /// The property names match the reply's top-level AgwHead and AgwBody keys.
        /// </summary>
        public Agwhead AgwHead { get; set; }

        public Agwbody AgwBody { get; set; }

    }
    /// <summary>
    /// resp_code and resp_msg here sit apart from result_code and result_msg in the body, so a
    /// reply carries two code pairs to check.
    /// </summary>
    public class Agwhead
    {
        public string seq_no { get; set; }
        public string resp_time { get; set; }
        public string msg_code { get; set; }
        public string signature { get; set; }
        public string resp_code { get; set; }
        public string resp_msg { get; set; }
    }

    /// <summary>
    /// Amount fields are ints, so an amount missing from the reply reads as 0, not null.
    /// </summary>
    public class Agwbody
    {
        /// <summary>
        /// 支付信息
        /// </summary>
        public Pay_Info pay_info { get; set; }


        public string add_data { get; set; }
        public string remark { get; set; }
        public string order_time { get; set; }
        public string termcode { get; set; }

        /// <summary>
        /// 处理结果信息
        /// </summary>
        public string result_msg { get; set; }
        public int no_discount_amt { get; set; }
        /// <summary>
        /// total_amt is an int, like the cents value that ScanPay sends as total_amt.
        /// </summary>
        public int total_amt { get; set; }
        public string order_status { get; set; }
        public string mercode { get; set; }
        public string pay_status { get; set; }
        public string main_order_no { get; set; }
        public string ext_order_no { get; set; }

        /// <summary>
        /// 处理结果码
        /// </summary>
        public string result_code { get; set; }
        public string qrcode_token { get; set; }
        public string mername { get; set; }
    }

    /// <summary>
    /// pay_amt is a string, while fee, discount_amt and jf_amt are ints, so a missing pay_amt is
    /// null but a missing fee is 0.
    /// </summary>
    public class Pay_Info
    {
        /// <summary>
        /// 交易日期
        /// </summary>
        public string trans_date { get; set; }

        /// <summary>
        /// 交易金额
        /// </summary>
        public string pay_amt { get; set; }

        /// <summary>
        /// 交易号
        /// </summary>
        public string pay_no { get; set; }
        public int fee { get; set; }

        /// <summary>
        /// 交易类型
        /// </summary>
        public string pay_type { get; set; }

        /// <summary>
        /// 渠道订单号
        /// </summary>
        public string channel_order_no { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public int discount_amt { get; set; }

        /// <summary>
        /// 积分抵扣金额
        /// </summary>
        public int jf_amt { get; set; }

        /// <summary>
        /// 支付时间
        /// </summary>
        public string pay_time { get; set; }

    }
}
