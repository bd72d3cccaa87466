/*
 * Holds the ICBC app id, key pair, bank public key and gateway base address, all set once in the
 * constructor and read-only afterwards. It derives each endpoint address that ICBCPayAPI uses by
 * appending a fixed path to the base address.
 */
namespace telneVan.ICBCPay
{
    public class ICBCPayConfig
    {
        #region 平台相关
        /// <summary>
        /// Kept private, so callers reach the base address only through the four derived URL
        /// properties.
        /// </summary>
        private string ICBCPayURL { get; }

        public int PlatformTimeout { get; }
        #endregion

        #region 商户相关
        public string ICBCAPPID { get; }

        public string UserPrivateKey { get; }

        /// <summary>
        /// ICBCPayAPI never passes this key to the client; it uses only the private key and the
        /// bank's public key.
        /// </summary>
        public string UserPublicKey { get; }

        public string ICBCPublicKey { get; }

        public string Organization { get; }
        #endregion

        #region API地址相关
        /// <summary>
        /// 扫码支付地址
        /// </summary>
        public string ScanURL { get => ICBCPayURL + "/api/qrcode/V2/pay"; }

        /// <summary>
        /// 交易查询
        /// </summary>
        public string QueryURL { get => ICBCPayURL + "/api/qrcode/V2/query"; }

        /// <summary>
        /// 交易退款
        /// </summary>
        public string PayRefundURL { get => ICBCPayURL + "/api/qrcode/V2/reject"; }

        /// <summary>
        /// 退款查询
        /// </summary>
        public string PayQueryRefundURL { get => ICBCPayURL + "/api/qrcode/reject/query/V3"; }
        #endregion

        public string PlatformSignType { get; } = "rsa";

        public string APIVersion { get; } = "1";
        
        /// <summary>
        /// The base address and timeout are optional. The base is joined as-is, so a trailing slash
        /// on it would give a doubled slash in every endpoint address.
        /// </summary>
        public ICBCPayConfig(string icbcAPPID, string userPrivateKey, string userPublicKey, string icbcPublicKey,
            string organization, string icbcPayURL = "https://gw.open.icbc.com.cn", int platformTimeout = 5)
        {
            this.ICBCAPPID = icbcAPPID;
            this.UserPrivateKey = userPrivateKey;
            this.UserPublicKey = userPublicKey;
            this.ICBCPublicKey = icbcPublicKey;
            this.Organization = organization;
            this.ICBCPayURL = icbcPayURL;
            this.PlatformTimeout = platformTimeout;
        }
    }
}
