using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ACME.Base;
using ACME.Communicate;
using ACME.Controller;
using ACME.Data;
using ACME.Device;
using ACME.Interface;
using DspStandIn;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// M1452SDK against the stand-in box, through a device that HIDMatchRuleForACME opens with the
    /// protocol check; addresses as in README's "Address map".
    /// </summary>
    public class M1452SdkTests
    {
        private const int Scene = 0x2000;
        private const int Output = Scene + 0x320;

        private static DspBox NewBox()
        {
            return new DspBox(0x0102, 1, 3, "ACME", "DSP-1220", "2.1.0", "BT-5.0");
        }

        private static HIDDevice Connect(DspBox box)
        {
            return (HIDDevice)new HIDMatchRuleForACME(new M1452Identity()).CreateDevice(new HIDConnectPoint(box));
        }

        private static M1452SDK Sdk(HIDDevice dev)
        {
            return (M1452SDK)dev.DeviceSDK;
        }

        /// <summary>
        /// A read waits for the write queue, so once it is back every queued write has reached the
        /// box.
        /// </summary>
        private static void Flush(HIDDevice dev)
        {
            Assert.NotNull(Sdk(dev).BatchReadCommand(dev, 0x1000, 1, true));
        }

        private static ushort[] Words(DspBox box, int address, int count)
        {
            return box.Memory.Skip(address).Take(count).ToArray();
        }

        [Fact]
        public void Opening_fills_the_description_from_the_box_identity()
        {
            var dev = Connect(NewBox());
            Assert.True(dev.Connected);
            var d = (DeviceDescription)dev.DeviceDescription;
            Assert.Equal(0x0102, d.CustomerId);
            Assert.Equal(1, d.CustomerIdHigh);
            Assert.Equal(2, d.CustomerIdLow);
            Assert.Equal("1.3", d.Protocol);
            Assert.Equal(0x13u, d.ProtocolVersion);
            Assert.Equal("ACME", d.CustomerPrefix);
            Assert.Equal("DSP-1220", d.CustomerModel);
            Assert.Equal("DSP-1220", d.DisplayModelString);
            Assert.Equal("2.1.0", d.MCUVersion);
            Assert.Equal(new Version(2, 1, 0), d.FirmwareVersion);
            Assert.Equal("BT-5.0", d.BTVersion);
            Assert.False(d.UpdateEnable);
            dev.Close();
        }

        [Fact]
        public void Output_channel_writes_land_in_the_working_scene()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            sdk.WriteGainOutValue(5, 1950, 20, dev);
            sdk.WriteMute(5, true, dev);
            sdk.WriteThrough(5, true, dev);
            sdk.WriteDelay(5, 1000, dev);
            sdk.WritePan(5, -7, dev);
            sdk.WriteOuputType(5, OutputType.FrontLeftH, dev, Pos.Front, Side.FrontLeft, Freq.H);
            sdk.WriteHPF(5, FilterType.HighPass, 3500, FilterSloperValue.db24, null, dev);
            sdk.WriteLPF(5, FilterType.LowPass, 18000, FilterSloperValue.db12, null, dev);
            sdk.WriteEQ(5, 30, 430, 16000, -35, dev);
            Flush(dev);

            Assert.Equal(new ushort[] { 1950, 1 }, Words(box, Scene + 0x2FC + 10, 2));
            Assert.Equal(new ushort[] { 1, 1000, unchecked((ushort)-7), (ushort)OutputType.FrontLeftH, (ushort)Pos.Front, (ushort)Side.FrontLeft, (ushort)Freq.H,
                (ushort)FilterType.HighPass, 3500, (ushort)FilterSloperValue.db24, (ushort)FilterType.LowPass, 18000, (ushort)FilterSloperValue.db12 },
                Words(box, Output + 5 * 16, 13));
            Assert.Equal(new ushort[] { 16000, 430, unchecked((ushort)-35) }, Words(box, Scene + 0x440 + 5 * 96 + 30 * 3, 3));

            // the batch forms: every band of a channel, every channel's mute and through
            var bands = new List<IEQData>() { new EQData(1, 0, 31, 43), new EQData(1, 1, 63, 86) { Gain = 12 } };
            Assert.Equal(FailReason.NoError, sdk.WriteBatchEQ(1, bands, dev.DeviceDescription, dev, true).Reason);
            Assert.Equal(new ushort[] { 31, 43, 0, 63, 86, 12 }, Words(box, Scene + 0x440 + 96, 6));
            Assert.Equal(FailReason.NoError, sdk.WriteBatchMute(true, dev.DeviceDescription, dev, true).Reason);
            Assert.Equal(FailReason.NoError, sdk.WriteBatchThrough(true, dev.DeviceDescription, dev, true).Reason);
            Assert.All(Enumerable.Range(0, 18), ch => Assert.Equal(1, box.Memory[Scene + 0x2FD + 2 * ch]));
            Assert.All(Enumerable.Range(0, 18), ch => Assert.Equal(1, box.Memory[Output + 16 * ch]));
            Assert.Equal(FailReason.BADPARAM, sdk.WriteGainOutValue(18, 2000, 20, dev).Reason);
            dev.Close();
        }

        [Fact]
        public void Mix_and_input_writes_land_in_the_working_scene()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            sdk.WriteGainMixValue(3, 7, 100, 20, 18, dev);
            sdk.WriteGainMixValue(21, 17, 60, 22, 18, dev);
            sdk.WriteExtraMixGain(4, 1, 80, dev);
            sdk.WriteGainInValue(2, 2030, dev);
            sdk.SetInputChannelPan(dev, 2, true);
            Flush(dev);

            Assert.Equal(100, box.Memory[Scene + 0x5E + 7 * 22 + 3]);
            Assert.Equal(60, box.Memory[Scene + 0x5E + 17 * 22 + 21]);
            Assert.Equal(80, box.Memory[Scene + 0x1EA + 22 + 4]);
            Assert.Equal(new ushort[] { 2030, 1 }, Words(box, Scene + 0x32 + 4, 2));
            // the counts given bound the channel numbers
            Assert.Equal(FailReason.BADPARAM, sdk.WriteGainMixValue(20, 0, 100, 20, 18, dev).Reason);
            Assert.Equal(FailReason.BADPARAM, sdk.WriteExtraMixGain(0, 2, 100, dev).Reason);
            dev.Close();
        }

        [Fact]
        public void Volume_source_noise_and_boot_writes_land_in_the_settings_page_and_read_back()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            sdk.WriteTotalVolumn(1500, dev);
            sdk.WriteLineInSource(LineInSourceType.BT, (byte)LineInSourceType.Main, dev);
            sdk.WriteLineInSource(LineInSourceType.Low, (byte)LineInSourceType.Aux, dev);
            sdk.WriteSuperBaseVol(33, dev);
            sdk.WriteLineInSourceVolumn(41, (byte)LineInSourceType.HighLineIn, dev);
            sdk.WriteLineInSourceVolumn(45, (byte)LineInSourceType.LowLineIn, dev);
            sdk.WriteLineInSourceVolumn(50, (byte)LineInSourceType.BTLineIn, dev);
            sdk.WriteLineInSourceVolumn(52, (byte)LineInSourceType.USB, dev);
            sdk.WriteLineInSourceVolumn(55, (byte)LineInSourceType.S_PDIF, dev);
            sdk.WriteLineInSourceVolumn(58, (byte)LineInSourceType.OTG, dev);
            sdk.WriteDefaultLineInSource(DefaultLineInSourceType.USB, dev);
            sdk.WriteNoiseLevel(-70, true, dev);
            sdk.WriteNoiseLevelTime(2000, 100, dev);
            sdk.WriteBootVoiceDelay(5, dev);
            sdk.WritePWM(70000, dev);
            sdk.WriteMainSourceDec(3, dev);
            sdk.WriteSPDIFUseType(2, dev);
            var boost = new EQData(0, 0, 80, 700) { GainBak = -20, Gain = 60 };
            sdk.WriteBaseIncEQ(boost, dev);
            Flush(dev);

            Assert.Equal(new ushort[] { (ushort)LineInSourceType.BT, (ushort)LineInSourceType.Low, 1500, 33, 41, 45, 50, 52, 55, 58 }, Words(box, 4118, 10));
            Assert.Equal(new ushort[] { (ushort)DefaultLineInSourceType.USB, unchecked((ushort)-70), 1, 2000, 100, 5, 70000 & 0xFFFF, 1, 3, 2,
                unchecked((ushort)-20), 60, 80, 700 }, Words(box, 4129, 14));
            Assert.Equal(1500, sdk.ReqTotalVol(dev, false).Value);
            Assert.Equal(LineInSourceType.BT, sdk.ReqLineInSource(dev, false).Value);
            Assert.Equal(DefaultLineInSourceType.USB, sdk.ReqDefaultLineInSource(dev, false).Value);
            Assert.Equal(-70, sdk.ReqNoiseLevel(dev, false).Value);
            // a head-unit change is found where the write put it
            box.Broadcast(4120, 25);
            Assert.Equal(25, sdk.ReqTotalVol(dev, false).Value);
            Assert.Equal(FailReason.BADPARAM, sdk.WriteLineInSourceVolumn(30, (byte)LineInSourceType.Player, dev).Reason);
            dev.Close();
        }

        [Fact]
        public void Input_types_and_factors_land_and_read_back_into_the_description()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            var desc = dev.DeviceDescription;
            // as InputFactorsView builds it: HIGH_1..HIGH_16, then LOW_1..LOW_16, channel + 1 or 0
            var types = new byte[32];
            types[0] = 1;
            types[16 + 14] = 15;
            Assert.Equal(FailReason.None, sdk.WriteInputChannelInputType(types, dev, false).Reason);
            Assert.Equal(new ushort[] { 1, 0 }, Words(box, 4245, 2));
            Assert.Equal(15, box.Memory[4261 + 14]);

            sdk.SetInputChannelPan(dev, 0, true);
            var factors = Enumerable.Repeat((byte)4, 22).ToArray();
            factors[0] = 14;    // a high input: option 12 is 0 dB
            factors[17] = 3;    // a Bluetooth input: option n is n dB
            Assert.Equal(FailReason.None, sdk.WriteBatchInputFactor(factors, dev, false).Reason);
            Assert.Equal(new ushort[] { 2020, 1 }, Words(box, Scene + 0x32, 2));
            Assert.Equal(2030, box.Memory[Scene + 0x32 + 34]);

            sdk.WriteCommand(dev, 0x10D4 + 1, 2030, true);
            desc.InputChannelDatas[0].InputFactor = 0;
            desc.InputChannelDatas[17].InputFactor = 0;
            Assert.Equal(FailReason.NoError, sdk.ReqBatchInputFactors(desc, dev, false).Reason);
            Assert.Equal(14, desc.InputChannelDatas[0].InputFactor);
            Assert.Equal(3, desc.InputChannelDatas[17].InputFactor);
            Assert.Equal(3, desc.InputChannelDatas[1].ADCTrim);
            Assert.Equal(FailReason.BADPARAM, sdk.WriteInputChannelInputType(new byte[33], dev, false).Reason);
            dev.Close();
        }

        [Fact]
        public void Saving_scene_3_then_loading_it_restores_the_working_scene()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            sdk.WriteGainOutValue(0, 1900, 20, dev);
            sdk.WriteEQ(0, 4, 300, 125, 40, dev);
            sdk.WriteGainMixValue(1, 0, 100, 20, 18, dev);
            Assert.Equal(FailReason.NoError, sdk.SaveToScenario(3, dev).Reason);
            Assert.Equal(3u, sdk.ReadCurrentScenario(dev));
            var saved = Words(box, Scene, 3212);

            sdk.WriteGainOutValue(0, 2100, 20, dev);
            Assert.Equal(FailReason.NoError, sdk.WriteCurrentScenario(1, dev).Reason);
            Assert.Equal(1u, sdk.ReadCurrentScenario(dev));
            Assert.Equal(FailReason.NoError, sdk.WriteCurrentScenario(3, dev).Reason);
            Assert.Equal(saved, Words(box, Scene, 3212));
            Assert.Equal(1900, box.Memory[Scene + 0x2FC]);
            Assert.Equal(3u, sdk.ReadCurrentScenario(dev));

            // the default scene is no current scene
            Assert.Equal(FailReason.NONE, sdk.SaveToDefaultScenario(7, dev).Reason);
            Assert.Equal(saved.Skip(17), Words(box, 0x9000 + 17, 3212 - 17));
            Assert.Equal(3u, sdk.ReadCurrentScenario(dev));
            sdk.WriteGainOutValue(0, 2100, 20, dev);
            Assert.Equal(FailReason.NoError, sdk.SetDefaultSetting(dev).Reason);
            Assert.Equal(1900, box.Memory[Scene + 0x2FC]);
            Assert.Equal(3u, sdk.ReadCurrentScenario(dev));
            Assert.Equal(FailReason.BADPARAM, sdk.WriteCurrentScenario(8, dev).Reason);
            dev.Close();
        }

        [Fact]
        public void A_locked_scene_keeps_its_flag_name_and_password()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            // as DeviceController.SaveToScenario: the lock, then the save
            Assert.Equal(FailReason.NoError, sdk.SetSceneAuth(dev, 3, 1, "夜间模式", "1234", false).Reason);
            Assert.Equal(FailReason.NoError, sdk.SaveToScenario(3, dev).Reason);
            sdk.WriteCurrentScenario(1, dev);

            var auth = (AuthSetting)sdk.RequestSceneAuth(dev, 3, false).Value;
            Assert.Equal(1, auth.Flag);
            Assert.Equal("夜间模式", auth.Name);
            Assert.Equal("1234", auth.Pw);
            Assert.True(auth.IsEncrypted);
            Assert.False(((AuthSetting)sdk.RequestSceneAuth(dev, 1, false).Value).IsEncrypted);

            // a rename keeps the lock; the current scene is renamed in the working scene too
            Assert.Equal(FailReason.NoError, sdk.WriteScenarioName(3, "Day", null, dev, false).Reason);
            auth = (AuthSetting)sdk.RequestSceneAuth(dev, 3, false).Value;
            Assert.Equal("Day", auth.Name);
            Assert.Equal("1234", auth.Pw);
            sdk.WriteScenarioName(1, "Road", null, dev, false);
            sdk.SaveToScenario(2, dev);
            Assert.Equal("Road", ((AuthSetting)sdk.RequestSceneAuth(dev, 2, false).Value).Name);

            // as DeviceController.Import: a scene image written to the working scene and saved
            // without SetSceneAuth brings its own lock
            byte[] image = Sdk(dev).BatchReadCommand(dev, 0x5000, 3212, true);
            sdk.WriteSeqCommand(dev, 0x2000, image, false);
            dev.ReadData(false, 100);
            sdk.SaveToScenario(5, dev);
            Assert.Equal("1234", ((AuthSetting)sdk.RequestSceneAuth(dev, 5, false).Value).Pw);

            Assert.Equal(FailReason.BADLENGTH, sdk.SetSceneAuth(dev, 3, 1, "seventeen bytes!!", "", false).Reason);
            Assert.Equal(FailReason.BADPARAM, sdk.RequestSceneAuth(dev, 0, false).Reason);
            dev.Close();
        }

        [Fact]
        public void Factory_reset_and_update_mode_reach_the_box()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            sdk.WriteGainOutValue(0, 1800, 20, dev);
            sdk.SetSceneAuth(dev, 7, 1, "x", "9", false);
            sdk.SaveToDefaultScenario(7, dev);
            sdk.WriteGainOutValue(0, 2100, 20, dev);
            sdk.SetSceneAuth(dev, 2, 1, "Mine", "42", true);
            sdk.WriteTotalVolumn(900, dev);
            sdk.WriteCommand(dev, 4212, 0x4241, true);

            Assert.Equal(FailReason.NoError, sdk.EnterResetFactoryMode(dev).Reason);
            Assert.Equal(1800, box.Memory[0x4000 + 0x2FC]);
            Assert.Equal(1800, box.Memory[Scene + 0x2FC]);
            Assert.False(((AuthSetting)sdk.RequestSceneAuth(dev, 2, false).Value).IsEncrypted);
            Assert.Equal(1u, sdk.ReadCurrentScenario(dev));
            Assert.Equal(0, sdk.ReqTotalVol(dev, false).Value);
            // the manufacture block outlives a reset
            Assert.Equal(0x4241, box.Memory[4212]);

            Assert.Equal(FailReason.NoError, sdk.EnterUpdateMode(dev).Reason);
            Assert.True(box.UpdateMode);
            Assert.True(dev.DeviceDescription.UpdateEnable);
            dev.Close();
            var again = Connect(box);
            Assert.True(again.DeviceDescription.UpdateEnable);
            again.Close();
        }

        [Fact]
        public void An_upgrade_erases_writes_and_reads_back_its_image()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            // the boot loader's commands are refused outside update mode
            Assert.Equal(FailReason.NOTSUPPORT, sdk.UpgradeBegin(dev).Reason);
            sdk.EnterUpdateMode(dev);

            foreach (string name in new[] { "M1452_6812_v2.bin", "M1452_v3.bin" })
            {
                var image = new byte[0x11000];
                new Random(name.Length).NextBytes(image);
                var progress = new List<int>();
                // as UpdateViewBase.BeginUpdate
                Assert.Equal(FailReason.NoError, sdk.UpgradeBegin(dev).Reason);
                Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 0x8000, 0x8000, 2).Reason);
                Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 0x10000, 0x10000, 3).Reason);
                Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 0x20000, 0x10000, 3).Reason);
                Assert.Equal(FailReason.NoError, sdk.UpgradeWrite(dev, image, 0x8000, image.Length, progress.Add).Reason);
                Assert.Equal(0x8000 + image.Length, progress.Last());

                var attr = Enumerable.Repeat((byte)0xFF, 0x1C).ToArray();
                BitConverter.GetBytes(image.Length).CopyTo(attr, 4);
                attr[0x1A] = (byte)name.Length;
                int sum = attr.Sum(b => b);
                var page = attr.Concat(Encoding.UTF8.GetBytes(name)).ToArray();
                Assert.Equal(FailReason.NoError, sdk.UpgradeWrite(dev, page, 0x4004, page.Length, null).Reason);
                Assert.Equal(FailReason.BADCRC, sdk.UpgradeFinish(dev, sum + 1).Reason);
                Assert.Equal(FailReason.NoError, sdk.UpgradeFinish(dev, sum).Reason);

                Assert.Equal(image, (byte[])sdk.UpgradeRead(dev, 0x8000, image.Length).Value);
                var info = (byte[])sdk.UpgradeReadInfo(dev).Value;
                Assert.Equal(name, ByteArrayUtil.GetString(info, 32, info.Length - 32));
            }
            // the EQ tables' flash, as UpdateView reads it
            Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 458752, 32768, 2).Reason);
            Assert.Equal(8192 * 11, ((byte[])sdk.UpgradeRead(dev, 401408, 8192 * 11).Value).Length);

            Assert.Equal(FailReason.NoError, sdk.UpgradeReboot(dev).Reason);
            Assert.False(box.UpdateMode);
            Assert.False(dev.DeviceDescription.UpdateEnable);
            dev.Close();
        }

        [Fact]
        public void Export_and_ImportDeviceInfo_give_and_take_the_file_layouts()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            var controller = new DeviceController(dev, null, sdk);
            sdk.WriteTotalVolumn(1234, dev);
            sdk.WriteGainOutValue(2, 1980, 20, dev);
            sdk.SetSceneAuth(dev, 3, 0, "Night", "", false);
            sdk.SaveToScenario(3, dev);
            var manufacture = new ManufactureSetting(dev.DeviceDescription) { MCUVersion = "2.1.0", Protocol = "1.3", CustomerIdHigh = 1, CustomerIdLow = 2 };
            sdk.WriteManufactorSetting(manufacture, dev);

            var export = controller.Export(3);
            Assert.Equal(FailReason.NoError, export.Reason);
            var images = (List<byte[]>)export.Value;
            byte[] settings = images[0];
            byte[] scene = images[1];
            Assert.Equal(600, settings.Length);
            Assert.Equal(1234, ByteArrayUtil.GetUShort(settings, 48));
            Assert.Equal(3, ByteArrayUtil.GetUShort(settings, 10));
            // what MainWindowBase's restore checks the file against
            Assert.True(dev.DeviceDescription.DataCompatible(ByteArrayUtil.GetString(settings, 248, 16), ByteArrayUtil.GetString(settings, 196, 16), settings[228], settings[230]));
            Assert.Equal(6424, scene.Length);
            Assert.Equal(1980, ByteArrayUtil.GetUShort(scene, (0x2FC + 4) * 2));
            Assert.Equal("Night", ByteArrayUtil.GetUTF8String(scene, 2, 16));

            settings[4] = 0x5A;
            BitConverter.GetBytes((ushort)777).CopyTo(settings, 48);
            BitConverter.GetBytes((ushort)2050).CopyTo(settings, 424);
            settings[212] = (byte)'Z';
            Assert.Equal(FailReason.NoError, controller.ImportDeviceInfo(settings).Reason);
            Flush(dev);
            Assert.Equal(0x5A, box.Memory[4098]);
            Assert.Equal(777, box.Memory[4120]);
            Assert.Equal(2050, box.Memory[4308]);
            // the manufacture block is not part of a scene file's settings
            Assert.NotEqual('Z', (char)box.Memory[4202]);
            Assert.Throws<ArgumentException>(() => controller.ImportDeviceInfo(new byte[599]));
            dev.Close();
            Assert.Equal(FailReason.DeviceNotConnect, controller.Export(3).Reason);
        }

        [Fact]
        public void Manufacture_settings_go_to_the_box_and_come_back()
        {
            var box = NewBox();
            var dev = Connect(box);
            var sdk = Sdk(dev);
            var controller = new DeviceController(dev, null, sdk);
            var written = new ManufactureSetting(dev.DeviceDescription)
            {
                Protocol = "1.3", CustomerCode = "ACME", CustomerIdHigh = 1, CustomerIdLow = 2, CustomerModel = "DSP-1220",
                MCUVersion = "2.1.0", HardwareModel = "HW-7", BTDefaultVol = 30, OutputCount = 18, InputCount = 20,
                EnableConfigInputTypeByUser = 2, ShowEQCount = 31, ShowSPDIFOut = true, I2S_DO3 = 1, ADCChip = 2, DACChip = 3,
                InputFactorType = 1, DSPPlatform = 4, SPDIFSource = 5, BTClock = 1
            };
            written.inputTypeSettings.First(it => it.InputType == InputType.HIGH_3).Position = 5;
            sdk.WriteCommand(dev, 4292, 1, true);
            Assert.Equal(FailReason.NONE, sdk.WriteManufactorSetting(written, dev).Reason);
            Assert.Equal(1, box.Memory[4292]);
            Assert.Equal(6, box.Memory[4247]);

            var read = (ManufactureSetting)controller.LoadManufactor().Value;
            foreach (var p in typeof(IManufactureSetting).GetProperties().Where(p => p.PropertyType != typeof(List<IInputTypeSetting>)))
            {
                Assert.Equal(p.GetValue(written), p.GetValue(read));
            }
            Assert.Equal(written.inputTypeSettings.Select(it => it.Position), read.inputTypeSettings.Select(it => it.Position));

            // ManufactureView's export: the settings' bytes, then the default scene's image
            sdk.WriteGainOutValue(0, 1700, 20, dev);
            sdk.SaveToDefaultScenario(7, dev);
            var export = (List<byte[]>)controller.ExportManufactor(written).Value;
            Assert.Equal(written.ToBytes(), export[0]);
            Assert.Equal(6424, export[1].Length);
            Assert.Equal(1700, ByteArrayUtil.GetUShort(export[1], 0x2FC * 2));
            dev.Close();
        }

        [Fact]
        public void Every_call_on_the_dummy_device_fails_without_throwing()
        {
            var sdk = new M1452SDK();
            var dev = new HIDDevice(HIDConnectPoint.DummyAttribute, DeviceDescription.DummyDescription, sdk) { IsDummy = true };
            dev.Open(true);
            var desc = dev.DeviceDescription;
            Assert.Null(sdk.ReadAll(desc, dev));
            Assert.Null(sdk.ReadCurrentScenario(dev));
            Assert.Null(sdk.BatchReadCommand(dev, 0x1000, 228, true));
            var results = new List<ErrorEventArgs>()
            {
                sdk.ReqFactoryVersion(desc, dev, true),
                sdk.ReqEnvSetting(null, desc, dev, true),
                sdk.RequestSceneAuth(dev, 1, true),
                sdk.SetSceneAuth(dev, 1, 0, "", "", true),
                sdk.SaveToScenario(1, dev),
                sdk.SaveToDefaultScenario(7, dev),
                sdk.WriteCurrentScenario(1, dev),
                sdk.ClearSetting(dev),
                sdk.SetDefaultSetting(dev),
                sdk.EnterResetFactoryMode(dev),
                sdk.EnterUpdateMode(dev),
                sdk.WriteGainOutValue(0, 2000, 20, dev),
                sdk.WriteEQ(0, 0, 430, 1000, 0, dev),
                sdk.WriteTotalVolumn(100, dev),
                sdk.WriteBatchMute(true, desc, dev, true),
                sdk.WriteBatchInputFactor(new byte[22], dev, false),
                sdk.WriteInputChannelInputType(new byte[32], dev, false),
                sdk.ReqBatchInputFactors(desc, dev, false),
                sdk.WriteScenarioName(1, "a", desc, dev, false),
                sdk.ReqTotalVol(dev, false),
                sdk.ReadBTVersion(dev, false),
                sdk.WriteCommand(dev, 4292, 1, true),
                sdk.WriteSeqCommand(dev, 0x2000, new byte[64], false),
                sdk.UpgradeBegin(dev),
                sdk.UpgradeErase(dev, 0x8000, 0x8000, 2),
                sdk.UpgradeWrite(dev, new byte[100], 0x8000, 100, null),
                sdk.UpgradeRead(dev, 0x8000, 100),
                sdk.UpgradeReadInfo(dev),
                sdk.UpgradeFinish(dev, 0),
                sdk.UpgradeReboot(dev),
            };
            Assert.All(results, r => Assert.Equal(FailReason.DISCONNECT, r.Reason));
        }
    }
}
