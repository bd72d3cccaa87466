namespace telneVan.CCBPay.Model
{
    /// <summary>
    /// 支付宝商品明细详情
    /// </summary>
    public class GoodsDetailAlipayModel
    {
        /// <summary>
        /// 商品编号
        /// </summary>
        public string goods_id { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string goods_name { get; set; }

        /// <summary>
        /// 商品数量,整数
        /// </summary>
        public decimal quantity { get; set; }

        /// <summary>
        /// 商品单价，精确到小数点后2位
        /// </summary>
        public decimal price { get; set; }

        /// <summary>
        /// 商品类目
        /// </summary>
        public string goods_category { get; set; } = "";

        /// <summary>
        /// 商品类目树
        /// </summary>
        public string categories_tree { get; set; } = "";

        /// <summary>
        /// 商品描述信息
        /// </summary>
        public string body { get; set; } = "";

        /// <summary>
        /// 商品的展示地址
        /// </summary>
        public string show_url { get; set; } = "";
    }
}
