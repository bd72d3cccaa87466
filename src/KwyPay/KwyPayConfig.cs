namespace telneVan.KwyPay
{
    /// <summary>
    /// All values are set once in the constructor and cannot change afterwards. Endpoint URLs are
    /// rebuilt on every read by appending a fixed path to the base address.
    /// </summary>
    public class KwyPayConfig
    {
        #region 本机设置
        /// <summary>
        /// KWY支付通讯HTTP地址
        /// </summary>
        private string KwyPayURL { get; }

        /// <summary>
        /// 连接超时时间(单位:秒)
        /// </summary>
        public int PlatformTimeout { get; }

        #endregion
        #region K公付开通商户的信息
        /// <summary>
        /// 通讯服务商给第三方的墙砖体包名
        /// </summary>
        public string PlatformAPPID { get; }

        /// <summary>
        /// 应用秘钥
        /// </summary>
        public string PlatformKey { get; }

        /// <summary>
        /// 组织机构
        /// </summary>
        public string Organization { get; }
        #endregion

        /// <summary>
        /// 被扫支付URL
        /// </summary>
        public string MicroPayURL { get => KwyPayURL + "/Payapi/Index/microPay"; }

        /// <summary>
        /// 发起K公付-APP支付订单URL
        /// </summary>
        public string WebPayURL { get => KwyPayURL + "/Payapi/Index/Webpay"; }

        /// <summary>
        /// 支付查询URL
        /// </summary>
        public string OrderQueryURL { get => KwyPayURL + "/Payapi/Index/orderQuery"; }

        /// <summary>
        /// 退款接口URL
        /// </summary>
        public string RefundPriceURL { get => KwyPayURL + "/Payapi/Index/refundPrice"; }

        /// <summary>
        /// 退款查询URL
        /// </summary>
        public string RefundOrderQueryURL { get => KwyPayURL + "/Payapi/Index/refundOrderQuery"; }

        /// <summary>
        /// NorvoRio.Net 支付配置构造函数
        /// </summary>
        /// <param name="platformAPPID">通讯服务商给第三方的墙砖体包名</param>
        /// <param name="platformKey">应用秘钥</param>
        /// <param name="organization">组织机构</param>
        /// <param name="kwyPayURL">KWY支付HTTP地址</param>
        /// <param name="platformTimeout">连接超时时间(单位:秒)(0为不设置)</param>
        public KwyPayConfig(string platformAPPID, string platformKey, string organization, string kwyPayURL = "https://apisvbak2.ke51.cn", int platformTimeout = 5)
        {
            PlatformAPPID = platformAPPID;
            PlatformKey = platformKey;
            Organization = organization;

            // kwyPayURL must not end with a slash, or every endpoint URL gets a double slash
            // before /Payapi.
            KwyPayURL = kwyPayURL;
            // The value is in seconds, per the parameter doc, and 0 means no timeout is set.
            PlatformTimeout = platformTimeout;
        }
    }
}
