/*
 * Fills the sync-group view models on a MainViewModel with per-product settings and default
 * channel groupings. The abstract base holds static tables of groupings, where each uint array
 * lists the 0-based channel indices of one group. Each ISyncConfig class works in two steps.
 * SetConfig writes feature flags, counts and UI options. SetConfigDefault then picks a table or
 * builds pairs from the channel count and calls Setup on each group definition. SetConfigDefault
 * reads UIType and UseOutputTypeMatchPolicy back from the view models, so its choices depend on
 * what SetConfig of the same class left there.
 */
using ACME.Data;
using ACME.Interface;
using ACME.ViewModel;
using System.Collections.Generic;

namespace ACME
{
    /// <summary>
    /// Every concrete class below implements ISyncConfig directly rather than deriving from this
    /// base. They reach these tables through the class name.
    /// </summary>
    public abstract class SyncConfigBase : ISyncConfig
    {
        /// <summary>
        /// A list with no groups at all.
        /// </summary>
        public static List<uint[]> unset = new List<uint[]>();

        /// <summary>
        /// Two groups covering indices 0 to 5, four channels then two. Each class picks it when
        /// channelCount is below 8.
        /// </summary>
        public static List<uint[]> g2_lt8 = new List<uint[]> 
        {
            { new uint[] { 0, 1, 2, 3 } },
            { new uint[] { 4, 5 } }
        };

        /// <summary>
        /// Two groups covering all 8 indices, six then two. It is chosen only for exactly 8
        /// channels with UIType 0.
        /// </summary>
        public static List<uint[]> g2_eq8 = new List<uint[]>
        {
            { new uint[] { 0, 1, 2, 3, 4, 5 } },
            { new uint[] { 6, 7 } }
        };

        /// <summary>
        /// Three groups over indices 0 to 7, split four, two and two.
        /// </summary>
        public static List<uint[]> g3_eq8 = new List<uint[]>
        {
            { new uint[] { 0, 1, 2, 3} },
            { new uint[] { 4, 5 } },
            { new uint[] { 6, 7 } }
        };

        /// <summary>
        /// Four slots over indices 0 to 7. The third slot is empty, so channels 6 and 7 sit in the
        /// fourth group. It is chosen for 8 channels with a non-zero UIType, and in most classes
        /// also for more than 8 channels.
        /// </summary>
        public static List<uint[]> g4_eq8 = new List<uint[]>
        {
            { new uint[] { 0, 1, 2, 3} },
            { new uint[] { 4, 5 } },
            { new uint[] { }},
            { new uint[] { 6, 7 } }
        };

        /// <summary>
        /// Four groups over indices 0 to 9, split four, two, two and two.
        /// </summary>
        public static List<uint[]> g4_gt8 = new List<uint[]>
        {
            { new uint[] { 0, 1, 2, 3 } },
            { new uint[] { 4, 5 } },
            { new uint[] { 6, 7 } },
            { new uint[] { 8, 9 } }
        };

        /// <summary>
        /// Three groups over indices 0 to 11, split six, four and two.
        /// </summary>
        public static List<uint[]> g6_gt8_ac = new List<uint[]>
        {
            { new uint[] { 0, 1, 2, 3, 4, 5 } },
            { new uint[] { 6, 7, 8, 9 } },
            { new uint[] { 10, 11 } }
        };

        /// <summary>
        /// Six consecutive pairs over indices 0 to 11. SyncConfig_default_12 picks it for more than
        /// 8 channels when UIType is non-zero.
        /// </summary>
        public static List<uint[]> g6_gt8 = new List<uint[]>
        {
            { new uint[] { 0, 1} },
            { new uint[] { 2, 3} },
            { new uint[] { 4, 5} },
            { new uint[] { 6, 7} },
            { new uint[] { 8, 9} },
            { new uint[] { 10, 11} }
        };

        /// <summary>
        /// Nine consecutive pairs over indices 0 to 17. This is the same layout that the 18-channel
        /// classes build in a loop when channelCount is 18.
        /// </summary>
        public static List<uint[]> g9_18 = new List<uint[]>
        {
            { new uint[] { 0, 1} },
            { new uint[] { 2, 3} },
            { new uint[] { 4, 5} },
            { new uint[] { 6, 7} },
            { new uint[] { 8, 9} },
            { new uint[] { 10, 11} },
            { new uint[] { 12, 13} },
            { new uint[] { 14, 15} },
            { new uint[] { 16, 17} },
        };



        public abstract void SetConfig(MainViewModel mainVm);

        /// <summary>
        /// In the implementations below, channelCount decides the sync group count and its table,
        /// the pair group count and, in some classes, the delay group count.
        /// </summary>
        public abstract void SetConfigDefault(MainViewModel mainVm, uint channelCount);
    }

    /// <summary>
    /// 设置同步模块参数：各产品默认配置
    /// </summary>
    public class SyncConfig_default : ISyncConfig
    {

        /// <summary>
        /// Sets UIType to 1, so SetConfigDefault takes its non-zero UIType branches. It sets
        /// UseOutputTypeMatchPolicy to false, so pair groups are built from the channel count. The
        /// delay view model is left as it was.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {
            //1.相关功能UI设置
            //同组联动功能
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 4;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            // The chained assignment evaluates from right to left and gives each of the four
            // properties the value true.
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            //多组联动
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //增益联动 不支持此功能
            mainVm.SyncGainGroupVM.AutoActive = false;
            // Only AutoActive and the relate flags are set here. The gain group count is fixed
            // later, in SetConfigDefault.
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = false;
          
            //同组联动
            mainVm.ShowSyncGroupSelectButton = false;
            // This UI count is 0 even though the sync group view model was given 4 groups just
            // above.
            mainVm.UIGroupCount = 0;

        }

        /// <summary>
        /// With UIType 1 from SetConfig, 6 channels give 2 groups from g2_lt8, while 8 or 16
        /// channels give 4 groups from g4_eq8. After the sync groups, it sets up the pair, delay
        /// and gain group definitions in that order.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            //通道数为8的情况
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            // channelCount is unsigned, so this branch also covers 0.
            if (channelCount < 8)
            {
                allSyncGroupDefine.GroupCount = 2;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {

                // UIType comes from whatever SetConfig, or later code, left on the view model. It
                // is not recomputed here.
                if (allSyncGroupDefine.UIType == 0)
                {
                    allSyncGroupDefine.GroupCount = 2;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    allSyncGroupDefine.GroupCount = 4;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }             
            }
            else if(allSyncGroupDefine.UIType == 0)
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;

            }
            else
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }    

            // Called after GroupCount and DefaultGroupSetting are assigned, so Setup runs with the
            // values just chosen.
            allSyncGroupDefine.Setup(true, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            // SetConfig of this class sets the flag to false, so normally the else branch runs.
            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
            {
                pairSyncGroupDefine.GroupCount = 0;
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                // The cast to int happens before the division, which is integer division. For
                // example, 8 gives 4 pairs and 9 also gives 4, because the odd last channel is
                // dropped.
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }

            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // No GroupCount is assigned here, so Setup uses whatever delay count the view model
            // already holds.
            delaySyncGroupDefine.Setup(false, true);

            //增益联动
            GainSyncGroupDefine gainSyncGroupDefine = mainVm.SyncGainGroupVM;
            // Exactly one gain group, whatever the channel count.
            gainSyncGroupDefine.GroupCount = 1;
            gainSyncGroupDefine.Setup(false, true);
        }

    }

    /// <summary>
    /// 设置同步模块参数：各产品默认配置
    /// 支持12路和出口分组的用这个。
    /// 防止后续有12路设备，且支持出口分组的情况要做12路通道的适配能力。
    /// 增益，eq,滤波联动。不包含延时
    /// </summary>
    public class SyncConfig_default_12 : ISyncConfig
    {

        /// <summary>
        /// Turns on AutoActive and RelatePolicy for the sync group and sets up 6 groups, with the
        /// group select button shown for 6 UI groups. It also configures the delay view model, but
        /// it does not touch the gain view model.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {
            //1.相关功能UI设置
            //同组联动的组设置
            mainVm.SyncGroupVM.AutoActive = true;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 6;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //同步相关UI设置
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 6;

            //联动设置
            mainVm.SyncDelayGroupVM.AutoActive = false;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
        }

        /// <summary>
        /// With UIType 1 from SetConfig, 6 channels give g2_lt8 with 2 groups, 8 channels give
        /// g4_eq8 with 4 groups, and 12 channels give g6_gt8 with 6 pairs.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            //通道数为8的情况
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            if (channelCount < 8)
            {
                allSyncGroupDefine.GroupCount = 2;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {

                if (allSyncGroupDefine.UIType == 0)
                {
                    allSyncGroupDefine.GroupCount = 2;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    allSyncGroupDefine.GroupCount = 4;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else if (allSyncGroupDefine.UIType == 0)
            {
                allSyncGroupDefine.GroupCount = 6;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;

            }
            else
            {
                // For 12 channels this gives six pairs: {0,1}, {2,3} and so on up to {10,11}.
                allSyncGroupDefine.GroupCount = 6;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g6_gt8;
            }

            // Passes false, true here, while SyncConfig_default passes true, true for the same
            // view model.
            allSyncGroupDefine.Setup(false, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
            {
                pairSyncGroupDefine.GroupCount = 0;
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                // For 12 channels this gives 6 pairs. An odd count drops its last channel.
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }


            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // The threshold is at most 8 channels. For example, 0 or 8 channels give 4 delay
            // groups, and 9 or 12 give 6.
            delaySyncGroupDefine.GroupCount = channelCount <= 8 ? 4 : 6;
            delaySyncGroupDefine.Setup(false, true);
        }

    }

    /// <summary>
    /// 设置同步模块参数：各产品默认配置
    /// 支持18路和出口分组的用这个。
    /// 防止后续有18路设备，且支持出口分组的情况要做18路通道的适配能力。
    /// 增益，eq,滤波联动。不包含延时
    /// </summary>
    public class SyncConfig_default_18 : ISyncConfig
    {

        /// <summary>
        /// The sync group count of 9 set here is overwritten in SetConfigDefault by half the
        /// channel count. The delay view model is set to AutoActive here.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {
            //1.相关功能UI设置
            //同组联动的组设置
            mainVm.SyncGroupVM.AutoActive = true;
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 9;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = false;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //同步相关UI设置
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 9;

            //联动设置
            mainVm.SyncDelayGroupVM.AutoActive = true;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;
        }

        /// <summary>
        /// Unlike the table-based classes, it builds consecutive pairs from the channel count. For
        /// 18 channels the sync groups, pair groups and delay groups each get 9.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            // Starts from a new empty list on every call rather than from a static table, so
            // earlier calls leave no pairs behind in it.
            allSyncGroupDefine.DefaultGroupSetting = new List<uint[]>();
            // For example, 18 gives 9 and 17 gives 8. A value above int.MaxValue becomes negative
            // after the unchecked cast, and then the loop below adds nothing.
            allSyncGroupDefine.GroupCount = (int)channelCount / 2;
            // Comparing uint i with the int GroupCount widens both to long, so i runs from 0 up to
            // GroupCount - 1.
            for(uint i = 0;i < allSyncGroupDefine.GroupCount;i++)
            {
                // Group i holds channels 2i and 2i+1. For example, i = 8 gives {16, 17}.
                allSyncGroupDefine.DefaultGroupSetting.Add(new uint[2] { i*2, i*2 + 1 });
            }

            allSyncGroupDefine.Setup(false, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
            {
                pairSyncGroupDefine.GroupCount = 0;
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }

            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // The delay groups use the same halving as the sync groups. For example, 18 channels
            // give 9 delay groups.
            delaySyncGroupDefine.GroupCount = (int)channelCount / 2;
            delaySyncGroupDefine.Setup(false, true);
        }

    }

    /// <summary>
    /// 感觉这样配合比较顺畅
    /// </summary>
    public class SyncConfig_jalbelor : ISyncConfig
    {

        /// <summary>
        /// Sets UIType 0 with 2 sync groups. It leaves gain out of both the sync and pair groups,
        /// and turns on UseOutputTypeMatchPolicy for pairs. It activates a single gain group that
        /// includes delay and a single delay group. SetConfigDefault relies on the UIType and
        /// pair-policy values set here.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {


            //1.相关功能UI设置
            //同组联动的组设置
            mainVm.SyncGroupVM.UIType = 0;
            mainVm.SyncGroupVM.GroupCount = 2;
            mainVm.SyncGroupVM.SupportRelate = false;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = true;
            mainVm.SyncGroupVM.SupportGain = false;
            mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = true;
            mainVm.SyncGroupVM.IncludeGain = false;
            mainVm.SyncGroupVM.IncludeDelay = false;

            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = false;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = true;
            mainVm.SyncPairGroupVM.SupportGain = false;
            mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = true;
            mainVm.SyncPairGroupVM.IncludeGain = false;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            mainVm.SyncGainGroupVM.AutoActive = true;
            mainVm.SyncGainGroupVM.GroupCount = 1;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;
            mainVm.SyncGainGroupVM.IncludeDelay = true;  //该固件中，增益组联动中包含了延时

            //同步相关UI设置
            mainVm.ShowSyncGroupSelectButton = true;
            mainVm.UIGroupCount = 1;

            //联动设置
            mainVm.SyncDelayGroupVM.AutoActive = true;
            mainVm.SyncDelayGroupVM.GroupCount = 1;
            mainVm.SyncDelayGroupVM.SupportRelate = true;
            mainVm.SyncDelayGroupVM.RelatePolicy = true;


        }

        /// <summary>
        /// With UIType 0 from SetConfig, 6 channels give g2_lt8, 8 channels give g2_eq8 with two
        /// groups of six and two, and 12 channels give g4_eq8 with 4 groups. It finishes by
        /// clearing every output channel's link state.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            //通道数为8的情况
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            if (channelCount < 8)
            {
                allSyncGroupDefine.GroupCount = 2;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {

                if (allSyncGroupDefine.UIType == 0)
                {
                    allSyncGroupDefine.GroupCount = 2;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    allSyncGroupDefine.GroupCount = 4;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else if (allSyncGroupDefine.UIType == 0)
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;

            }
            else
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }

            // Runs after the branch above has set GroupCount and DefaultGroupSetting.
            allSyncGroupDefine.Setup(true, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy) //成对联动，这已经在SetConfig阶段写死
            {
                pairSyncGroupDefine.GroupCount = 0;
                // The pair definition is set up with no groups at all.
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }


            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // The delay group count of 1 comes from SetConfig, because nothing assigns it here.
            delaySyncGroupDefine.Setup(false, true);

            //增益联动
            GainSyncGroupDefine gainSyncGroupDefine = mainVm.SyncGainGroupVM;
            gainSyncGroupDefine.GroupCount = 1;
            gainSyncGroupDefine.Setup(false, true);

            //接着处理通道的状态
            foreach (IOutputChannelData item in mainVm.Context.ActiveDeviceData.OutputChannelDatas)
            {
                // The explicit cast throws InvalidCastException if the collection holds any other
                // IOutputChannelData implementation.
                OutputChannelData chData = (OutputChannelData)item;
                chData.SyncLinkStatus.Affected = false;
                chData.SyncLinkStatus.Linking = false;
                chData.SyncLinkStatus.LinkingGroup = "";

                chData.GainLinkStatus.Affected = false;
                chData.GainLinkStatus.Linking = false;
                chData.GainLinkStatus.LinkingGroup = "";

                chData.DelayLinkStatus.Affected = false;
                chData.DelayLinkStatus.Linking = false;
                chData.DelayLinkStatus.LinkingGroup = "";
            }

        }
    }

    /// <summary>
    /// 特定客户的需求，直接修改公共部分，等待后期固件中问题得到解决后，再删除该部分
    /// </summary>
    public class SyncConfig_lf : ISyncConfig
    {

        /// <summary>
        /// Matches SyncConfig_default except for three settings: it sets UseOutputTypeMatchPolicy
        /// to true, shows 4 UI groups and assigns no gain group count.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {
            //1.相关功能UI设置
            //同组联动功能
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.GroupCount = 4;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = false;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            //多组联动
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = false;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //增益联动 不支持此功能
            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = false;

            //同组联动
            mainVm.ShowSyncGroupSelectButton = false;
            mainVm.UIGroupCount = 4;

        }

        /// <summary>
        /// With UIType 1 from SetConfig, the sync groups follow the same thresholds as
        /// SyncConfig_default. For example, 12 channels give 4 groups from g4_eq8. The pair groups
        /// end up empty.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            //通道数为8的情况
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            if (channelCount < 8)
            {
                allSyncGroupDefine.GroupCount = 2;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_lt8;
            }
            else if (channelCount == 8)
            {

                if (allSyncGroupDefine.UIType == 0)
                {
                    allSyncGroupDefine.GroupCount = 2;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g2_eq8;
                }
                else
                {
                    allSyncGroupDefine.GroupCount = 4;
                    allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
                }
            }
            else if (allSyncGroupDefine.UIType == 0)
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;

            }
            else
            {
                allSyncGroupDefine.GroupCount = 4;
                allSyncGroupDefine.DefaultGroupSetting = SyncConfigBase.g4_eq8;
            }

            allSyncGroupDefine.Setup(true, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            // SetConfig of this class sets the flag to true, so normally this branch runs with 0
            // pair groups.
            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
            {
                pairSyncGroupDefine.GroupCount = 0;
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }

            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // No delay count is assigned here, so Setup uses the value already on the view model.
            delaySyncGroupDefine.Setup(false, true);
        }

    }




    public class SyncConfig_lf_16 : ISyncConfig
    {

        /// <summary>
        /// Sets no sync group count and no UIGroupCount, so the count comes only from
        /// SetConfigDefault. RelatePolicy is true for the sync, pair and gain groups. Pairs use
        /// UseOutputTypeMatchPolicy.
        /// </summary>
        public void SetConfig(MainViewModel mainVm)
        {
            //1.相关功能UI设置
            //同组联动功能
            mainVm.SyncGroupVM.UIType = 1;
            mainVm.SyncGroupVM.SupportRelate = true;
            mainVm.SyncGroupVM.RelatePolicy = true;
            mainVm.SyncGroupVM.SupportUIConfig = mainVm.SyncGroupVM.SupportGain = mainVm.SyncGroupVM.SupportEQ = mainVm.SyncGroupVM.SupportFilter = true;
            mainVm.SyncGroupVM.IncludeEQ = mainVm.SyncGroupVM.IncludeFilter = mainVm.SyncGroupVM.IncludeGain = true;
            mainVm.SyncGroupVM.IncludeDelay = false;

            //多组联动
            mainVm.SyncPairGroupVM.AutoActive = false;
            mainVm.SyncPairGroupVM.SupportRelate = true;
            mainVm.SyncPairGroupVM.RelatePolicy = true;
            mainVm.SyncPairGroupVM.SupportUIConfig = mainVm.SyncPairGroupVM.SupportGain = mainVm.SyncPairGroupVM.SupportEQ = mainVm.SyncPairGroupVM.SupportFilter = true;
            mainVm.SyncPairGroupVM.UseOutputTypeMatchPolicy = true;
            mainVm.SyncPairGroupVM.IncludeEQ = mainVm.SyncPairGroupVM.IncludeFilter = mainVm.SyncPairGroupVM.IncludeGain = true;
            mainVm.SyncPairGroupVM.IncludeDelay = false;

            //增益联动 不支持此功能
            mainVm.SyncGainGroupVM.AutoActive = false;
            mainVm.SyncGainGroupVM.SupportRelate = true;
            mainVm.SyncGainGroupVM.RelatePolicy = true;

            //同组联动
            mainVm.ShowSyncGroupSelectButton = true;
        }

        /// <summary>
        /// Builds consecutive channel pairs the same way as SyncConfig_default_18, but calls the
        /// sync Setup with true, true. For 16 channels it gives 8 pairs, from {0,1} to {14,15}.
        /// </summary>
        public void SetConfigDefault(MainViewModel mainVm, uint channelCount)
        {
            //处理同组联动
            AllSyncGroupDefine allSyncGroupDefine = mainVm.SyncGroupVM;
            // A new list on every call, so repeated calls do not accumulate pairs.
            allSyncGroupDefine.DefaultGroupSetting = new List<uint[]>();
            allSyncGroupDefine.GroupCount = (int)channelCount / 2;
            // The uint i and the int GroupCount are both widened to long for the comparison. A
            // count of 0 or a negative count adds no pairs.
            for (uint i = 0; i < allSyncGroupDefine.GroupCount; i++)
            {
                allSyncGroupDefine.DefaultGroupSetting.Add(new uint[2] { i * 2, i * 2 + 1 });
            }

            allSyncGroupDefine.Setup(true, true);

            //成对联动 不需要激活线联动生成同步组，直接生成的配对中包含了
            PairSyncGroupDefine pairSyncGroupDefine = mainVm.SyncPairGroupVM;

            // SetConfig sets this to true, so normally the pair definition gets 0 groups.
            if (pairSyncGroupDefine.UseOutputTypeMatchPolicy)
            {
                pairSyncGroupDefine.GroupCount = 0;
                pairSyncGroupDefine.Setup(false, false);
            }
            else
            {
                pairSyncGroupDefine.GroupCount = (int)channelCount / 2;
                pairSyncGroupDefine.Setup(true, false);
            }

            //延时同步组
            DelaySyncGroupDefine delaySyncGroupDefine = mainVm.SyncDelayGroupVM;
            // The delay group count is half the channel count, the same as the sync groups. For
            // example, 16 channels give 8.
            delaySyncGroupDefine.GroupCount = (int)channelCount / 2;
            delaySyncGroupDefine.Setup(false, true);
        }

    }
}
