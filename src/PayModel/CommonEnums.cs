namespace telneVan.PayModel
{
    /// <summary>
    /// 公共枚举
    /// </summary>
    public class CommonEnums
    {
        /// <summary>
        /// 交易返回码(result_code)
        /// </summary>
        public enum PayCodeEnums
        {
            /// <summary> 交易成功 </summary>
            SUCCESS = 100,

            /// <summary> 正在支付 </summary>
            ORDERING = 101,

            /// <summary> 门店未配置商户号 </summary>
            CONFIGERROR = 201,

            /// <summary> 交易失败 </summary>
            ERROR = 305,

            /// <summary> 接口调用异常 </summary>
            EXCEPTION = 999,
        }
    }
}
