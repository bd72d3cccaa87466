namespace telneVan.ICBCPay.Common
{
    /// <summary>
    /// 开放平台常量
    /// </summary>
    public class IcbcConstants
    {
        /// <summary>
        /// SHA256withRSA签名
        /// </summary>
        public const string SIGN_TYPE_RSA2 = "RSA2";
    }
}
