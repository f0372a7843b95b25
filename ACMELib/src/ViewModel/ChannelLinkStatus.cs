using PropertyChanged;

namespace ACME.ViewModel
{
    /// <summary>
    /// 通道关联状态
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class ChannelLinkStatus
    {
        /// <summary>
        /// 已经关联
        /// </summary>
        public bool Linking { get; set; }

        /// <summary>
        /// 关联的组名
        /// </summary>
        public string LinkingGroup { get; set; }
         
        /// <summary>
        /// 激活 手指未离开
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// 受影响的
        /// </summary>
        public bool Affected { get; set; }
    }
}
