namespace ACME.ViewModel
{
    /// <summary>
    /// 通道信息
    /// </summary>
    public class OutputChannelItem
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 详细描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 通道序号
        /// </summary>
        public uint ChNo { get; set; }

        /// <summary>
        /// 所属组(2Hz-L2 8Hz-R1 等)
        /// </summary>
        public string BelongGroup { get; set; }

    }
}
