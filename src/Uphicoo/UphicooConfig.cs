namespace telneVan.Uphicoo
{
    /// <summary>
    /// 优合合聚平台支付服务配置
    /// </summary>
    public class UphicooConfig
    {
        /// <summary>
        /// 优合合聚平台API地址
        /// </summary>
        public string UphicooURL { get; }
        /// <summary>
        ///  获取或设置请求平台 服务接口的超时时间（单位秒，默认为：5 ）
        /// </summary>
        public int PlatformTimeout { get; }
        /// <summary>
        /// 优合合聚平台应用唯一ID
        /// </summary>
        public string PlatformAPPID { get;  }

        /// <summary>
        /// 优合合聚平台签名方式
        /// </summary>
        public string PlatformSignType { get;}
        /// <summary>
        /// 优合合聚平台应用对应APIKEY
        /// </summary>
        public string PlatformKey { get;  }
      

        /// <summary>
        /// 应用所在公司商编
        /// </summary>
        public string Organization { get; }
       

        /// <summary>
        /// 条码支付接口地址
        /// </summary>
        public string BarcodeUphicooURL
        {
            get { return UphicooURL + "/v2/pay/barcode"; }
        }

        /// <summary>
        /// 订单查询接口接口地址
        /// </summary>
        public string QueryUphicooURL
        {
            get { return UphicooURL + "/v2/order/query"; }
        }

        /// <summary>
        /// 退款接口接口地址
        /// </summary>
        public string RefundUphicooURL
        {
            get { return UphicooURL + "/v2/order/refund"; }
        }

        /// <summary>
        /// 退款查询接口地址
        /// </summary>
        public string RefundqueryPriceURL
        {
            get { return UphicooURL + "/v2/order/refundquery"; }
        }

        /// <summary>
        /// 优合合聚平台支付服务配置
        /// </summary>
        /// <param name="platformAPPID">优合合聚平台应用唯一ID</param>
        /// <param name="platformKey">优合合聚平台应用对应APIKEY</param>
        /// <param name="organization">应用所在公司商编</param>
        /// <param name="uphicooURL">优合合聚平台API地址</param>
        /// <param name="platformTimeout">获取或设置请求平台 服务接口的超时时间（单位秒，默认为：5 ）</param>
        public UphicooConfig(string platformAPPID, string platformKey, string organization,  string uphicooURL = "https://openapi.uphicoo.com",  int platformTimeout = 5)
        {
            // PlatformSignType is never set in this constructor, so it stays null. The signing
            // code always uses MD5 regardless of this property.
            PlatformAPPID = platformAPPID;
            PlatformKey = platformKey;          
            Organization = organization;
          
            UphicooURL = uphicooURL;
            // The timeout is in seconds, with a default of 5, and is passed as is to the direct
            // HTTP post.
            PlatformTimeout = platformTimeout;
        }
    }
}
