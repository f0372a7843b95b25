using ACME.Interface;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ACME.ViewModel
{
    /// 輸出聲道sync群組的類別
    public enum GroupType
    {
        /// <summary>
        /// Zero is the default value, so an unset Type reads as NONE.
        /// </summary>
        NONE = 0,   // 非任何群組類別，或未設定群組類別值
        PAIR,       // 成對切換聲道群組類別
        ALL,        // 聲道全連動群組類別
        DELAY,      // 延遲時間:聲道群組類別
        GAIN,       // 增益調整:聲道群組類別
        FILTER,     // 過濾器:聲道群組類別
        EQ,         // 等化器:聲道群組類別
        None = NONE,
        All = ALL,
        Gain = GAIN
    }

    /// <summary>
    /// 同步群組控制者 (ViewModel) 的介面定義
    /// </summary>
    public interface ISyncGroupViewModel
    {
        /// <summary>
        /// 指向父 ViewModel 的物件參考， MainViewModel 為您的目標 ViewModel
        /// </summary>
        MainViewModel parent { get; set; }

        /// <summary>
        /// The group kind of type when meet requirement of output ch sync.
        /// </summary>
        GroupType Type { get; set; }
        /// <summary>
        /// 分組數量
        /// </summary>
        int GroupCount { get; set; }

        /// <summary>
        /// 目前系統在群組設定時，預設的設定值。
        /// 每筆設定資料以uint array表示，元素其順序依序說明如下：
        ///     [0] : 群組ID
        ///     [1+] :組合內使用的 Output Channel
        /// </summary>
        List<uint[]> DefaultGroupSetting { get; set; }

        /// <summary>
        /// 是否已被設定成無作用, 被設定成 true 時， 此群組的『聲道同步設定』UI 物件將被禁用； 反之為正常啟用
        /// </summary>
        bool Disabled { get; set; }

        /// <summary>
        /// 指示此群組的『聲道同步設定』目前為『生效』，反之，不生效
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// 是否自動生效
        /// </summary>
        bool AutoActive { get; set; }

        /// <summary>
        /// 指示此群組的同步設定目前為『掛起』暫停同步動作，須等到 Resume() 方法被喚起才會恢復同步功能。
        /// </summary>
        bool IsSuspend { get; set; }

        /// <summary>
        /// 指示在這次的同步設定中，是否開啟『自動關聯』在其他群組。
        /// </summary>
        bool RelatePolicy { get; set; }

        /// <summary>
        /// 掛起時，這設定用於指示被掛起的設定群是否須保存初始原本狀態以便日後復原 (true)，
        /// 或是持續跟隨最新的同步設定狀態 (false)
        /// </summary>
        bool RelateKeepDiff { get; set; }

        /// <summary>
        /// 是否支援關聯
        /// </summary>
        bool SupportRelate { get; set; }

        /// <summary>
        /// 是否允許被安裝於增益群組中？
        /// </summary>
        bool IncludeGain { get; set; }

        /// <summary>
        /// 是否允許被安裝於過濾器群組中？
        /// </summary>
        bool IncludeFilter { get; set; }

        /// <summary>
        /// 是否允許被安裝於等化器群組中？
        /// </summary>
        bool IncludeEQ { get; set; }

        /// <summary>
        /// 是否允許被安裝於延遲群組中？
        /// </summary>
        bool IncludeDelay { get; set; }

        /// <summary>
        /// 是否支援增益UI功能 ?
        /// </summary>
        bool SupportGain { get; set; }

        /// <summary>
        /// 是否支援過濾器UI功能 ?
        /// </summary>
        bool SupportFilter { get; set; }

        /// <summary>
        /// 是否支援等化器UI功能 ?
        /// </summary>
        bool SupportEQ { get; set; }

        /// <summary>
        /// 是否支援設定UI功能相關
        /// </summary>
        bool SupportUIConfig { get; set; }

        /// <summary>
        /// Output channels not yet placed in any group; Defines holds the groups themselves.
        /// </summary>
        ObservableCollection<OutputChannelItem> UnDefines { get; set; }
        ObservableCollection<OutputChannelSyncGroup> Defines { get; set; }
        /// <summary>
        /// setDefault chooses whether DefaultGroupSetting is applied; createUndefineItem chooses
        /// whether the unassigned channel items are rebuilt.
        /// </summary>
        void Setup(bool setDefault, bool createUndefineItem);
        void SetDefault();
        void SetEmpty();
        void ClearDefine();
        /// <summary>
        /// While suspended, sync stays paused until Resume is called; stopNotAutoActive limits the
        /// stop to groups that are not AutoActive.
        /// </summary>
        void Suspend(bool stopNotAutoActive);
        /// <summary>
        /// refreshSaveOriginValue controls whether the saved original state is refreshed on resume,
        /// which matters when RelateKeepDiff kept it.
        /// </summary>
        void Resume(bool refreshSaveOriginValue);
        /// <summary>
        /// groupKey names the target group among Defines; chNo is the output channel number, as in
        /// DefaultGroupSetting entries.
        /// </summary>
        void SetChToGroup(uint chNo, string groupKey);
        void InsertIntoUndefine(OutputChannelItem item);
        /// <summary>
        /// Syncing needs device data, so call this after Setup has built the groups.
        /// </summary>
        void StartSync(IDeviceData deviceData);
        void SetupChannelSyncStatus(IDeviceData deviceData);

        /// <summary>
        /// Delegate this ViewModel's instance data into the parameter ViewModel.
        /// The implement need to delegate self parameters into the parameter
        /// object.
        /// </summary>
        /// <param name="model"></param>
        void CloneTo(ISyncGroupViewModel model);
    }
}
