namespace telneVan.ICBCPay.Common
{
    /// <summary>
    /// 业务应答基类
    /// </summary>
    public class IcbcResponse
    {
        /// <summary>
        /// 返回码，0为正常
        /// </summary>
        public string return_code { get; set; }

        /// <summary>
        /// 返回信息
        /// </summary>
        public string return_msg { get; set; }
    }
}
