namespace telneVan.ICBCPay.Common
{
    /// <summary>
    /// 业务参数基类，序列化为JSON后作为biz_content上送
    /// </summary>
    public class BizContent
    {
    }
}
