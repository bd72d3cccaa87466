namespace telneVan.PayModel
{
    /// <summary>
    /// 交易返回码(result_code)
    /// </summary>
    public enum EnumResultCode
    {
        /// <summary> 交易成功 </summary>
        CODE_SUCCESS = 100,

        /// <summary> 交易结果未确定，需再次查询 </summary>
        CODE_NOTSURE = 101,

        /// <summary> 订单待支付 </summary>
        CODE_AWAIT_PAY = 102,

        /// <summary> 交易请求参数缺失/门店未配置商户号 </summary>
        CODE_PARAM_PRESENT_ERROR = 201,

        /// <summary> 订单已关闭 </summary>
        CODE_CLOSED_PAY_ORDER = 301,

        /// <summary> 订单已撤销 </summary>
        CODE_REVOKED_PAY_ORDER = 302,

        /// <summary> 交易单号错误 </summary>
        CODE_TRADENO_ERROR = 303,

        /// <summary> 交易失败 </summary>
        CODE_REFUNID_ERROR = 305,

        /// <summary> 接口调用失败 </summary>
        CODE_FAIL = 999,
    }
}
