/*
 * Checks requests against the device's data description and forwards them to an SDK object that
 * talks to one audio device, reporting the outcome as ErrorEventArgs rather than by exception on
 * most paths. Most writes check the channel or scene range first, then that an SDK is set, and
 * then call the SDK with Device. Reads copy the SDK's result into DeviceData through Clone and
 * raise NeedRefresh so views can update. Scene operations chain several steps in a fixed order:
 * recall or save on the device, wait, then reread scene auth and current data. Bulk reads and
 * writes mark WorkingState and return it to Idle in finally blocks. Import, export and a few raw
 * commands work only when the SDK is an M1452SDK.
 */
using ACME.Base;
using ACME.Controller;
using ACME.Data;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;
using System;
using System.Collections.Generic;

namespace ACME.Controller
{
    /// <summary>
    /// One controller per device. DeviceData and SDK come from the constructor and Context is
    /// assigned afterwards. The range checks dereference DeviceData.DataDescription, so those
    /// methods need DeviceData set even though the constructor accepts null for it.
    /// </summary>
    public class DeviceController : IController
    {
        /// <summary>
        /// Supplies the top view model, resources, settings and ConstructContext. The constructor
        /// does not set it, so it must be assigned before VM, ReadAll, ReadCurrentData,
        /// ClearSetting, SetDefaultSetting, WriteOuputType, WriteManufactorSetting or
        /// EnterResetFactoryMode are used.
        /// </summary>
        public IContext Context { get; set; }
        public IAudioDevice Device { get; set; }
        public IDeviceData DeviceData { get; set; }
        public IDeviceSDK SDK { get; set; }

        /// <summary>
        /// Uses an "as" cast, so it yields null when the top view model is some other type. Callers
        /// dereference the result without checking it.
        /// </summary>
        public MainViewModel VM { get { return Context.TopViewModel as MainViewModel; } }

        /// <summary>
        /// Set to Busy while ReadAll, ReadCurrentData or ReadAuthEnvInfo copy data, set to Writing
        /// during WriteThroughAll and WriteMuteAll, and set back to Idle in each method's finally
        /// block.
        /// </summary>
        public DeviceWorkingState WorkingState { get; set; }

        /// <summary>
        /// A single instance returned as the success result by many methods. Every caller receives
        /// the same object, so a caller that changes it also changes what later calls return.
        /// </summary>
        private ErrorEventArgs success = new ErrorEventArgs() { Reason = FailReason.NoError };

        public DeviceController(IAudioDevice device, IDeviceData data, IDeviceSDK sdk)
        {
            Device = device;
            this.DeviceData = data;
            this.SDK = sdk;
            if (data != null)
            {
                // Links the data object back to this controller. The link is skipped when no data
                // is given.
                data.Controller = this;
            }
        }
        /// <summary>
        /// Raised with null EventArgs after ReadAll or ReadCurrentData have refilled DeviceData,
        /// and on demand through DoRefresh.
        /// </summary>
        public event EventHandler NeedRefresh;

        public void DoRefresh()
        {
            // When no handler is attached, nothing is raised.
            if (NeedRefresh != null)
                NeedRefresh(this, null);
        }

        /// <summary>
        /// 写入增益矩阵I->O
        /// </summary>
        public ErrorEventArgs WriteGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue)
        {
            // Channel numbers count from zero. With a GainInCount of 8, inputs 0–7 pass and 8 is
            // rejected. The range is checked before the SDK, so an out-of-range channel is
            // reported even when no SDK is set.
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount || inputChannelNo >= DeviceData.DataDescription.GainInCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Along with the channel pair, the SDK also receives both dimensions of the gain
            // matrix from the description.
            return SDK.WriteGainMixValue(inputChannelNo, outputChannelNo, gainValue, DeviceData.DataDescription.GainInCount, DeviceData.DataDescription.GainOutCount, Device);

        }

        public ErrorEventArgs WriteExtraGainMixValue(uint inputChannelNo, uint outputChannelNo, uint gainValue)
        {
            // The extra mix allows only outputs 0 and 1, whatever GainOutCount is, while the input
            // is still bounded by GainInCount.
            if (outputChannelNo >= 2 || inputChannelNo >= DeviceData.DataDescription.GainInCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteExtraMixGain(inputChannelNo, outputChannelNo, gainValue, Device);

        }

        /// <summary>
        /// 写输入通道增益
        /// </summary>
        public ErrorEventArgs WriteGainInValue(uint inputChannelNo, uint gainValue)
        {
            // Only the channel is range-checked. The gain value goes to the SDK unchanged.
            if (inputChannelNo >= DeviceData.DataDescription.GainInCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteGainInValue(inputChannelNo, gainValue, Device);
        }

        public ErrorEventArgs WriteGainOutValue(uint outputChannelNo, uint gainValue)
        {
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Unlike WriteGainInValue, this call also passes GainInCount to the SDK.
            return SDK.WriteGainOutValue(outputChannelNo, gainValue, DeviceData.DataDescription.GainInCount, Device);

        }

        /// <summary>
        /// 写声像参数
        /// </summary>
        public ErrorEventArgs WritePan(uint outputChannelNo, int panValue)
        {
            // The pan value is signed and is not range-checked here. Only the output channel is
            // validated.
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WritePan(outputChannelNo, panValue, Device);
        }

        /// <summary>
        /// 写延时参数
        /// </summary>
        public ErrorEventArgs WriteDelay(uint outputChannelNo, uint delayValue)
        {
            // The delay value is passed through unchecked. Only the output channel is validated.
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteDelay(outputChannelNo, delayValue, Device);
        }

        /// <summary>
        /// 写出输出类型
        /// </summary>
        public ErrorEventArgs WriteOuputType(uint outputChannelNo, OutputType outputType)
        {
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The position, side and frequency sent with the type come from the current output
            // view model's entry for outputType. VM and CurrentOVM must therefore be set, and the
            // lookup happens only after both checks pass.
            OutputTypeSelectVM ovm= VM.CurrentOVM.outputTypeDefines[outputType];
            return SDK.WriteOuputType(outputChannelNo, outputType, Device, ovm.Pos, ovm.Side,ovm.Freq) ;
        }

        /// <summary>
        /// 通道跳过
        /// </summary>
        public ErrorEventArgs WriteThrough(uint outputChannelNo, bool ifThrough)
        {
            // Accepts channels 0 to GainOutCount − 1, so 0–5 when there are six outputs.
            if (outputChannelNo > DeviceData.DataDescription.GainOutCount-1)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道数超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteThrough(outputChannelNo, ifThrough, Device);
        }
        public ErrorEventArgs WriteThrough(bool[] ifThrough)
        {
            // An array shorter than the output count passes; only a longer one is rejected. A null
            // array throws on the Length access before any result is returned.
            if (ifThrough.Length>DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道数超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteThrough(ifThrough, Device);
        }
        /// <summary>
        /// 通道静音
        /// </summary>
        public ErrorEventArgs WriteMute(uint outputChannelNo, bool ifMute)
        {
            // Uses the same bound as the single-channel WriteThrough: 0 to GainOutCount − 1.
            if (outputChannelNo > DeviceData.DataDescription.GainOutCount-1)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道数超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            return SDK.WriteMute(outputChannelNo, ifMute, Device);
        }
        /// <summary>
        /// 写入通道EQ
        /// </summary>
        public ErrorEventArgs WriteEQ(uint outputChannelNo, uint EQNo, uint qValue, uint frequency, int gainValue)
        {
            // Only the output channel is validated. The EQ number, Q, frequency and gain reach the
            // SDK exactly as given.
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteEQ(outputChannelNo, EQNo, qValue, frequency, gainValue, Device);
        }

        public ErrorEventArgs WriteHPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper)
        {
            // The filter type is checked first, so a wrong type is reported before an out-of-range
            // channel. Only HighPass, DHighPass and HighBypass are accepted here.
            if (filterType != FilterType.HighPass
                && filterType != FilterType.DHighPass
                && filterType != FilterType.HighBypass)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "类型不正确" };
            }
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Passes the whole DeviceData object to the SDK along with the filter values.
            return SDK.WriteHPF(outputChannelNo, filterType, frequency, sloper, DeviceData, Device);
        }

        public ErrorEventArgs WriteLPF(uint outputChannelNo, FilterType filterType, uint frequency, FilterSloperValue sloper)
        {
            // Mirrors WriteHPF for the low side: only LowPass, DLowPass and Bypass are accepted,
            // and the type is checked before the channel.
            if (filterType != FilterType.LowPass
                && filterType != FilterType.DLowPass
                && filterType != FilterType.Bypass)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "类型不正确" };
            }
            if (outputChannelNo >= DeviceData.DataDescription.GainOutCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "通道编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteLPF(outputChannelNo, filterType, frequency, sloper, DeviceData, Device);
        }
        /// <summary>
        /// 读取当前场景
        /// </summary>
        public uint? ReadCurrentScenario()
        {
            // Returns null when no SDK is set. Unlike the call in ReadAll, it passes no data
            // object, so the value is only returned and not stored.
            return SDK?.ReadCurrentScenario(Device, null);
        }
        /// <summary>
        /// 设置当前场景
        /// </summary>
        public ErrorEventArgs SetCurrentScenario(uint scenarioNo, bool quiet)
        {
            // Scene numbers count from 1, because Auth is indexed with scenarioNo − 1 below; scene
            // 3 uses Auth[2].
            if (scenarioNo > DeviceData.DataDescription.ScenarioCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "场景编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            try
            {
                // Device notifications are suppressed for the recall and the rereads that follow.
                // The finally block restores them on every return and on exceptions.
                Device.IgnoreNotify = true;
                ErrorEventArgs result = SDK.WriteCurrentScenario(scenarioNo, Device);

                // Logs the recall result to the console before it is examined.
                System.Console.WriteLine($"调用场景返回{result.Reason}");
                if (result.Reason == FailReason.NoError)
                {
                    // After a successful recall, waits 500 ms before the device is queried for the
                    // scene's auth.
                    System.Threading.Thread.Sleep(500);
                    DeviceData.CurrentScenario = scenarioNo;
                    // The result of this reread is not checked; it only refreshes Auth for the
                    // scene before its lock state is tested.
                    ReadSceneInfo(scenarioNo);

                    // An unlocked scene gets a full data read and returns success. A locked one
                    // returns NeedUnlock, with CurrentScenario already set but the scene's
                    // parameters not read.
                    if (DeviceData.Auth[(int)scenarioNo - 1].IsUnLock)
                    {
                        ReadCurrentData();
                        return success;
                    }
                    return new ErrorEventArgs() { Reason = FailReason.NeedUnlock };
                }
                else
                {
                    return result;
                }

            }
            finally
            {
                Device.IgnoreNotify = false;
            }

           
        }

        public ErrorEventArgs SaveToScenario()
        {
            // Saves back into whichever scene DeviceData records as current, with the default of
            // writing its auth first.
            return SaveToScenario(DeviceData.CurrentScenario);
        }
        /// <summary>
        /// 保存为当前场景
        /// </summary>
        public ErrorEventArgs SaveToScenario(uint scenarioNo,bool useContextAuth=true)
        {
            if (scenarioNo > DeviceData.DataDescription.ScenarioCount)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "场景编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            ErrorEventArgs result;
            // The scene's stored flag, name and password are written to the device first, but only
            // when the device supports Encrypt and useContextAuth is true. Import passes false to
            // skip this step.
            if (DeviceData.DataDescription.IfSupport(Compatible.Encrypt).Support && useContextAuth)
            {
                result = SDK.SetSceneAuth(Device, scenarioNo, DeviceData.Auth[(int)scenarioNo - 1].Flag,
                    DeviceData.Auth[(int)scenarioNo - 1].Name, DeviceData.Auth[(int)scenarioNo - 1].Pw, false);
            }
            else
            {
                result = success;
            }
            if (result.Reason == FailReason.NoError)
            {
                // Polls every 200 ms until the device reports its queue empty, so queued writes
                // reach the device before the save command is sent.
                while (!Device.IsQueueEmpty())
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
            else
            {
                // A failed auth write is returned, and the scene is not saved without its auth.
                return result;
            }
            result = SDK.SaveToScenario(scenarioNo, Device);
            if (result.Reason == FailReason.NoError)
            {
                // CurrentScenario is updated only when the save succeeds.
                DeviceData.CurrentScenario = scenarioNo;
            }
            return result;
        }

        /// <summary>
        /// 进入升级模式
        /// </summary>
        public ErrorEventArgs EnterUpdateMode()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // Forwards directly to the SDK; nothing else changes here.
            return SDK.EnterUpdateMode(Device);
        }

        public ErrorEventArgs EnterResetFactoryMode()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The later steps run only when the device accepts the reset.
            ErrorEventArgs result= SDK.EnterResetFactoryMode(Device);
            if (result.Reason == FailReason.NoError)
            {
                // After a successful reset, waits 5 s, reads once from the device, closes it,
                // waits 200 ms and rebuilds the context. Any exception from ConstructContext is
                // swallowed, and the reset command's result is still returned.
                System.Threading.Thread.Sleep(5000);
                Device.ReadData(false, 10);
                Device.Close();
                System.Threading.Thread.Sleep(200);

                try
                {
                    Context.ConstructContext(true);
                }
                catch
                {

                }
            }
            return result;
        }

        /// <summary>
        /// 读取参数
        /// </summary>
        public ErrorEventArgs ReadAll()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The SDK returns null when the read fails. That case ends in the error result at the
            // bottom, with no state changed.
            IDataDTO data= SDK.ReadAll(DeviceData.DataDescription,Device);
            if (data != null)
            {
                MainViewModel vm=Context.TopViewModel as MainViewModel;
                // The view model's sync is cleared before the copy. In the finally block it is
                // restarted and WorkingState returns to Idle, even if the copy throws.
                WorkingState = DeviceWorkingState.Busy;
                try
                {
                    vm.ClearSyncStatus();
                    Context.FindResource("Text.Scenario").ToString();
                    // Copies with the same flag pattern as ReadCurrentData, which differs from the
                    // pattern ReadAuthEnvInfo uses.
                    DeviceData.Clone(data, false, true, false, true);
                    // Unlike ReadCurrentData, this also rereads the current scene into DeviceData
                    // before views are told to refresh.
                    SDK.ReadCurrentScenario(Device, DeviceData);
                    NeedRefresh?.Invoke(this, null);
                }
                finally
                {
                    WorkingState = DeviceWorkingState.Idle;
                    vm.StartAuto();
                }
                return new ErrorEventArgs() { Reason = FailReason.NoError };
            }
            return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "读取设备参数失败" };
        }

        public ErrorEventArgs ReadAuthEnvInfo()
        {

            // Builds a fresh data object sized from the device's own description instead of from
            // DeviceData.
            IAudioAttribute attr = Device.DeviceDescription;
            DataDTO data = new DataDTO(attr.GainInCount, attr.GainOutCount, attr.EQCount, attr.DisplayModelString, DataFromSource.Unknown, null);
            WorkingState = DeviceWorkingState.Busy;
            try
            {
                // Scene auth is read only when the environment request succeeds and the device
                // supports Encrypt. Otherwise every slot is reset to an open default.
                if (SDK.ReqEnvSetting(data, DeviceData.DataDescription, Device, true).Reason == FailReason.NoError
                    && attr.IfSupport(Compatible.Encrypt).Support)
                {
                    // j counts from zero while scenes count from 1, so scene j + 1 fills slot j. A
                    // scene whose request fails keeps the new object's defaults.
                    for (uint j = 0; j < attr.ScenarioCount; j++)
                    {
                        ErrorEventArgs result = SDK.RequestSceneAuth(Device, j + 1, true);
                        if (result.Reason == FailReason.NoError)
                        {
                            AuthSetting auth=result.Value as AuthSetting;
                            if (auth != null)
                            {
                                data.ScenarioName[(int)j] = auth.Name;
                                data.Auth[(int)j].Name = auth.Name;
                                data.Auth[(int)j].Flag = auth.Flag;
                                data.Auth[(int)j].Pw = auth.Pw;
                                // A scene counts as unlocked exactly when the device reports it
                                // not encrypted.
                                data.Auth[(int)j].IsUnLock =!auth.IsEncrypted;
                            }
                        }
                    }
                }
                else
                {
                    // Covers MAX_ScenarioCount slots rather than the device's scene count, giving
                    // each an empty name, flag 0, no lock and the number k + 1.
                    for (uint k = 0; k < Consts.MAX_ScenarioCount; k++)
                    {
                        data.ScenarioName[(int)k] = "";

                        data.Auth[(int)k] = new AuthSetting()
                        {
                            No = k + 1,
                            Flag = 0x00,
                            Name = "",
                            IsUnLock = true
                        };
                    }
                }
                // Falls back to scene 1 when the device reports no current scene.
                uint? scene= SDK.ReadCurrentScenario(Device, null);
                if (scene != null)
                {
                    data.CurrentScenario = scene.Value;
                }
                else
                {
                    data.CurrentScenario = 1;
                }
                // Only the part of the data selected by this flag pattern is copied into
                // DeviceData. Success is returned even when the environment request failed.
                DeviceData.Clone(data, false, false, true, false);
                return success;
            }
            finally
            {
                WorkingState = DeviceWorkingState.Idle;
            }

        }

        /// <summary>
        /// Reads the name and auth of every scene, 1 to ScenarioCount, into DeviceData.Auth.
        /// </summary>
        public ErrorEventArgs ReadAuthInfo()
        {
            ErrorEventArgs result = success;
            // Stops at the first scene that fails and returns its error. Scenes read before it
            // keep their updates. With a scene count of 0, success is returned.
            for (uint n = 1; n <= DeviceData.DataDescription.ScenarioCount; n++)
            {
                result = ReadSceneInfo(n);
                if (result.Reason != FailReason.NoError)
                {
                    return result;
                }
            }
            return result;
        }

        public ErrorEventArgs SetSceneAuthSetting(uint sceneNo, AuthSetting flag, string sceneName, bool save)
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs ReadSceneInfo(uint sceneNo)
        {
            // Valid scenes run from 1 to ScenarioCount, so 0 is rejected here.
            if (sceneNo > DeviceData.DataDescription.ScenarioCount || sceneNo <1)
            {
                return new ErrorEventArgs() { Reason = FailReason.OutofRangeParamter, ErrorCode = -1, ErrorMessage = "场景编号超出范围" };
            }
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Value must hold an AuthSetting on success, because the cast below is not an "as"
            // cast.
            ErrorEventArgs result = SDK.RequestSceneAuth(Device, sceneNo, false);
            if (result.Reason == FailReason.NoError)
            {
                AuthSetting deviceAuth = (AuthSetting)result.Value;
                // A slot read for the first time always starts locked, even when the device
                // reports the scene as not encrypted.
                if (DeviceData.Auth[(int)sceneNo - 1] == null)
                {
                    DeviceData.Auth[(int)(sceneNo - 1)] = new AuthSetting()
                    {
                        Flag = deviceAuth.Flag,
                        Name = deviceAuth.Name,
                        Pw = deviceAuth.Pw,
                        IsUnLock = false
                    };
                }
                else
                {
                    AuthSetting auth = DeviceData.Auth[(int)sceneNo - 1];
                    auth.Name = deviceAuth.Name;
                    // An unencrypted scene is opened locally: its password is cleared and its flag
                    // taken from the device.
                    if (!deviceAuth.IsEncrypted)
                    {
                        auth.Pw = "";
                        auth.IsUnLock = true;
                        auth.Flag = deviceAuth.Flag;
                    }
                    else if (!auth.IsUnLock || auth.Flag != deviceAuth.Flag || auth.Pw != deviceAuth.Pw)
                    {
                        auth.Pw = deviceAuth.Pw;
                        auth.Flag = deviceAuth.Flag;
                        auth.IsUnLock = false;
                       
                    }
                }
                return success;
            }
            return result;
        }

      


        /// <summary>
        /// Follows the same path as ReadAll, but without the resource lookup and the current-scene
        /// reread. SetCurrentScenario, ClearSetting and SetDefaultSetting call it after changing
        /// the device.
        /// </summary>
        public ErrorEventArgs ReadCurrentData()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            IDataDTO data = SDK.ReadAll(DeviceData.DataDescription, Device);
            if (data != null)
            {
                MainViewModel vm = Context.TopViewModel as MainViewModel;
                WorkingState = DeviceWorkingState.Busy;
                try
                {
                    vm.ClearSyncStatus();                   
                    DeviceData.Clone(data, false, true, false, true);
                    NeedRefresh?.Invoke(this, null);
                }
                finally
                {
                    WorkingState = DeviceWorkingState.Idle;
                    vm.StartAuto();
                }
                return new ErrorEventArgs() { Reason = FailReason.NoError };
            }
            return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "读取设备参数失败" };
        }
      

        /// <summary>
        /// 全部写入
        /// </summary>
        public ErrorEventArgs WriteAll()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // A failed WriteAll is returned as it is. Otherwise, after 20 ms the current scene is
            // rewritten, and only that result is returned.
            ErrorEventArgs result = SDK.WriteAll(DeviceData, Device);
            if (result.Reason != FailReason.NoError)
            {
                return result;
            }
            System.Threading.Thread.Sleep(20);
            return SDK.WriteCurrentScenario(DeviceData.CurrentScenario, Device);
        }

        public ErrorEventArgs WriteTotalVolumn()
        {
            // Writes the volume held in DeviceData, which is clamped as in the overload below.
            return WriteTotalVolumn(DeviceData.TotalVolumn);
        }

        public ErrorEventArgs WriteTotalVolumn(int vol)
        {
            // A device without total-volume support gets NotAllow before the SDK is even checked.
            if (DeviceData.DataDescription.AllowTotalVolumnSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // Clamps to 0–2000, so 2500 is sent as 2000 and −5 as 0.
                if (vol > 2000)
                {
                    vol = 2000;
                }
                else if (vol < 0)
                {
                    vol = 0;
                }
                return SDK.WriteTotalVolumn(vol, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };


        }

        public ErrorEventArgs WriteLineInSourceVolume(int vol,byte sourceType)
        {
            // Gated by the line-in source flag, not by the total-volume flag.
            if (DeviceData.DataDescription.AllowLineInSourceTypeSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // Clamps to 0–60, so 75 is sent as 60 and −3 as 0.
                if (vol > 60)
                {
                    vol = 60;
                }
                else if (vol < 0)
                {
                    vol = 0;
                }
                return SDK.WriteLineInSourceVolumn(vol,sourceType, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };


        }
        public ErrorEventArgs WriteLineInSource()
        {
            // Writes the source held in DeviceData, using the default second argument.
            return WriteLineInSource(DeviceData.LineInSource);
        }

        /// <summary>
        /// The second argument defaults to 16 and is passed to the SDK unchanged.
        /// </summary>
        public ErrorEventArgs WriteLineInSource(LineInSourceType sourceType, byte which = 16)
        {
            if (DeviceData.DataDescription.AllowLineInSourceTypeSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                return SDK.WriteLineInSource(sourceType, which, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };


        }

        public ErrorEventArgs WriteDefaultLineInSource(DefaultLineInSourceType sourceType)
        {
            // Uses the same line-in source gate as the other line-in methods.
            if (DeviceData.DataDescription.AllowLineInSourceTypeSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                return SDK.WriteDefaultLineInSource(sourceType, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };
        }

        public ErrorEventArgs ReadTotalVolumn()
        {
            if (DeviceData.DataDescription.AllowTotalVolumnSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK,ErrorCode=-1,ErrorMessage="未配置对应的SDK" } ;
                }
                // The request result is returned as is; DeviceData is not updated here.
                return SDK.ReqTotalVol(Device, false);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };
        }

        public ErrorEventArgs ReadLineInSource()
        {
            if (DeviceData.DataDescription.AllowLineInSourceTypeSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                // Returns the SDK's request result without storing it.
                return SDK.ReqLineInSource(Device, false);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };
        }

        /// <summary>
        /// An explicit interface implementation, so it can be called only through an IController
        /// reference.
        /// </summary>
        ErrorEventArgs IController.ReadDefaultLineInSource()
        {
            if (DeviceData.DataDescription.AllowLineInSourceTypeSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                return SDK.ReqDefaultLineInSource(Device, false);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };
        }

        /// <summary>
        /// Also an explicit interface implementation, reachable only through IController.
        /// </summary>
        ErrorEventArgs IController.ReadBTVersion()
        {
            if (DeviceData.DataDescription.AllowTotalVolumnSetting)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                return SDK.ReadBTVersion(Device, false);
            }
            return new ErrorEventArgs() { Reason = FailReason.NotAllow, ErrorCode = -1, ErrorMessage = "不支持此功能" };
        }

        /// <summary>
        /// The noise-gate level is written enabled unless false is passed; the level itself is not
        /// range-checked.
        /// </summary>
        public ErrorEventArgs WriteNoiseLevel(int noiseLevel, bool enabled = true)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            return SDK.WriteNoiseLevel(noiseLevel, enabled, Device);
        }

        public ErrorEventArgs ReadNoiseLevel()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Returns the SDK's request result as is.
            return SDK.ReqNoiseLevel(Device, false);
        }

        public ErrorEventArgs WriteManufactorSetting(IManufactureSetting data)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Unless the context setting is Full, the high customer id is replaced with the
            // context's OEM value. This changes the caller's object before it is written.
            if(!Context.Setting.Full)
            {
                data.CustomerIdHigh = Context.Setting.OEMHigh;
            }
            return SDK.WriteManufactorSetting(data, Device);
        }
        
        public ErrorEventArgs ClearSetting()
        {
            // When the device is connected, it is cleared on the device and reread on success.
            // Offline, only the local output channels are emptied and success is returned. In both
            // cases the view model's sync is cleared first and restarted afterwards.
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                VM.ClearSyncStatus();
                var result= SDK.ClearSetting(Device);
                if (result.Reason == FailReason.NoError)
                {
                    ReadCurrentData();
                }
                // Restarted whether or not the clear succeeded.
                VM.StartAuto();
                return result;
            }
            else
            {
                VM.ClearSyncStatus();
                foreach (IOutputChannelData data in DeviceData.OutputChannelDatas)
                {
                    data.SetEmpty(true);
                }
                VM.StartAuto();
                return success;
            }
           
        }

        /// <summary>
        /// Follows the same connected and offline split as ClearSetting, but restores defaults
        /// instead of emptying.
        /// </summary>
        public ErrorEventArgs SetDefaultSetting()
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                VM.ClearSyncStatus();
                var result= SDK.SetDefaultSetting(Device);
                if (result.Reason == FailReason.NoError)
                {
                    ReadCurrentData();
                }
                VM.StartAuto();
                return result;
            }
            else
            {
                VM.ClearSyncStatus();
                foreach (IOutputChannelData data in DeviceData.OutputChannelDatas)
                {
                    data.SetDefault(true);
                }
                VM.StartAuto();
                return success;
            }
        }

        /// <summary>
        /// Requires a live connection. The scene number is not range-checked here.
        /// </summary>
        public ErrorEventArgs SaveToDefaultScenario(uint scenarioNo)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                return SDK.SaveToDefaultScenario(scenarioNo, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }
        public ErrorEventArgs ReadFlash(uint startAddress, uint length)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // Only the connection and the SDK are checked; the address and length go to the
                // SDK unchanged.
                return SDK.ReadFlash(startAddress, length, Device);
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }
        public ErrorEventArgs WriteFlash(uint startAddress, uint length, byte[] data)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // The same range is erased before it is written. An erase failure is returned and
                // the write is skipped.
                var result= SDK.EraseFlash(startAddress, length, Device);
                if (result.Reason == FailReason.NoError)
                {
                    result = SDK.WriteFlash(startAddress, length, Device, data);
                }
                return result;
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }

        /// <summary>
        /// A null scene means a full device image of 19272 bytes, whose three 6424-byte scene
        /// blocks go to scenes 1 to 3, and a scene number means a single-scene image of 6424
        /// bytes. A wrong size throws ArgumentException instead of returning an error.
        /// </summary>
        public ErrorEventArgs Import(uint? scenarioNo, byte[] data)
        {
            // The connection is checked before the size checks, so a wrong-sized file on a
            // disconnected device returns DeviceNotConnect rather than throwing.
            if (Device.ActualConnected)
            {
             
                // Other SDK types are rejected, because the raw sequence write exists only on
                // M1452SDK.
                M1452SDK sdk = SDK as M1452SDK;
                if (sdk == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                ErrorEventArgs result= success;
                // The start time is logged and used again for the elapsed time printed on success.
                var startTime= DateTime.Now;
                System.Console.WriteLine($"导入开始时间：{startTime}");
                if (scenarioNo == null)
                {
                    if (data.Length!=19272)
                    {
                        throw new ArgumentException("文件大小不匹配");
                    }
                    // Block i is written to the working scene and saved into scene i + 1, until a
                    // save fails.
                    for (int i = 0; i < 3 && result.Reason == FailReason.NoError; i++)
                    {
                        // Block i starts at i × 6424, so the blocks begin at bytes 0, 6424 and
                        // 12848. Saving through the SDK directly skips the controller's auth
                        // write, its queue wait and its CurrentScenario update.
                        sdk.WriteSeqCommand(Device, 8192, new ArraySegment<byte>(data, i * 6424, 6424).ToArray(), false);
                        result = sdk.SaveToScenario((uint)i + 1, Device);
                    }
                }
                else
                {
                    if (data.Length != 6424)
                    {
                        throw new ArgumentException("文件大小不匹配");
                    }
                    // The single-scene path uses the controller's SaveToScenario with auth writing
                    // off. That still waits for the queue and records the scene as current on
                    // success.
                    sdk.WriteSeqCommand(Device, 8192, data, false);
                    result = SaveToScenario(scenarioNo.Value, false);
                    Device.ReadData(false, 100);
                }
               
                // Only after every save succeeded, and a 2 s wait, is the scene (or the current one
                // for a full import) recalled with notifications ignored; else the failed save's
                // result is returned.
                if (result.Reason == FailReason.NoError)
                {
                    System.Console.WriteLine($"导入结束时间：{System.DateTime.Now}, 用时：{System.DateTime.Now-startTime}");
                    System.Threading.Thread.Sleep(2000);
                    try
                    {
                        Device.IgnoreNotify = true;
                        // A full import recalls whichever scene DeviceData already records as
                        // current.
                        var ret= SDK.WriteCurrentScenario(scenarioNo ?? DeviceData.CurrentScenario, Device);
                        Device.ReadData(false, 100);
                        return ret;
                    }
                    finally
                    {
                        Device.IgnoreNotify = false;
                    }
                   
                }
                else
                    return result;
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };

        }

        public ErrorEventArgs ImportDeviceInfo(byte[] data)
        {
            // The size is checked before the connection, so a wrong-sized file throws even when no
            // device is attached.
            if (data.Length != 600)
            {
                throw new ArgumentException("文件大小不匹配");
            }
            if (Device.ActualConnected)
            {
                M1452SDK sdk = SDK as M1452SDK;
                if (sdk == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }

                // The ushort at offset 4 is sent as a single command value.
                var checksum = ByteArrayUtil.GetUShort(data, 4, true);
                sdk.WriteCommand(Device, 4098, checksum, false);
                Device.ReadData(false, 100);

                byte[] settings = new byte[152];
                // Bytes 44–195, 152 in all, are sent as one sequence.
                System.Array.Copy(data, 44, settings, 0, 152);
                sdk.WriteSeqCommand(Device, 4118, settings, false);
                Device.ReadData(false, 100);

                byte[] adcTrims = new byte[32];
                // Bytes 424–455, 32 in all, are sent as one sequence. The rest of the 600-byte
                // file is not written.
                System.Array.Copy(data, 424, adcTrims, 0, 32);
                sdk.WriteSeqCommand(Device, 4308, adcTrims, false);

                Device.ReadData(false, 100);
                // Success is returned without checking the results of these commands.
                return success;

            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }
        public ErrorEventArgs Export(uint? scenarioNo)
        {
            if (Device.ActualConnected)
            {
                M1452SDK sdk= SDK as M1452SDK;
                if (sdk == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
               
                // The settings read are copied into a 600-byte image, the size ImportDeviceInfo
                // requires. Bytes past the read data stay zero.
                ushort readLen = 228;
                var settings = sdk.BatchReadCommand(Device, 4096, readLen, true);
                byte[] deviceImage = new byte[600];
                Array.Copy(settings, deviceImage, settings.Length);

                // Scene data is read at 8192 + scene × 4096, so scene 1 is read at 12288. A null
                // scenarioNo exports every scene, 1 to ScenarioCount, one block after another.
                List<byte[]> blocks = new List<byte[]>() { deviceImage };
                // With scenarioNo 2 the loop runs once and reads only at 16384. With null it
                // covers every scene.
                for (uint n = scenarioNo ?? 1; n <= (scenarioNo ?? DeviceData.DataDescription.ScenarioCount); n++)
                {
                    var scene = sdk.BatchReadCommand(Device, (ushort)(8192u + n * 4096u),
                        3212, true);

                    // A count of 3212 is expected to yield 6424 bytes. Any other length, or null,
                    // gives DeviceNotConnect even though the device is connected.
                    if (scene == null || scene.Length != 6424)
                    {
                        return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
                    }
                    blocks.Add(scene);
                }
                // Value holds the arrays in a fixed order: the device image first, then the
                // scene data.
                return new ErrorEventArgs() { Reason = FailReason.NoError, Value = blocks };

              
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }

        public ErrorEventArgs ExportManufactor(IManufactureSetting manufacture)
        {
            if (Device.ActualConnected)
            {
                M1452SDK sdk = SDK as M1452SDK;
                if (sdk == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }


                // The manufacture setting's own bytes come first in the result, followed by the
                // block read from the device.
                byte[] data1 = manufacture.ToBytes();

                var data2 = sdk.BatchReadCommand(Device, 36864,
                   3212, true);
                // Both arrays are returned only when the read yields more than 3212 bytes. Any
                // other result falls through to DeviceNotConnect.
                if (data2 != null && data2.Length > 3212)
                {
                   
                    return new ErrorEventArgs() { Reason = FailReason.NoError, Value = new List<byte[]>() { data1, data2 } };
                }
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }

        public ErrorEventArgs LoadManufactor()
        {
            throw new NotImplementedException();
        }

        public ErrorEventArgs DownloadManufactor(byte[] data)
        {
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }

        public ErrorEventArgs WriteBatchEQ(uint outputChannelNo)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // Sends the channel's whole EQ list from DeviceData, so local EQ values must be
                // updated before this call.
                return SDK.WriteBatchEQ(outputChannelNo, DeviceData.OutputChannelDatas[(int)outputChannelNo].EQDatas, Device.DeviceDescription, Device, true);

            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }
        public ErrorEventArgs WriteThroughAll(bool ifThrough)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            // Local through flags change only after the device accepts the batch write. A failure
            // leaves DeviceData as it was, and the finally block restores Idle.
            WorkingState = DeviceWorkingState.Writing;
            try
            {
                var ret = SDK.WriteBatchThrough(ifThrough, Device.DeviceDescription, Device, true);
                if (ret.Reason == FailReason.NoError)
                {
                    foreach (IOutputChannelData data in DeviceData.OutputChannelDatas)
                    {
                        data.Through = ifThrough;
                    }
                }
                return ret;
            }
            finally
            {
                WorkingState = DeviceWorkingState.Idle;
            }
        }
        public ErrorEventArgs WriteMuteAll(bool ifMute)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
            }
            ErrorEventArgs ret = success;
            WorkingState = DeviceWorkingState.Writing;
            try
            {
                // As with WriteThroughAll, each channel's local mute flag is set only after a
                // successful batch write.
                ret = SDK.WriteBatchMute(ifMute, Device.DeviceDescription, Device, true);
                if (ret.Reason == FailReason.NoError)
                {
                    foreach (IOutputChannelData data in DeviceData.OutputChannelDatas)
                    {
                        data.ChannelGain.Mute = ifMute;
                    }
                }
                return ret;
            }
            finally
            {
                WorkingState = DeviceWorkingState.Idle;
            }
          
           
        }

        public ErrorEventArgs WriteBatchMix(uint outputChannelNo)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
                }
                try
                {
                    // Any exception from the SDK becomes an Exception result instead of
                    // propagating.
                    return SDK.WriteChannelMixGain(outputChannelNo, DeviceData, Device, false);
                }
                catch
                {
                    return new ErrorEventArgs() { Reason = FailReason.Exception, ErrorCode = -1 };
                }
                
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }

        public ErrorEventArgs SaveScenarioName(uint scenarioNo, string name)
        {
            if (Device.ActualConnected)
            {
                if (SDK == null)
                {
                    return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" } ;
                }
                // Bounded by the device description's scene count, not by DeviceData's.
                if (scenarioNo> Device.DeviceDescription.ScenarioCount)
                {
                    return new ErrorEventArgs() { Reason = FailReason.InvalidParameter };
                }
                // The name limit is 16 UTF-8 bytes, not 16 characters. Sixteen ASCII letters pass,
                // but six CJK characters take 18 bytes and are rejected. A null name throws here.
                if (System.Text.Encoding.UTF8.GetByteCount(name) > 16)
                {
                    return new ErrorEventArgs() { Reason = FailReason.InvalidParameter };
                }
                return SDK.WriteScenarioName(scenarioNo, name, Device.DeviceDescription, Device, false);
               
            }
            return new ErrorEventArgs() { Reason = FailReason.DeviceNotConnect, ErrorCode = -1 };
        }
        public ErrorEventArgs WriteBootVoiceDelay(byte delay)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The delay byte is forwarded without any range check.
            return SDK.WriteBootVoiceDelay(delay, Device);
        }

        public ErrorEventArgs ReadInputFactors()
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // Passes the data description so the SDK can read the input factors as a batch.
            return SDK.ReqBatchInputFactors(DeviceData.DataDescription, Device, false);
        }

        public ErrorEventArgs WriteInputFactors(byte[] values, int waitSec)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The factor bytes are forwarded as one batch; their length is not checked here.
            return SDK.WriteBatchInputFactor(values, Device, false);
        }

        public ErrorEventArgs WriteInputChannelInputType(byte[] values)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            return SDK.WriteInputChannelInputType(values, Device, false);
        }

        public ErrorEventArgs WritePWM(uint pwm)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            return SDK.WritePWM(pwm, Device);
        }

        public ErrorEventArgs WrietOTGRechargable(bool enabled)
        {
            M1452SDK sdk = SDK as M1452SDK;
            if (sdk == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // Requires M1452SDK. Enabled sends 1 and disabled sends 0, and success is returned
            // without a result from the command.
            sdk.WriteCommand(Device, 4292, (ushort)(enabled ? 0x01 : 0x00), true);
            return success;
            
        }

        public ErrorEventArgs WriteMainSourceDec(byte value)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // This and the byte and EQ setters below forward their argument unchanged after the
            // SDK check, leaving any range rules to the SDK.
            return SDK.WriteMainSourceDec(value, Device);
        }

        public ErrorEventArgs WriteSuperBaseVol(byte value)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            return SDK.WriteSuperBaseVol(value, Device);
        }

        public ErrorEventArgs WriteBaseIncEQ(IEQData eq)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            return SDK.WriteBaseIncEQ(eq, Device);
        }
        public ErrorEventArgs WriteNoiseLevelTime(ushort attach, ushort detach)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The attach and detach times are passed to the SDK as given, in that order.
            return SDK.WriteNoiseLevelTime(attach, detach, Device);
        }

        public ErrorEventArgs WriteSPDIFUseType(byte type)
        {
            if (SDK == null)
            {
                return new ErrorEventArgs() { Reason = FailReason.NotMatchedSDK, ErrorCode = -1, ErrorMessage = "未配置对应的SDK" };
            }
            // The type byte is forwarded unchanged, with no check against the description.
            return SDK.WriteSPDIFUseType(type, Device);
        }
    }

}
