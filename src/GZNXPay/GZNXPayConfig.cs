namespace telneVan.GZNXPay
{
    /// <summary>
    /// 贵州省农信商户扫码支付接口配置
    /// </summary>
    public class GZNXPayConfig
    {
        /// <summary>
        /// Base address with no trailing slash. Every endpoint property appends the same path, so
        /// all four operations post to one URL and msg_code in the head selects the operation.
        /// </summary>
        private string GZNXPayURL { get; }

        /// <summary>
        /// 平台秘钥生成网站：http://rsa.rtbasia.net/
        /// 生成2048位，base64UrlSafe不勾选
        /// </summary>
        public string PlatformSignType { get; } = "rsa";


        /// <summary>
        /// 微信支付宝云闪付接口版本
        /// </summary>
        public string APIVersion { get; } = "3.0.1";

        /// <summary>
        /// 支付超时时间，单位：秒
        /// </summary>
        public int PlatformTimeout { get; }

        /// <summary>
        /// 平台APPID
        /// </summary>
        public string PlatformAPPID { get; }

        /// <summary>
        /// 平台私钥
        /// </summary>
        public string PlatformKey { get; }

        /// <summary>
        /// 商户机构号
        /// </summary>
        public string Organization { get; }

        /// <summary>
        /// 付款码下单支付接口
        /// </summary>
        public string ScanURL => GZNXPayURL + "/agw/mpopenapi";

        /// <summary>
        /// 查询支付订单接口
        /// </summary>
        public string QueryURL => GZNXPayURL + "/agw/mpopenapi";

        /// <summary>
        /// 申请退款接口
        /// </summary>
        public string PayRefundURL => GZNXPayURL + "/agw/mpopenapi";

        /// <summary>
        /// 查询退款结果接口
        /// </summary>
        public string PayQueryRefundURL => GZNXPayURL + "/agw/mpopenapi";

        /// <summary>
        /// platformKey is the Base64 PKCS#8 RSA private key used for signing. platformTimeout is in
        /// seconds, and 0 falls back to the HttpWebRequest default.
        /// </summary>
        public GZNXPayConfig(string platformAPPID, string platformKey, string organization, string gznxPayURL = "https://hyyy.gznxqny.com", int platformTimeout = 5)
        {
            this.PlatformAPPID = platformAPPID;
            this.PlatformKey = platformKey;
            this.Organization = organization;
            this.GZNXPayURL = gznxPayURL;
            this.PlatformTimeout = platformTimeout;
        }
    }
}
