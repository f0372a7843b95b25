using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ACME.Base;
using ACME.Data;
using ACME.Device;
using ACME.Interface;
using ACME.ViewModel;
using DspStandIn;
using Xunit;

namespace ACME.Tests
{
    /// <summary>
    /// The device jobs as the program drives them: a change on DevData, or the DeviceController
    /// call a view makes, through DeviceController and M1452SDK to the stand-in box, read back from
    /// the box's words (README's "Address map").
    /// </summary>
    public class DeviceJobTests
    {
        /// <summary>
        /// For example, Gain is 0x2000 + 0x2FC = 0x22FC, and output 7's gain word is 0x22FC + 14
        /// with its mute word right after.
        /// </summary>
        private const int Scene = 0x2000;
        private const int Input = Scene + 0x32;
        private const int Mix = Scene + 0x5E;
        private const int ExtraMix = Scene + 0x1EA;
        private const int Gain = Scene + 0x2FC;
        private const int Output = Scene + 0x320;
        private const int EQ = Scene + 0x440;

        private static BoxContext Connect(DspBox box = null)
        {
            // Passing the same box to two contexts lets the second connect find what the first one
            // left in the box.
            return new BoxContext(box ?? BoxContext.NewBox());
        }

        /// <summary>
        /// As MainWindowBase's PutToScene confirms the save dialog: name, lock and password into the
        /// scene's auth, then the save.
        /// </summary>
        private static ErrorEventArgs SaveScene(BoxContext ctx, uint sceneNo, string name, string pw = null)
        {
            // sceneNo counts from 1, so scene 2 uses Auth[1] and ScenarioName[1].
            AuthSetting auth = ctx.Data.Auth[(int)sceneNo - 1];
            ctx.Data.ScenarioName[(int)sceneNo - 1] = auth.Name = name;
            // Flag 1 marks a scene saved with a password; after a reconnect such a scene reads
            // back as encrypted and locked.
            auth.Flag = (byte)(pw == null ? 0 : 1);
            auth.Pw = pw ?? "";
            return ctx.DC.SaveToScenario(sceneNo);
        }

        #region Start: connect, demo
        [Fact]
        public void Connecting_reads_the_box_scenes_and_settings_into_DevData()
        {
            var box = BoxContext.NewBox();
            // The using block closes the first device before the second context connects to the
            // same box.
            using (var first = Connect(box))
            {
                first.Data.TotalVolumn = 777;
                first.Data.OutputChannelDatas[3].ChannelGain.Gain = 1950;
                // Scene 1 is saved last, so it becomes the current scene that the second context
                // reads.
                SaveScene(first, 2, "Road", "12");
                SaveScene(first, 1, "Home");
            }

            using var ctx = Connect(box);
            Assert.True(ctx.Device.ActualConnected);
            // the box's identity, as the About box shows it
            var d = ctx.Data.DataDescription;
            Assert.Equal(0x0101, d.CustomerId);
            Assert.Equal("1.3", d.Protocol);
            // ProtocolVersion packs major 1 and minor 3 as the hex digits of 0x13.
            Assert.Equal(0x13u, d.ProtocolVersion);
            Assert.Equal("DSP-1220", d.DisplayModelString);
            Assert.Equal("2.1.0", d.MCUVersion);
            Assert.Equal(new Version(2, 1, 0), d.FirmwareVersion);
            Assert.Equal("BT-5.0", d.BTVersion);
            // The volume and the gain saved into scene 1 come back because scene 1 is current and
            // has no password.
            Assert.Equal(777, ctx.Data.TotalVolumn);
            Assert.Equal(1950u, ctx.Data.OutputChannelDatas[3].ChannelGain.Gain);
            Assert.Equal(1u, ctx.Data.CurrentScenario);
            Assert.Equal("Home", ctx.Data.Auth[0].Name);
            Assert.Equal("Road", ctx.Data.ScenarioName[1]);
            // Scene 2 was saved with a password, so it reads back encrypted and not yet unlocked.
            Assert.True(ctx.Data.Auth[1].IsEncrypted);
            Assert.False(ctx.Data.Auth[1].IsUnLock);

            // data holding fewer scenes' auth than the box has is not copied in half silently
            var dto = new DataDTO(d.GainInCount, d.GainOutCount, d.EQCount, d.MCUVersion);
            // Only 3 auth entries remain; Clone then indexes past them and throws instead of
            // copying part of the data.
            dto.Auth = dto.Auth.Take(3).ToArray();
            Assert.Throws<IndexOutOfRangeException>(() => ctx.Data.Clone(dto, false, false));
        }

        [Fact]
        public void Demo_mode_edits_offline_without_a_box()
        {
            using var ctx = new BoxContext();
            // There is no box, so ConstructContext built the dummy device with the demo layout.
            Assert.True(ctx.Device.IsDummy);
            Assert.False(ctx.Device.ActualConnected);
            Assert.Equal(18u, ctx.Data.OutCount);

            var channel = ctx.Data.OutputChannelDatas[0];
            // These edits change only the data; each path below reports why nothing left the
            // program.
            channel.ChannelGain.Gain = 1900;
            channel.EQDatas[3].Gain = 40;
            channel.OutputType = OutputType.FrontLeftH;
            Assert.Equal(1900u, channel.ChannelGain.Gain);
            // nothing goes out: a queued write, an exchange, a read, a file export
            Assert.Equal(FailReason.DISCONNECT, ctx.DC.WriteGainOutValue(0, 1900).Reason);
            Assert.Equal(FailReason.DISCONNECT, ctx.DC.SaveToScenario(1).Reason);
            Assert.Equal(FailReason.NotMatchedSDK, ctx.DC.ReadCurrentData().Reason);
            Assert.Equal(FailReason.DeviceNotConnect, ctx.DC.Export(1).Reason);
            // offline, the device defaults are set on the data alone
            Assert.Equal(FailReason.NoError, ctx.DC.SetDefaultSetting().Reason);
            // The default output type is EMPTY, so the FrontLeftH set above is gone.
            Assert.Equal(OutputType.EMPTY, channel.OutputType);
        }
        #endregion

        #region Box: upgrade, EQ flash, factory reset
        [Fact]
        public void Firmware_upgrade_in_update_mode_writes_the_image_and_its_name()
        {
            using var ctx = Connect();
            // The update-mode flag is set in the box at once, but the description only learns of
            // it after the rescan below.
            Assert.Equal(FailReason.NoError, ctx.DC.EnterUpdateMode().Reason);
            // the box comes back in update mode: removed, then found again
            ctx.Device.Close();
            // The rescan reuses the controller and points it at the device found again.
            ctx.ConstructContext(true);
            Assert.True(ctx.Device.DeviceDescription.UpdateEnable);

            // as UpdateViewBase.BeginUpdate
            IDeviceSDK sdk = ctx.Controller.SDK;
            IAudioDevice dev = ctx.ActiveDevice;
            var image = new byte[0x11000];
            // A fixed seed gives the same image on every run.
            new Random(3).NextBytes(image);
            Assert.Equal(FailReason.NoError, sdk.UpgradeBegin(dev).Reason);
            Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 0x8000, 0x8000, 2).Reason);
            Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 0x10000, 0x10000, 3).Reason);
            Assert.Equal(FailReason.NoError, sdk.UpgradeWrite(dev, image, 0x8000, image.Length, null).Reason);
            byte[] name = Encoding.UTF8.GetBytes("M1452_6812_v2.bin");
            var attr = Enumerable.Repeat((byte)0xFF, 0x1C).ToArray();
            attr[0x1A] = (byte)name.Length;
            Assert.Equal(FailReason.NoError, sdk.UpgradeWrite(dev, attr.Concat(name).ToArray(), 0x4004, 0x1C + name.Length, null).Reason);
            Assert.Equal(FailReason.NoError, sdk.UpgradeFinish(dev, attr.Sum(b => b)).Reason);

            Assert.Equal(image, (byte[])sdk.UpgradeRead(dev, 0x8000, image.Length).Value);
            // what UpdateViewBase.ReScan reads and the context's MustUpgrade is asked about
            var info = (byte[])sdk.UpgradeReadInfo(dev).Value;
            // The file name starts 32 bytes into what UpgradeReadInfo returns.
            Assert.Equal("M1452_6812_v2.bin", ByteArrayUtil.GetString(info, 32, info.Length - 32));
            Assert.Equal(FailReason.NoError, sdk.UpgradeReboot(dev).Reason);
            // After the reboot, UpdateEnable is already false without a rescan.
            Assert.False(ctx.Device.DeviceDescription.UpdateEnable);
        }

        [Fact]
        public void EQ_flash_is_erased_written_and_read_back_as_UpdateView_does()
        {
            using var ctx = Connect();
            ctx.DC.EnterUpdateMode();
            IDeviceSDK sdk = ctx.Controller.SDK;
            IAudioDevice dev = ctx.ActiveDevice;
            // 8192 × 11 = 90112 bytes, written from 401408 (0x62000), so the file ends at 491520
            // (0x78000).
            var eq = new byte[8192 * 11];
            new Random(5).NextBytes(eq);
            // the 8-channel layout: two regions erased, the file written at 401408 in 4 KB blocks
            Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 401408, 65536, 3).Reason);
            Assert.Equal(FailReason.NoError, sdk.UpgradeErase(dev, 458752, 32768, 2).Reason);
            // 90112 is exactly 22 blocks of 4096, so every block here is full. Results per block
            // are not checked; the final read-back catches any loss.
            for (int offset = 0; offset < eq.Length; offset += 4096)
            {
                sdk.UpgradeWrite(dev, eq.Skip(offset).Take(4096).ToArray(), 401408 + offset, Math.Min(4096, eq.Length - offset), null);
            }
            Assert.Equal(eq, (byte[])sdk.UpgradeRead(dev, 401408, eq.Length).Value);
        }

        [Fact]
        public void Factory_reset_brings_back_the_default_scene_and_reconnects()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1800;
            Assert.Equal(FailReason.NONE, ctx.DC.SaveToDefaultScenario(7).Reason);
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 2100;
            SaveScene(ctx, 2, "Mine", "42");
            var before = ctx.Device;

            Assert.Equal(FailReason.NoError, ctx.DC.EnterResetFactoryMode().Reason);
            // A new device object shows that the reset ended with a reconnect.
            Assert.NotSame(before, ctx.Device);
            Assert.True(ctx.Device.ActualConnected);
            Assert.Equal(1800u, ctx.Data.OutputChannelDatas[0].ChannelGain.Gain);
            Assert.Equal(1u, ctx.Data.CurrentScenario);
            // Scene 2's password is gone after the reset.
            Assert.False(ctx.Data.Auth[1].IsEncrypted);
        }
        #endregion

        #region Output channel: EQ, filters, gain, through, pan, delay, type, reset
        [Fact]
        public void An_EQ_band_edit_and_a_reset_of_all_bands_reach_the_box()
        {
            using var ctx = Connect();
            var channel = ctx.Data.OutputChannelDatas[5];
            // The first assert shows the words stored as frequency, Q, gain: 16000, 430, -35.
            // Channel 5 band 30 lies at EQ + 5 × 96 + 30 × 3.
            channel.EQDatas[30].BatchSet(430, 16000, -35);
            channel.EQDatas[2].Gain = 60;
            ctx.Flush();
            Assert.Equal(new ushort[] { 16000, 430, unchecked((ushort)-35) }, ctx.Words(EQ + 5 * 96 + 30 * 3, 3));
            Assert.Equal(60, ctx.Box.Memory[EQ + 5 * 96 + 2 * 3 + 2]);

            // as MainWindowBase.ResetAllEQ: defaults set quietly, then the channel in one batch
            ctx.DC.WorkingState = DeviceWorkingState.Sending;
            foreach (var band in channel.EQDatas)
            {
                band.SetAllDefault();
            }
            ctx.DC.WorkingState = DeviceWorkingState.Free;
            Assert.Equal(FailReason.NoError, ctx.DC.WriteBatchEQ(5).Reason);
            // After the reset the band holds its default frequency and Q, and a gain of 0.
            Assert.Equal(new ushort[] { (ushort)channel.EQDatas[30].DefaultFrequency, (ushort)channel.EQDatas[30].DefaultQ, 0 },
                ctx.Words(EQ + 5 * 96 + 30 * 3, 3));
        }

        [Fact]
        public void Filter_type_frequency_and_slope_reach_the_box_and_the_wrong_family_is_refused()
        {
            using var ctx = Connect();
            var channel = ctx.Data.OutputChannelDatas[2];
            channel.Hpf.BatchSet(FilterType.HighPass, 3500, FilterSloperValue.db24);
            channel.Lpf.FilterType = FilterType.LowPass;
            channel.Lpf.Frequency = 18000;
            ctx.Flush();
            // Words 7 to 11 of an output block are HPF type, HPF frequency, HPF slope, LPF type
            // and LPF frequency.
            Assert.Equal(new ushort[] { (ushort)FilterType.HighPass, 3500, (ushort)FilterSloperValue.db24, (ushort)FilterType.LowPass, 18000 },
                ctx.Words(Output + 2 * 16 + 7, 5));
            // The high-pass slot refuses a low-pass type and the low-pass slot refuses a
            // high-bypass type, with OutofRangeParamter in both cases.
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.WriteHPF(2, FilterType.LowPass, 100, FilterSloperValue.db12).Reason);
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.WriteLPF(2, FilterType.HighBypass, 100, FilterSloperValue.db12).Reason);
        }

        [Fact]
        public void Output_gain_mute_and_mute_all_reach_the_box()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[7].ChannelGain.Gain = 1950;
            ctx.Data.OutputChannelDatas[7].ChannelGain.Mute = true;
            ctx.Flush();
            // Each output has a gain word and a mute word side by side; mute is stored as 1.
            Assert.Equal(new ushort[] { 1950, 1 }, ctx.Words(Gain + 2 * 7, 2));

            Assert.Equal(FailReason.NoError, ctx.DC.WriteMuteAll(true).Reason);
            // Mute-all sets all 18 mute words in the box and the Mute flag on every channel in the
            // data.
            Assert.All(Enumerable.Range(0, 18), ch => Assert.Equal(1, ctx.Box.Memory[Gain + 2 * ch + 1]));
            Assert.All(ctx.Data.OutputChannelDatas, ch => Assert.True(ch.ChannelGain.Mute));
            // Outputs are numbered 0 to 17, so 18 is refused.
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.WriteGainOutValue(18, 2000).Reason);
        }

        [Fact]
        public void Through_per_channel_and_for_all_reaches_the_box()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[4].Through = true;
            ctx.Flush();
            // Word 0 of an output block is its through flag; neighbour 5 stays 0.
            Assert.Equal(1, ctx.Box.Memory[Output + 4 * 16]);
            Assert.Equal(0, ctx.Box.Memory[Output + 5 * 16]);

            Assert.Equal(FailReason.NoError, ctx.DC.WriteThroughAll(true).Reason);
            Assert.All(Enumerable.Range(0, 18), ch => Assert.Equal(1, ctx.Box.Memory[Output + 16 * ch]));
            Assert.All(ctx.Data.OutputChannelDatas, ch => Assert.True(ch.Through));
        }

        [Fact]
        public void Output_pan_and_input_pan_reach_the_box()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[1].Pan = -7;
            // MixGainView's input row checkbox
            ctx.Data.DataDescription.InputChannelDatas[2].Pan = true;
            ctx.Flush();
            // Word 2 of output 1 holds the pan, -7 stored as the two's-complement 0xFFF9.
            Assert.Equal(unchecked((ushort)-7), ctx.Box.Memory[Output + 16 + 2]);
            // Inputs take 2 words each, and input 2's pan flag is the second of them.
            Assert.Equal(1, ctx.Box.Memory[Input + 2 * 2 + 1]);
        }

        [Fact]
        public void The_delay_calculator_holds_nearer_speakers_back_100_steps_a_millisecond()
        {
            using var ctx = Connect();
            // as DelayCalc: distances in cm, then Save sets every channel's delay
            var calc = new DelayCalcViewModel(ctx.Data.DataDescription);
            calc.DelayOfChannel.ForEach(d => d.Distance = 100);
            // Channel 1 is 34 cm and channel 2 is 68 cm nearer than the 100 cm of the rest, so
            // they get 100 and 200 steps. The farthest channels get 0.
            calc.DelayOfChannel[1].Distance = 66;
            calc.DelayOfChannel[2].Distance = 32;
            foreach (var channel in ctx.Data.OutputChannelDatas)
            {
                // OutputChannelNo picks each channel's row in the calculator.
                channel.Delay = calc.DelayOfChannel[(int)channel.OutputChannelNo].Delay;
            }
            ctx.Flush();
            // 34 cm is 1 ms, 100 steps, as DelayConvetor shows it
            Assert.Equal(new ushort[] { 0, 100, 200 }, new[] { 0, 1, 2 }.Select(ch => ctx.Box.Memory[Output + 16 * ch + 1]));

            // with inches chosen, 13.3858 in is 1 ms
            calc.DelayUnit = "inch";
            // 13.3858 inches is 34 cm, so channel 1 is again 1 ms nearer than the others, which
            // are now read as 100 inches.
            calc.DelayOfChannel[1].Distance = 100 - 13.3858;
            Assert.Equal(100u, calc.DelayOfChannel[1].Delay);
        }

        [Fact]
        public void A_delay_link_group_moves_its_channels_together()
        {
            using var ctx = Connect();
            // Channel 1 starts 50 steps ahead of channel 0 before the two are grouped.
            ctx.Data.OutputChannelDatas[1].Delay = 50;
            // as DelayPage_OneGroup: channels put into group 1, the delay group started
            ctx.Vm.SyncDelayGroupVM.SetChToGroup(0, "1");
            ctx.Vm.SyncDelayGroupVM.SetChToGroup(1, "1");
            ctx.Vm.StartDelaySync();
            // Channel 0 moves by +300, and the group moves channel 1 by the same +300, from 50 to
            // 350. Channel 2 is not in the group and stays at 0.
            ctx.Data.OutputChannelDatas[0].Delay = 300;
            ctx.Flush();
            Assert.Equal(350u, ctx.Data.OutputChannelDatas[1].Delay);
            Assert.Equal(new ushort[] { 300, 350, 0 }, new[] { 0, 1, 2 }.Select(ch => ctx.Box.Memory[Output + 16 * ch + 1]));
        }

        [Fact]
        public void An_output_role_sets_the_type_its_mix_column_and_its_filters()
        {
            using var ctx = Connect();
            var channel = ctx.Data.OutputChannelDatas[4];
            // The low-pass type is set before the role, so the role's filter frequencies land on
            // an active low-pass.
            channel.Lpf.FilterType = FilterType.LowPass;
            channel.OutputType = OutputType.FrontLeftH;
            ctx.Flush();
            // Words 3 to 6 of an output block hold the role and its position, side and band.
            Assert.Equal(new ushort[] { (ushort)OutputType.FrontLeftH, (ushort)Pos.Front, (ushort)Side.FrontLeft, (ushort)Freq.H },
                ctx.Words(Output + 4 * 16 + 3, 4));
            // a left role takes the left inputs (HIGH_1 at source 0) at 0 dB, the right ones off
            Assert.Equal(2000, ctx.Box.Memory[Mix + 4 * 22 + 0]);
            Assert.Equal(0, ctx.Box.Memory[Mix + 4 * 22 + 1]);
            // The H role puts 3500 in the HPF frequency word and 20000 in the LPF frequency word.
            Assert.Equal(3500, ctx.Box.Memory[Output + 4 * 16 + 8]);
            Assert.Equal(20000, ctx.Box.Memory[Output + 4 * 16 + 11]);

            // a subwoofer takes both sides at -6 dB and the subwoofer band; None (custom) clears
            // the column
            channel.OutputType = OutputType.SUB;
            ctx.Flush();
            // -6 dB is 2000 - 60 = 1940 on both sides.
            Assert.Equal(new ushort[] { 1940, 1940 }, ctx.Words(Mix + 4 * 22, 2));
            Assert.Equal(new ushort[] { 20, 80 }, new[] { 8, 11 }.Select(k => ctx.Box.Memory[Output + 4 * 16 + k]));
            channel.OutputType = OutputType.None;
            ctx.Flush();
            Assert.Equal(new ushort[] { 0, 0 }, ctx.Words(Mix + 4 * 22, 2));
        }

        [Fact]
        public void Device_default_and_clear_reach_the_box_and_are_read_back()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1800;
            // The default scene now holds 1800 for output 0; the edits after it are what
            // SetDefaultSetting must undo.
            ctx.DC.SaveToDefaultScenario(7);
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 2100;
            ctx.Data.OutputChannelDatas[0].OutputType = OutputType.FrontLeftH;

            Assert.Equal(FailReason.NoError, ctx.DC.SetDefaultSetting().Reason);
            Assert.Equal(1800u, ctx.Data.OutputChannelDatas[0].ChannelGain.Gain);
            // The box's working scene takes the default back too, not only the data.
            Assert.Equal(1800, ctx.Box.Memory[Gain]);

            ctx.Data.OutputChannelDatas[0].OutputType = OutputType.FrontLeftH;
            Assert.Equal(FailReason.NoError, ctx.DC.ClearSetting().Reason);
            Assert.Equal(OutputType.EMPTY, ctx.Data.OutputChannelDatas[0].OutputType);
            // Clearing zeroes every mix gain in the data.
            Assert.All(ctx.Data.InoutChannelDatas, g => Assert.Equal(0u, g.Gain));
        }
        #endregion

        #region Inputs: mix, configuration, sources, volumes, options
        [Fact]
        public void Mix_gains_and_the_extra_outputs_reach_the_box()
        {
            using var ctx = Connect();
            uint outs = ctx.Data.OutCount;
            // The data is input-major (input 3, output 7 at 3 × outs + 7), while the box is
            // output-major: column 7, row 3, at Mix + 7 × 22 + 3.
            ctx.Data.InoutChannelDatas[3 * outs + 7].Gain = 1500;
            ctx.Data.ExtraMixGain[1][4].Gain = 1800;
            ctx.Flush();
            Assert.Equal(1500, ctx.Box.Memory[Mix + 7 * 22 + 3]);
            // Extra output 1's row starts 22 words after ExtraMix, and source 4 lies 4 words
            // further on.
            Assert.Equal(1800, ctx.Box.Memory[ExtraMix + 22 + 4]);
            // These arguments lie outside the extra mix and are refused.
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.WriteExtraGainMixValue(0, 2, 100).Reason);
        }

        [Fact]
        public void Input_configuration_is_written_and_the_dialog_reads_the_box_factors()
        {
            using var ctx = Connect();
            // as InputFactorsView saves: a byte a slot (HIGH_1.., LOW_1..), channel + 1 or 0
            var types = new byte[32];
            types[0] = 1;
            types[16 + 14] = 15;
            // This call reports success as FailReason.None.
            Assert.Equal(FailReason.None, ctx.DC.WriteInputChannelInputType(types).Reason);
            // The 16 high slots start at word 4245 and the 16 low slots follow at 4261, so LOW_15
            // is word 4261 + 14.
            Assert.Equal(new ushort[] { 1, 0 }, ctx.Words(4245, 2));
            Assert.Equal(15, ctx.Box.Memory[4261 + 14]);

            var factors = Enumerable.Repeat((byte)4, 22).ToArray();
            factors[0] = 14;    // a high input: option 12 is 0 dB
            factors[17] = 3;    // a Bluetooth input: option n is n dB
            Assert.Equal(FailReason.None, ctx.DC.WriteInputFactors(factors, 0).Reason);
            // Option 14 on a high input, where 12 is 0 dB, is +2 dB, so the code is 2000 + 20 =
            // 2020.
            Assert.Equal(2020, ctx.Box.Memory[Input]);
            // Input 17 uses 2 words per input and sits at Input + 34; option 3 is +3 dB, so the
            // code is 2030.
            Assert.Equal(2030, ctx.Box.Memory[Input + 2 * 17]);

            // the trims the head unit or a last session left, as InputFactorsView opens
            ctx.SDK.WriteCommand(ctx.Device, 0x10D4 + 1, 2030, true);
            var inputs = ctx.Data.DataDescription.InputChannelDatas;
            // The factors are zeroed first, so the values checked next can only have come from the
            // box.
            inputs[0].InputFactor = inputs[17].InputFactor = 0;
            Assert.Equal(FailReason.NoError, ctx.DC.ReadInputFactors().Reason);
            Assert.Equal(14, inputs[0].InputFactor);
            Assert.Equal(3, inputs[17].InputFactor);
            Assert.Equal(3, inputs[1].ADCTrim);
        }

        [Fact]
        public void Sources_default_source_and_source_volumes_reach_the_box()
        {
            using var ctx = Connect();
            ctx.Data.DefaultLineInSource = DefaultLineInSourceType.USB;
            ctx.Data.LineInSource = LineInSourceType.BT;
            ctx.Data.AuxLineInSource = LineInSourceType.Low;
            ctx.Data.AllowLineInSources.First(s => s.SrcType == LineInSourceType.USB).Vol = 41;
            ctx.Data.BTLineInVol = 50;
            ctx.Flush();
            // Word 4118 holds the line-in source and 4119 the aux source.
            Assert.Equal(new ushort[] { (ushort)LineInSourceType.BT, (ushort)LineInSourceType.Low }, ctx.Words(4118, 2));
            Assert.Equal((ushort)DefaultLineInSourceType.USB, ctx.Box.Memory[4129]);
            // 4124 holds the Bluetooth volume and 4125 the USB volume.
            Assert.Equal(50, ctx.Box.Memory[4124]);
            Assert.Equal(41, ctx.Box.Memory[4125]);
            // a source without a volume word is refused, not written elsewhere
            Assert.Equal(FailReason.BADPARAM, ctx.DC.WriteLineInSourceVolume(30, (byte)LineInSourceType.Player).Reason);
        }

        [Fact]
        public void Master_volume_reaches_the_box()
        {
            using var ctx = Connect();
            ctx.Data.TotalVolumn = 1500;
            ctx.Flush();
            // Word 4120 holds the master volume.
            Assert.Equal(1500, ctx.Box.Memory[4120]);
        }

        [Fact]
        public void Bass_volume_and_bass_boost_reach_the_box()
        {
            using var ctx = Connect();
            ctx.Data.SuperBaseVol = 33;
            ctx.Data.BaseIncEQ.GainBak = -20;
            ctx.Data.BaseIncEQ.BatchSet(700, 80, 60);
            ctx.Flush();
            // Word 4121 holds the bass volume.
            Assert.Equal(33, ctx.Box.Memory[4121]);
            // GainBak comes first, then BatchSet's three values in the reverse of their argument
            // order.
            Assert.Equal(new ushort[] { unchecked((ushort)-20), 60, 80, 700 }, ctx.Words(4139, 4));
        }

        [Fact]
        public void Box_options_reach_the_box_and_OTG_only_where_allowed()
        {
            using var ctx = Connect();
            ctx.Data.NoiseLevel = -70;
            ctx.Data.NoiseLevelEnable = true;
            // the attach time is never below the detach time
            ctx.Data.SetNoiseLevelTime(50, 100);
            ctx.Data.BootVoiceDelay = 5;
            ctx.Data.PWMFrequency = 70000;
            ctx.Data.MainSourceDec = 3;
            ctx.Data.SPDIFUseType = 2;
            ((DeviceDescription)ctx.Data.DataDescription).OTGChargeEnabled = true;
            ctx.Flush();
            // The 32-bit PWM frequency takes two words, low first: 70000 is 4464 and 1. The attach
            // time of 50 was raised to the detach time of 100.
            Assert.Equal(new ushort[] { unchecked((ushort)-70), 1, 100, 100, 5, 70000 & 0xFFFF, 70000 >> 16, 3, 2 }, ctx.Words(4130, 9));
            // this box allows no OTG charging
            Assert.Equal(0, ctx.Box.Memory[4292]);
        }
        #endregion

        #region Sync groups
        [Fact]
        public void A_started_pair_sync_makes_the_partner_follow_the_gain()
        {
            using var ctx = Connect();
            // as MainWindowBase.ShowPairSyncSetting, accepted
            ctx.Vm.SyncPairGroupVM.SetPairGroup(ctx.Data);
            ctx.Vm.SyncPairGroupVM.StartSync(ctx.Data);
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1900;
            ctx.Flush();
            Assert.Equal(1900u, ctx.Data.OutputChannelDatas[1].ChannelGain.Gain);
            Assert.Equal(new ushort[] { 1900, 1900, 0 }, new[] { 0, 1, 2 }.Select(ch => ctx.Box.Memory[Gain + 2 * ch]));
        }
        #endregion

        #region Scenes and files
        [Fact]
        public void Loading_a_scene_makes_it_the_box_working_scene_and_reads_it()
        {
            using var ctx = Connect();
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1800;
            SaveScene(ctx, 3, "Three");
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 2100;
            // Scene 1 is saved last, so the box starts this fact on scene 1 with 2100.
            SaveScene(ctx, 1, "One");

            // Loading scene 3 makes the box's working scene and the data both hold its 1800.
            Assert.Equal(FailReason.NoError, ctx.DC.SetCurrentScenario(3, false).Reason);
            Assert.Equal(3u, ctx.Data.CurrentScenario);
            Assert.Equal(1800u, ctx.Data.OutputChannelDatas[0].ChannelGain.Gain);
            Assert.Equal(1800, ctx.Box.Memory[Gain]);
            // Scene 7, the default scene, cannot be made current.
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.SetCurrentScenario(7, false).Reason);
        }

        [Fact]
        public void A_saved_scene_keeps_its_lock_and_a_long_name_is_cut_at_a_character()
        {
            using var ctx = Connect();
            // 18 UTF-8 bytes: the field holds 16
            Assert.Equal(FailReason.NoError, SaveScene(ctx, 3, "高速公路夜间", "1357").Reason);
            // Saving a scene makes it the current one.
            Assert.Equal(3u, ctx.Data.CurrentScenario);

            Assert.Equal(FailReason.NoError, ctx.DC.ReadSceneInfo(3).Reason);
            Assert.Equal("高速公路夜", ctx.Data.Auth[2].Name);
            Assert.Equal(1, ctx.Data.Auth[2].Flag);
            Assert.Equal("1357", ctx.Data.Auth[2].Pw);
            // Scenes count from 1, so scene 0 is refused.
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.ReadSceneInfo(0).Reason);
        }

        [Fact]
        public void A_locked_scene_loads_its_data_only_after_the_password()
        {
            var box = BoxContext.NewBox();
            using (var first = Connect(box))
            {
                first.Data.OutputChannelDatas[0].ChannelGain.Gain = 1800;
                SaveScene(first, 3, "Kids", "42");
                first.Data.OutputChannelDatas[0].ChannelGain.Gain = 2100;
                SaveScene(first, 1, "One");
            }

            using var ctx = Connect(box);
            // The load is refused until unlocked, and the data keeps scene 1's 2100.
            Assert.Equal(FailReason.NeedUnlock, ctx.DC.SetCurrentScenario(3, false).Reason);
            Assert.Equal(2100u, ctx.Data.OutputChannelDatas[0].ChannelGain.Gain);
            // as MainWindowBase's OnCheckAuth with the right password, then ReadDataAfterUnlock
            AuthSetting auth = ctx.Data.Auth[2];
            Assert.Equal("42", auth.Pw);
            // IsUnLock is set directly, standing in for the password check. The working-data read
            // that ConstructContext skips for a locked scene now goes through.
            auth.IsUnLock = true;
            Assert.Equal(FailReason.NoError, ctx.DC.ReadCurrentData().Reason);
            Assert.Equal(1800u, ctx.Data.OutputChannelDatas[0].ChannelGain.Gain);
        }

        [Fact]
        public void Export_all_gives_the_header_then_every_scene_in_order()
        {
            using var ctx = Connect();
            for (uint n = 1; n <= 6; n++)
            {
                // Scene n carries gain 1900 + n on output 0, so each block can be told apart.
                ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1900 + n;
                SaveScene(ctx, n, "S" + n);
            }

            var export = ctx.DC.Export(null);
            Assert.Equal(FailReason.NoError, export.Reason);
            var blocks = (List<byte[]>)export.Value;
            // what MainWindowBase.RestoreFromFile takes as a whole-box file: block i is scene i + 1
            Assert.Equal(600 + 6 * 6424, blocks.Sum(b => b.Length));
            for (int n = 1; n <= 6; n++)
            {
                // Block 0 is the header. The gain sits at byte 0x2FC × 2 of a scene block, and the
                // scene name sits as UTF-8 at bytes 2 to 17.
                Assert.Equal(1900 + n, ByteArrayUtil.GetUShort(blocks[n], 0x2FC * 2));
                Assert.Equal("S" + n, ByteArrayUtil.GetUTF8String(blocks[n], 2, 16));
            }
        }

        [Fact]
        public void A_scene_file_imports_with_its_settings_name_and_lock()
        {
            using var ctx = Connect();
            // the identity a box is given in the factory, which a file must match
            ctx.DC.WriteManufactorSetting(new ManufactureSetting(ctx.Data.DataDescription) { MCUVersion = "2.1.0", Protocol = "1.3", CustomerIdHigh = 1, CustomerIdLow = 1 });
            ctx.Data.TotalVolumn = 1234;
            ctx.Data.OutputChannelDatas[2].ChannelGain.Gain = 1980;
            SaveScene(ctx, 2, "Night", "7");
            var file = (List<byte[]>)ctx.DC.Export(2).Value;
            byte[] header = file[0], scene = file[1];
            // The header holds the version at byte 248, the protocol at byte 196, and the
            // customer-id bytes at 228 and 230, in the order DataCompatible takes them.
            Assert.True(ctx.Data.DataDescription.DataCompatible(ByteArrayUtil.GetString(header, 248, 16), ByteArrayUtil.GetString(header, 196, 16), header[228], header[230]));
            // The volume is changed after the export, so the 1234 checked later can only come from
            // the imported header.
            ctx.Data.TotalVolumn = 500;
            // Byte 212 is word 106 of the settings page, 0x1000 + 106 = 4202, inside the
            // manufacture words.
            header[212] = (byte)'Z';

            // as MainWindowBase.RestoreFromFile into scene 4: the scene, the settings, then the
            // auth read back for the menus
            Assert.Equal(FailReason.NoError, ctx.DC.Import(4, scene).Reason);
            Assert.Equal(FailReason.NoError, ctx.DC.ImportDeviceInfo(header).Reason);
            Assert.Equal(FailReason.NoError, ctx.DC.ReadAuthInfo().Reason);
            // Scene 4 takes the name and password of the imported scene 2, and it starts locked.
            Assert.Equal("Night", ctx.Data.Auth[3].Name);
            Assert.True(ctx.Data.Auth[3].IsEncrypted);
            Assert.False(ctx.Data.Auth[3].IsUnLock);
            ctx.Flush();
            Assert.Equal(1234, ctx.Box.Memory[4120]);
            // Scene 4 lies at 0x2000 + 4 × 0x1000 = 0x6000; output 2's gain is at 0x2FC + 4 within
            // it.
            Assert.Equal(1980, ctx.Box.Memory[DspBox.SceneAddress(4) + 0x2FC + 2 * 2]);
            // the manufacture block is not part of a scene file's settings
            Assert.NotEqual('Z', (char)ctx.Box.Memory[4202]);

            // a whole image (no scene number): its three blocks go to scenes 1 to 3
            Assert.Equal(FailReason.NoError, ctx.DC.Import(null, scene.Concat(scene).Concat(scene).ToArray()).Reason);
            // Scenes 1 and 3, the first and last of the three blocks, are checked.
            Assert.All(new[] { 1, 3 }, n => Assert.Equal(1980, ctx.Box.Memory[DspBox.SceneAddress(n) + 0x2FC + 2 * 2]));
            // a scene that cannot be saved into is a failed import
            Assert.Equal(FailReason.OutofRangeParamter, ctx.DC.Import(7, scene).Reason);
            // One byte short of a 6424-byte scene is rejected with an ArgumentException, not a
            // failure reason.
            Assert.Throws<ArgumentException>(() => ctx.DC.Import(4, new byte[6423]));
            // One byte short of the 600-byte header is rejected the same way.
            Assert.Throws<ArgumentException>(() => ctx.DC.ImportDeviceInfo(new byte[599]));
        }
        #endregion

        #region Factory settings and backup
        [Fact]
        public void Factory_settings_are_written_exported_and_read_back_as_ManufactureView_does()
        {
            using var ctx = Connect();
            var desc = ctx.Data.DataDescription;
            var written = new ManufactureSetting(desc)
            {
                Protocol = "1.3", CustomerCode = "ACME", CustomerIdHigh = 1, CustomerIdLow = 1, CustomerModel = "DSP-1220",
                MCUVersion = "2.1.0", HardwareModel = "HW-7", BTDefaultVol = 30, OutputCount = 18, InputCount = 20,
                EnableConfigInputTypeByUser = 2, ShowEQCount = 31, ShowSPDIFOut = true, I2S_DO3 = 1, ADCChip = 2, DACChip = 3,
                InputFactorType = 1, DSPPlatform = 4, SPDIFSource = 5, BTClock = 1
            };
            written.inputTypeSettings.First(it => it.InputType == InputType.HIGH_3).Position = 5;
            // the block has 16 high and 16 low slots: no 17th or 18th input takes LOW_1's or
            // Bluetooth's slot
            written.inputTypeSettings.First(it => it.InputType == InputType.LOW_1).Position = 2;
            written.inputTypeSettings.First(it => it.InputType == InputType.Bluetooth).Position = 4;
            // This write reports success as FailReason.NONE.
            Assert.Equal(FailReason.NONE, ctx.DC.WriteManufactorSetting(written).Reason);

            // the settings page as the backup reads it, opened as the dialog opens a file
            var page = new byte[600];
            // 228 words are 456 bytes; the rest of the 600-byte buffer stays zero, as in a
            // 600-byte file.
            ctx.SDK.BatchReadCommand(ctx.Device, 0x1000, 228, true).CopyTo(page, 0);
            var read = new ManufactureSetting(desc);
            read.SetValueFromBytes(page);
            // Every IManufactureSetting property is compared except the input type list, whose
            // positions are compared next.
            foreach (var p in typeof(IManufactureSetting).GetProperties().Where(p => p.PropertyType != typeof(List<IInputTypeSetting>)))
            {
                Assert.Equal(p.GetValue(written), p.GetValue(read));
            }
            Assert.Equal(written.inputTypeSettings.Select(it => it.Position), read.inputTypeSettings.Select(it => it.Position));

            // Save To Default Scene, then Export: the settings' bytes, then the default scene
            ctx.Data.OutputChannelDatas[0].ChannelGain.Gain = 1700;
            Assert.Equal(FailReason.NONE, ctx.DC.SaveToDefaultScenario(7).Reason);
            var export = (List<byte[]>)ctx.DC.ExportManufactor(written).Value;
            // The export's first block is exactly what ToBytes gives for the setting that was
            // passed in.
            Assert.Equal(written.ToBytes(), export[0]);
            // The second block is the default scene, which holds the 1700 saved just before.
            Assert.Equal(1700, ByteArrayUtil.GetUShort(export[1], 0x2FC * 2));
        }

        [Fact]
        public void A_full_backup_restores_every_scene_and_the_settings_into_another_box()
        {
            var from = BoxContext.NewBox();
            var fw = new List<byte>();
            using (var ctx = Connect(from))
            {
                ctx.Data.TotalVolumn = 900;
                for (uint n = 1; n <= 6; n++)
                {
                    ctx.Data.OutputChannelDatas[1].ChannelGain.Gain = 1900 + n;
                    SaveScene(ctx, n, "B" + n);
                }
                // The default scene takes the working scene as it stands, with scene 6's 1906.
                ctx.DC.SaveToDefaultScenario(7);
                // as ManufactureView's backup: the settings page in 600 bytes, then scenes 1-7
                var page = new byte[600];
                ctx.SDK.BatchReadCommand(ctx.Device, 0x1000, 228, true).CopyTo(page, 0);
                fw.AddRange(page);
                for (int i = 0; i < 7; i++)
                {
                    // 0x1000 × (i + 3) runs from 0x3000 (scene 1) to 0x9000 (scene 7), 3212 words
                    // each.
                    fw.AddRange(ctx.SDK.BatchReadCommand(ctx.Device, (ushort)(0x1000 * (i + 3)), 3212, true));
                }
            }
            // 600 + 7 × 6424 = 45568.
            Assert.Equal(45568, fw.Count);

            var to = BoxContext.NewBox();
            using (var ctx = Connect(to))
            {
                // as ManufactureView's restore
                M1452SDK sdk = ctx.SDK;
                // Byte 4 of the backup is word 2 of the settings page, which is 0x1000 + 2 = 4098.
                sdk.WriteCommand(ctx.Device, 4098, ByteArrayUtil.GetUShort(fw.ToArray(), 4, true), true);
                // Byte 44 is word 22, 0x1000 + 22 = 4118; its 380 bytes are 190 words.
                sdk.WriteSeqCommand(ctx.Device, 4118, fw.Skip(44).Take(380).ToArray(), false);
                // Byte 424 is word 212, 0x1000 + 212 = 4308; its 32 bytes are 16 words.
                sdk.WriteSeqCommand(ctx.Device, 4308, fw.Skip(424).Take(32).ToArray(), false);
                ctx.Device.ReadData(false, 100, 64);
                for (int i = 0; i < 7; i++)
                {
                    // Each scene block is written into the working scene at 0x2000 and then saved:
                    // blocks 0 to 5 into scenes 1 to 6, and block 6 into the default scene 7.
                    sdk.WriteSeqCommand(ctx.Device, 8192, fw.Skip(600 + i * 6424).Take(6424).ToArray(), false);
                    if (i < 6)
                    {
                        ctx.DC.SaveToScenario((uint)i + 1, false);
                    }
                    else
                    {
                        ctx.DC.SaveToDefaultScenario((uint)i + 1);
                    }
                }
                // Scene 1 is made current once every scene is restored.
                sdk.WriteCurrentScenario(1, ctx.Device);
            }
            for (int n = 1; n <= 7; n++)
            {
                Assert.Equal(from.Memory.Skip(DspBox.SceneAddress(n)).Take(3212), to.Memory.Skip(DspBox.SceneAddress(n)).Take(3212));
            }
            // 206 words from 4118 cover exactly the two restored ranges: 190 words up to 4307,
            // then 16 words from 4308.
            Assert.Equal(from.Memory.Skip(4118).Take(206), to.Memory.Skip(4118).Take(206));
        }
        #endregion
    }
}
