/*
 * Base for open-platform requests. An instance carries the service URL, the proxy URL and the
 * business content, and each subclass names the runtime types used to serialize that content and
 * to read the reply. DefaultIcbcClient reads all three values through the getters. So
 * setServiceUrl and setBizContent must be called before a request is sent, and setProxyServiceUrl
 * too for executeProxy; an unset value stays null.
 */
using System;

namespace telneVan.ICBCPay.Common
{
    /// <summary>
    /// 开放平台请求基类
    /// </summary>
    /// <typeparam name="T">应答类型</typeparam>
    public abstract class AbstractIcbcRequest<T> where T : IcbcResponse
    {
        private string serviceUrl;
        private string proxyServiceUrl;
        private BizContent bizContent;

        public void setServiceUrl(string serviceUrl) { this.serviceUrl = serviceUrl; }

        public string getServiceUrl() { return serviceUrl; }

        public void setProxyServiceUrl(string proxyServiceUrl) { this.proxyServiceUrl = proxyServiceUrl; }

        public string getProxyServiceUrl() { return proxyServiceUrl; }

        public void setBizContent(BizContent bizContent) { this.bizContent = bizContent; }

        public BizContent getBizContent() { return bizContent; }

        /// <summary>
        /// 应答类型
        /// </summary>
        public abstract Type getResponseClass();

        /// <summary>
        /// 业务参数是否加密
        /// </summary>
        public abstract bool isNeedEncrypt();

        /// <summary>
        /// 请求方式
        /// </summary>
        public abstract string getMethod();

        /// <summary>
        /// 业务参数类型
        /// </summary>
        public abstract Type getBizContentClass();
    }
}
