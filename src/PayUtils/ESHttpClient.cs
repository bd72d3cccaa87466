/*
 * Sends data by HTTP POST and classifies send errors. The plain overload hands everything to
 * GZNXPay.GZNXPayAPI.HttpUrlPost, and the encoding overload first rewrites each form value and
 * then calls it. IsSendFailure tells callers whether an exception leaves the outcome unknown.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;

namespace telneVan.PayUtils
{
    /// <summary>
    /// Http(Post)方式发送交易数据，发送由GZNXPayAPI.HttpUrlPost完成
    /// </summary>
    public class ESHttpClient
    {
        /// <summary>
        /// Http(Post)方式发送交易数据至指定URL
        /// </summary>
        /// <param name="postData">交易数据</param>
        /// <param name="requestUrl">发送URL</param>
        /// <param name="contentType">内容类型</param>
        /// <param name="timeout">超时时间(单位:秒，0为不设置)</param>
        /// <returns>返回URL的响应数据；失败时抛出异常</returns>
        public static string HttpUrlPost(string postData, string requestUrl, string contentType, int timeout)
        {
            return GZNXPay.GZNXPayAPI.HttpUrlPost(postData, requestUrl, contentType, timeout);
        }

        /// <summary>
        /// Http(Post)方式发送表单数据至指定URL
        /// </summary>
        /// <param name="postData">表单数据(k=v&amp;k=v)</param>
        /// <param name="requestUrl">发送URL</param>
        /// <param name="contentType">内容类型</param>
        /// <param name="timeout">超时时间(单位:秒，0为不设置)</param>
        /// <param name="encoding">表单值URL编码所用的字符集</param>
        /// <param name="urlEncode">是否对表单值进行URL编码；调用方已编码时传false</param>
        public static string HttpUrlPost(string postData, string requestUrl, string contentType, int timeout, Encoding encoding, bool urlEncode)
        {
            if (urlEncode)
            {
                // Each '&'-separated pair is split at its first '=' and only the value is encoded,
                // e.g. with UTF-8 "a=1 2&b=x=y&c" becomes "a=1+2&b=x%3dy&c"; a pair without '='
                // passes unchanged.
                postData = string.Join("&", postData.Split('&').Select(pair =>
                {
                    int i = pair.IndexOf('=');
                    return i < 0 ? pair : pair.Substring(0, i + 1) + HttpUtility.UrlEncode(pair.Substring(i + 1), encoding);
                }));
            }
            return HttpUrlPost(postData, requestUrl, contentType, timeout);
        }

        /// <summary>
        /// 发送失败或超时(直连的WebException，经代理的HttpRequestException或取消)：对方可能已受理，结果未确定
        /// </summary>
        public static bool IsSendFailure(Exception ex)
        {
            // These three types cover a failed direct send, a failed proxy call through
            // HttpClient, and a cancellation or timeout.
            return ex is WebException || ex is HttpRequestException || ex is OperationCanceledException;
        }
    }
}
