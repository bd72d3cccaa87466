using System.Collections.Generic;

namespace telneVan.PayModel
{
    /// <summary>
    /// Every field is a string or a list of strings, so numeric values such as the score balance
    /// arrive as text and the caller must parse them.
    /// </summary>
    public class PayResultModel
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string result_code { get; set; }

        /// <summary>
        /// 交易流水号
        /// </summary>
        public string trade_no { get; set; }

        /// <summary>
        /// 账户序号/卡片ID
        /// </summary>
        public string trade_num { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string result_desc { get; set; }

        /// <summary>
        /// 积分余额
        /// </summary>
        public string trade_score { get; set; }

        /// <summary>
        /// 返回数据集
        /// </summary>
        public List<string> result_data { get; set; }
    }
}
