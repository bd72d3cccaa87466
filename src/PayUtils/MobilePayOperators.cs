using System.ComponentModel;

namespace telneVan.PayUtils
{
    /// <summary>
    /// 代理通道类型
    /// </summary>
    public enum MobilePayOperators
    {
        /// <summary> 富友 </summary>
        [DescriptionAttribute("富友")]
        fuiou = 1001,

        /// <summary> 众码付 </summary>
        [DescriptionAttribute("众码付")]
        zhongmapay = 1002,

        /// <summary> 威付通 </summary>
        [DescriptionAttribute("威付通")]
        swiftpass = 1003,

        /// <summary> 付付 </summary>
        [DescriptionAttribute("付付")]
        ffdzpay = 1004,

        /// <summary> 客无忧 </summary>
        [DescriptionAttribute("客无忧")]
        kwypay = 1005,

        /// <summary> 通联支付 </summary>
        [DescriptionAttribute("通联支付")]
        allinpay = 1006,

        /// <summary> 银联支付 </summary>
        [DescriptionAttribute("银联支付")]
        unionpay = 1007,

        /// <summary> 南京银行 </summary>
        [DescriptionAttribute("南京银行")]
        irichpay = 1008,

        /// <summary> 建设银行 </summary>
        [DescriptionAttribute("建设银行")]
        ccbpay = 1009,

        /// <summary> 贵州农信 </summary>
        [DescriptionAttribute("贵州农信")]
        gznxpay = 1010,

        /// <summary> 工商银行 </summary>
        [DescriptionAttribute("工商银行")]
        icbcpay = 1011,

        /// <summary> 重庆嗨客 </summary>
        [DescriptionAttribute("重庆嗨客")]
        uphicoo = 1012,

        /// <summary> 温州甬台温 </summary>
        [DescriptionAttribute("温州甬台温")]
        hoftwzytw = 1013,
    }
}
