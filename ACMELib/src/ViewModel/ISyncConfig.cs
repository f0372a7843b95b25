namespace ACME.ViewModel
{
    /// <summary>
    /// ViewModel 會發生狀態改變，若此狀態受到目前在用欄位設定值影響
    /// 則此 ViewModel 必須將可能會受影響的欄位設定儲存到目前在用的
    /// 欄位，例如 Channel Link 改變，會影響到 EQ 的連動設定。
    /// 
    /// 這介面提供 ViewModel 實作於內，以方便 MainViewModel 置換這些
    /// 在用欄位的內容值
    /// </summary>
    public interface ISyncConfig
    {
        /// <summary>
        /// Writes the settings this view model depends on into the configuration currently in use
        /// on mainVm.
        /// </summary>
        void SetConfig(MainViewModel mainVm);
        /// <summary>
        /// Resets those settings to defaults sized for channelCount output channels.
        /// </summary>
        void SetConfigDefault(MainViewModel mainVm, uint channelCount);
    }
}
