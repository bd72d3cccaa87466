namespace telneVan.UnionPay
{
    /// <summary>
    /// 银联扫码支付配置。所有交易都发送到同一网关地址，由报文中的service区分接口
    /// </summary>
    public class UnionPayConfig
    {
        /// <summary>
        /// 银联支付通讯HTTP地址
        /// </summary>
        private string UnionPayURL { get; }

        /// <summary>
        /// 连接超时时间(单位:秒)
        /// </summary>
        public int PlatformTimeout { get; }

        /// <summary>
        /// 平台应用ID
        /// </summary>
        public string PlatformAPPID { get; }

        /// <summary>
        /// 平台MD5签名秘钥
        /// </summary>
        public string PlatformKey { get; }

        /// <summary>
        /// 签名机构号(sign_agentno)
        /// </summary>
        public string Organization { get; }

        /// <summary>
        /// 网关URL
        /// </summary>
        public string GatewayURL { get => UnionPayURL + "/pay/gateway"; }

        /// <param name="platformAPPID">平台应用ID</param>
        /// <param name="platformKey">平台MD5签名秘钥</param>
        /// <param name="organization">签名机构号</param>
        /// <param name="unionPayURL">银联支付HTTP地址</param>
        /// <param name="platformTimeout">连接超时时间(单位:秒)(0为不设置)</param>
        public UnionPayConfig(string platformAPPID, string platformKey, string organization, string unionPayURL = "https://qra.95516.com", int platformTimeout = 5)
        {
            PlatformAPPID = platformAPPID;
            PlatformKey = platformKey;
            Organization = organization;
            UnionPayURL = unionPayURL;
            PlatformTimeout = platformTimeout;
        }
    }
}
