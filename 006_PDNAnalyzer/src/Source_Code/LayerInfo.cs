namespace PDNAnalyzer.Source_Code
{
    /// <summary>
    /// 层叠信息
    /// </summary>
    public class LayerInfo
    {
        /// <summary>
        /// 层叠名
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// 层
        /// </summary>
        public PCB.V7_Layer Layer { get; set; }

        /// <summary>
        /// 层的Z轴坐标
        /// </summary>
        public double Z { get; set; }

        /// <summary>
        /// 元件的Z轴坐标
        /// </summary>
        public double Z2D { get; set; }

        /// <summary>
        /// 层的厚度
        /// </summary>
        public double Thickness { get; set; }

        /// <summary>
        /// ODB中名称
        /// </summary>
        public string OdbName { get; set; }

        /// <summary>
        /// 介质常数
        /// </summary>
        public string DielConst { get; set; }
    }
}
