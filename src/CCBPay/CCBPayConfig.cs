/*
 * Holds the gateway base addresses, platform credentials, branch code and timeout, all fixed at
 * construction. The two base URLs stay private and are reached only through endpoint properties
 * that append fixed paths.
 */
namespace telneVan.CCBPay
{
    public class CCBPayConfig
    {
        #region 基本参数
        private string CCBPayURL { get; }

        private string CCBRefundURL { get; }

        /// <summary>
        /// 平台请求超时时间
        /// </summary>
        public int PlatformTimeout { get; }

        /// <summary>
        /// 平台应用标识
        /// </summary>
        public string PlatformAPPID { get; }

        /// <summary>
        /// 平台应用私钥
        /// </summary>
        public string PlatformKey { get; }

        /// <summary>
        /// 上送的分行和支行代码
        /// </summary>
        public string Organization { get; }

        #endregion

        /// <summary>
        /// Scan and query share one endpoint; CCBPayAPI tells them apart by TXCODE PAY100 or
        /// PAY101.
        /// </summary>
        public string ScanURL => CCBPayURL + "/CCBIS/B2CMainPlat_00_ENPAY";

        public string QueryURL => CCBPayURL + "/CCBIS/B2CMainPlat_00_ENPAY";

        /// <summary>
        /// Refund and refund query likewise share one path.
        /// </summary>
        public string PayRefundURL => CCBRefundURL + "/CCBWeb/refund.jsp";

        public string PayQueryRefundURL => CCBRefundURL + "/CCBWeb/refund.jsp";

        /// <summary>
        /// Base URLs are joined directly to paths that start with '/', so they should not end with
        /// '/'.
        /// </summary>
        public CCBPayConfig(string platformAPPID, string platformKey, string organization,
            string ccbPayURL = "https://ibsbjstar.ccb.com.cn", string ccbRefundURL = "http://203.0.113.10:13080", int platformTimeout = 5)
        {
            PlatformAPPID = platformAPPID;
            PlatformKey = platformKey;
            Organization = organization;

            CCBPayURL = ccbPayURL;
            CCBRefundURL = ccbRefundURL;

            // Passed unchanged to ESHttpClient on direct posts.
            PlatformTimeout = platformTimeout;
        }
    }
}
