namespace telneVan.PayUtils.MobilePayConfig
{
    /// <summary>
    /// 支付商户信息
    /// </summary>
    public class PayMerchant
    {
        /// <summary>
        /// 商户号
        /// </summary>
        public string MerchantCode { get; set; }

        /// <summary>
        /// 商户秘钥
        /// </summary>
        public string MerchantKey { get; set; }

        /// <summary>
        /// 商户终端号
        /// </summary>
        public string MerchantPosCode { get; set; }

        /// <summary>
        /// 商户门店号
        /// </summary>
        public string MerchantShopCode { get; set; }

        /// <summary>
        /// 商户应用ID
        /// </summary>
        public string MerchantAPPID { get; set; }

        /// <summary>
        /// 商户代理服务(MobilePayProxy)地址
        /// </summary>
        public string MobilePayProxyURL { get; set; }
    }
}
