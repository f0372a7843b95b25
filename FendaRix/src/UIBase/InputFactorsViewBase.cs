/*
 * Lets the user edit the active device's per-channel input factors, ADC trims and paired High/Low
 * input sources from a dialog. InitShow first reads the device description into
 * InputFactorsViewModel. It builds one InputFactor row per used channel and one InputSetAux per
 * pair of list positions, then attaches the row and pair callbacks. Those callbacks send single
 * changes to the device at once through M1452SDK register writes and update the in-memory
 * description to match. Save_Button_Click commits source changes and the whole factor array. Every
 * handler depends on InitShow having filled Vm and its lists first.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ACME.Base;
using ACME.Interface;
using ACME.Device;
using ACME.ViewModel;
using InputType = ACME.Base.InputType;

#endregion

namespace ACME.UIBase
{
    /// <summary>
    /// Dialog whose handlers share Vm with the bindings and use
    /// controller.DeviceData.DataDescription as the model that stays in step with the device.
    /// </summary>
    public class InputFactorsViewBase : DialogViewBase
    {
        /// <summary>
        /// Called only from Save_Button_Click, after a non-dummy input-type write reports no
        /// failure.
        /// </summary>
        public Action OnSave;
        /// <summary>
        /// Serves as the DataContext. InitShow recreates it if it was set to null.
        /// </summary>
        public InputFactorsViewModel Vm = new InputFactorsViewModel();

        /// <summary>
        /// Fills Vm from the description of Context.ActiveDevice. It must run before any handler,
        /// because they index Vm.InputFactors and read Vm.AuxChannelSetting.
        /// </summary>
        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);

            if (Vm == null)
            {
                Vm = new InputFactorsViewModel();
            }

            DeviceDescription d = Context.ActiveDevice.DeviceDescription as DeviceDescription;
            // The box's input factors and trims are read into the description first, so the dialog
            // shows and saves the box's values; the demo device has none to give.
            if (Context.ActiveDevice.ActualConnected) controller.ReadInputFactors();
            // Looks at every channel, used or not, so a Low channel that is turned off still
            // allows Low.
            Vm.AllowLow = d.InputChannelDatas.Any(x => x.InputTypeClass == InputTypeClass.Low);
            Vm.AllowSwitch = d.IfSupport(Compatible.UserSetAuxChannel).Support;
            // InitShow can run again on the same Vm, and without the clear the rows would be added
            // twice.
            Vm.InputFactors.Clear();
            InputTypesToText inputTypesToText = new InputTypesToText();
            // nGain counts the used channels. numForADC counts the used channels that are High or
            // Low, which are the only ones given a trim.
            Byte nGain = 0;
            Byte numForADC = 0;

            Vm.FactorMode = d.InputFactorMode;
            // Only used channels are listed, sorted by channel number. A row's list position can
            // therefore differ from its channel number when unused channels sit between used ones.
            foreach (var x in d.InputChannelDatas.Where(x => x.Used).OrderBy(it => it.InputChannelNo))
            {
                InputFactor ch = new InputFactor()
                {
                    InputChannelNo = x.InputChannelNo,
                    SelectedOption = x.InputFactor,
                    InputSourceName = inputTypesToText.Convert(x.InputTypes, typeof(string), null, null).ToString()
                    ,
                    IsHigh = x.InputTypeClass == InputTypeClass.High
                    , IsLow = x.InputTypeClass == InputTypeClass.Low
                    ,
                };

                // Rows of any other class keep the default SelectedADCTrimOption of InputFactor.
                if (x.InputTypeClass == InputTypeClass.High || x.InputTypeClass == InputTypeClass.Low)
                {
                    numForADC++;
                    ch.SelectedADCTrimOption = x.ADCTrim;
                }
                nGain++;

                // The first entry of InputTypes is taken as the row's current type.
                ch.InputType = x.InputTypes[0];
                ch.HighInputType = x.SwitchHighAs;
                ch.LowInputType = x.SwitchLowAs;
                ch.ParentViewModel = Vm;
                // When ADC trim is hidden, changing a row's trim writes nothing to the device.
                if (Vm.ShowADCTrim) ch.WhenADCTrimChanged = SaveChannelADCTrim; else ch.WhenADCTrimChanged = null;
                ch.WhenDSPFactorChanged = SaveChannelDSPInputFactor;
                Vm.InputFactors.Add(ch);
            }

            // The shared trim comes from entry 0 of all channel data, not from the first used row.
            Vm.ADCFactor = d.InputChannelDatas[0].ADCTrim;
            // True when any High or Low row has a negative trim or one that differs from
            // ADCFactor; for example, trims 12, 12, 14 with ADCFactor 12 give true. SaveADCTrim
            // clears it.
            Vm.ADCNotValid = Vm.InputFactors.Any(x => ((x.IsLow || x.IsHigh) && (x.SelectedADCTrimOption < 0 || x.SelectedADCTrimOption != Vm.ADCFactor)));

            int enableSwitch = d.EnableConfigInputTypeByUser;
            Vm.AuxChannelSetting.Clear();
            // There is one InputSetAux per pair of list positions (i, i+1), so FirstIndex is a
            // list index, not a channel number. With an odd channel count, the last slot has no
            // second channel and cannot be switched.
            for (int i = 0; i < nGain; i += 2)
            {
                // Example: with nGain 8, numForADC 8 and enableSwitch 4, positions 0 and 2 get
                // locked placeholders (0 < 4 and 2 < 4), while positions 4 and 6 can be switched.
                // Placeholders keep the default FirstIndex.
                if (i < numForADC - enableSwitch)
                {
                    Vm.AuxChannelSetting.Add(new InputSetAux() { CanCheck = false, Checked = false });
                }
                else
                {
                    // A pair can be checked only if switching is supported, a second row exists
                    // and the first row is High or Low.
                    InputSetAux setAux = new InputSetAux()
                    {
                        FirstIndex = i,
                        CanCheck = (Vm.AllowSwitch && i + 1 < nGain && (Vm.InputFactors[i].IsHigh || Vm.InputFactors[i].IsLow))
                    };
                    // Checked means the pair is currently Low. OrigChecked keeps that starting
                    // state so Save_Button_Click can find the pairs that flipped either way.
                    setAux.Checked = setAux.OrigChecked = setAux.CanCheck && (!Vm.InputFactors[i].IsHigh);
                    setAux.ParentViewModel = Vm;
                    Vm.AuxChannelSetting.Add(setAux);
                }
            }

            // The confirm and apply handlers are set only when some pair can be checked; otherwise
            // the Vm's existing handlers are left as they are.
            if (Vm.AuxChannelSetting.Any(x => x.CanCheck))
            {
                Vm.BeforeInputTypeHighLowChanged = InputTypeHighLowChangeConfirm;
                Vm.AfterInputTypeHighLowChanged = SaveInputTypeHighLowChanged;
            }
            // Setting null first forces every binding to refresh, even when Vm is the same
            // instance as before.
            DataContext = null;
            DataContext = Vm;
        }

        /// <summary>
        /// Row callback that writes one channel's trim at once. It does nothing unless the
        /// controller's SDK is an M1452SDK.
        /// </summary>
        public void SaveChannelADCTrim(InputFactor factor, int opt)
        {
            M1452SDK SDK = this.controller.SDK as M1452SDK;
            if (SDK != null)
            {
                // The register is 0x10D4 plus the channel number. The value is 2000 + opt * 10,
                // as SaveADCTrim writes it; for example, opt 2 gives 2020 and opt 0 gives 2000.
                SDK.WriteCommand(controller.Device, (ushort)(0x10D4 + factor.InputChannelNo), (ushort)(2000 + opt * 10), true);
                // The list is indexed by channel number, so this relies on entry n being channel
                // n.
                if (controller.DeviceData.DataDescription.InputChannelDatas[(int)factor.InputChannelNo].ADCTrim != opt)
                    controller.DeviceData.DataDescription.InputChannelDatas[(int)factor.InputChannelNo].ADCTrim = opt;
            }
        }

        /// <summary>
        /// Row callback that sends factor changes at once. It does not send only the passed row: it
        /// compares every row with the stored factor and writes each one that differs in a single
        /// batch.
        /// </summary>
        public void SaveChannelDSPInputFactor(InputFactor factor, int opt)
        {
            M1452SDK SDK = this.controller.SDK as M1452SDK;
            if (SDK != null)
            {
                List<ushort> regType = new List<ushort>();
                List<ushort> gain = new List<ushort>();
                foreach (InputFactor f in Vm.InputFactors)
                {
                    if (controller.DeviceData.DataDescription.InputChannelDatas[(int)f.InputChannelNo].InputFactor == f.SelectedOption) continue;
                    // Each channel takes two register addresses apart; channel 3 gives 0x2032 + 6
                    // = 0x2038.
                    regType.Add((ushort)(0x2032 + f.InputChannelNo * 2));
                    // High and Low rows, when ShowInputFValue is off, have their option shifted
                    // down by 12 before scaling. Option 14 sends 2000 + 2 * 10 = 2020, and option
                    // 12 sends 2000.
                    if (Vm.ShowInputFValue || (!f.IsHigh && !f.IsLow))
                        gain.Add((ushort)(2000 + f.SelectedOption * 10));
                    else
                        gain.Add((ushort)(2000 + (f.SelectedOption - 12) * 10));
                    controller.DeviceData.DataDescription.InputChannelDatas[(int)f.InputChannelNo].InputFactor = f.SelectedOption;
                }
                // No command is sent when nothing changed.
                if (regType.Count > 0)
                    SDK.WriteCommand(controller.Device, regType, gain, false);
            }
        }

        /// <summary>
        /// Runs before a pair flips. It returns true only for OK, because a null dialog result
        /// reads as false.
        /// </summary>
        public bool InputTypeHighLowChangeConfirm()
        {
            MainWindowBase win = System.Windows.Application.Current.MainWindow as MainWindowBase;
            MessageBox msg = new MessageBox("Message.BeforeInputSourceChangedAlert",
                "Text.Confirm", System.Windows.MessageBoxImage.Exclamation,
                MessageBoxButton.OKCancel, win);
            return msg.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Applies one pair's High/Low switch at once to the rows, the description, the mix gains
        /// and, for a real device, the registers. ifChecked true means the pair becomes Low.
        /// </summary>
        public void SaveInputTypeHighLowChanged(InputSetAux which, bool ifChecked)
        {
            MainWindowBase win = System.Windows.Application.Current.MainWindow as MainWindowBase;
            try
            {
                // The finally block clears the wait cursor even if an exception leaves this method
                // early.
                Mouse.OverrideCursor = Cursors.Wait;
                DeviceDescription description = controller.DeviceData.DataDescription as DeviceDescription;
                if (description != null)
                {
                    IDeviceData DeviceData = controller.DeviceData;
                    // The pair is the rows at FirstIndex and FirstIndex + 1. Pairs that can be
                    // checked always have a second row, because InitShow requires i + 1 < nGain.
                    InputFactor[] grp = new InputFactor[2] { Vm.InputFactors[which.FirstIndex], Vm.InputFactors[which.FirstIndex + 1] };
                    List<ushort> msgInput = new List<ushort>();
                    List<ushort> msgRegType = new List<ushort>();
                    foreach (InputFactor fact in grp)
                    {
                        // The row switches to the type it stored for the new class, HighInputType
                        // or LowInputType.
                        fact.IsHigh = !ifChecked; fact.IsLow = ifChecked; fact.InputType = ifChecked ? fact.LowInputType : fact.HighInputType;
                        if (ifChecked)
                        {
                            // The old type's position is freed before the channel takes the Low
                            // type, so the freed type is no longer placed.
                            description.InputPositions[fact.HighInputType] = -1;
                            IInputChannelData ch = description.InputChannelDatas[(int)fact.InputChannelNo];
                            ch.InputTypes.Remove(fact.HighInputType);
                            ch.InputTypes.Add(fact.LowInputType);
                            ch.InputTypeClass = InputTypeClass.Low;
                            // Each channel adds two writes: 0 to the register of the type it
                            // leaves, then its channel number plus one to the register of the type
                            // it takes. The offset is counted from LOW_1 or HIGH_1, so LOW_1 maps
                            // to 4261 and HIGH_1 to 4245.
                            msgInput.Add(0);
                            msgRegType.Add((ushort)(4245 + (int)fact.HighInputType - (int)InputType.HIGH_1));
                            msgInput.Add((ushort)(fact.InputChannelNo + 1));
                            msgRegType.Add((ushort)(4261 + (int)fact.LowInputType - (int)InputType.LOW_1));
                            // For a Low pair, the first channel feeds the even outputs at gain 2000
                            // and the second feeds the odd outputs. Every other route of these
                            // inputs is set to 0.
                            if (fact == grp[0])
                                DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == fact.InputChannelNo).ToList().ForEach(it => it.Gain = (uint)((it.OutputChannelNo % 2 == 0) ? 2000 : 0));
                            else
                                DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == fact.InputChannelNo).ToList().ForEach(it => it.Gain = (uint)((it.OutputChannelNo % 2 == 1) ? 2000 : 0));
                        }
                        else
                        {
                            // Mirror of the Low branch: it frees the Low type, restores the High
                            // type and swaps which register is cleared and which is set.
                            description.InputPositions[fact.LowInputType] = -1;
                            IInputChannelData ch = description.InputChannelDatas[(int)fact.InputChannelNo];
                            ch.InputTypes.Remove(fact.LowInputType);
                            ch.InputTypes.Add(fact.HighInputType);
                            ch.InputTypeClass = InputTypeClass.High;
                            msgInput.Add(0);
                            msgRegType.Add((ushort)(4261 + (int)fact.LowInputType - (int)InputType.LOW_1));
                            msgInput.Add((ushort)(fact.InputChannelNo + 1));
                            msgRegType.Add((ushort)(4245 + (int)fact.HighInputType - (int)InputType.HIGH_1));
                            // Going back to High restores the one-to-one route: input n feeds
                            // output n at 2000, and every other output gets 0.
                            DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == fact.InputChannelNo).ToList().ForEach(it => it.Gain = (uint)((it.InputChannelNo == it.OutputChannelNo) ? 2000 : 0));
                        }
                    }
                    // Low stays allowed if this pair became Low or any other row is still Low.
                    if (ifChecked || Vm.InputFactors.Any(x => x.IsLow))
                    {
                        description.AllowLow = true;
                        // Low is placed right after High when High is allowed, at index 1 of the
                        // main list and index 2 of the aux list. Otherwise it goes one place
                        // earlier in each list.
                        if (!description.AllowLineInSourceType.Contains(LineInSourceType.Low))
                            description.AllowLineInSourceType.Insert(description.AllowHigh ? 1 : 0, LineInSourceType.Low);
                        if (!description.AllowAuxLineInSourceType.Contains(LineInSourceType.Low))
                            description.AllowAuxLineInSourceType.Insert(description.AllowHigh ? 2 : 1, LineInSourceType.Low);
                        ILineInSource src = DeviceData.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Low);
                        if (src != null)
                        {
                            src.IsAllow = true;
                        }
                        src = DeviceData.AllowAuxLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Low);
                        if (src != null)
                        {
                            src.IsAllow = true;
                        }
                    }
                    else
                    {
                        // With no Low input left, a selected Low source falls back to High for the
                        // main source and to Main for the aux source.
                        description.AllowLow = false;
                        description.AllowLineInSourceType.Remove(LineInSourceType.Low);
                        description.AllowAuxLineInSourceType.Remove(LineInSourceType.Low);
                        if (DeviceData.LineInSource == LineInSourceType.Low) DeviceData.LineInSource = LineInSourceType.High;
                        if (DeviceData.AuxLineInSource == LineInSourceType.Low) DeviceData.AuxLineInSource = LineInSourceType.Main;
                        ILineInSource src = DeviceData.AllowLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Low);
                        if (src != null)
                        {
                            src.IsAllow = false;
                        }
                        src = DeviceData.AllowAuxLineInSources.FirstOrDefault(x => x.SrcType == LineInSourceType.Low);
                        if (src != null)
                        {
                            src.IsAllow = false;
                        }
                    }
                    // The main window rebuilds its bindings so the views show the changed
                    // description and gains.
                    win.ReConstructBinding();
                    Vm.AllowLow = Vm.InputFactors.Any(x => x.IsLow);
                    // A dummy description only changes the model; the registers are written only
                    // for a real device.
                    if (!description.Dummy)
                    {
                        M1452SDK SDK = this.controller.SDK as M1452SDK;
                        SDK.WriteCommand(controller.Device, msgRegType, msgInput, true);//回寫到設備
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// This writes the same trim to all 16 trim registers in one command. It needs channel
        /// data for channels 0..15; list entries are found by channel number. The value is
        /// 2000 + value * 10, so 12 gives 2120.
        /// </summary>
        public void SaveADCTrim(int value)
        {
            // The value is converted once and sent for all 16 registers.
            ushort gain = (ushort)(2000 + value * 10);
            M1452SDK SDK = this.controller.SDK as M1452SDK;
            if (SDK != null)
            {
                List<ushort> regType = new List<ushort>();
                List<ushort> val = new List<ushort>();
                for (ushort i = 0; i < 16; i++)
                {
                    regType.Add((ushort)(0x10D4 + i));
                    val.Add(gain);
                    // Matching rows are updated too, so the dialog shows the new trim. Channels
                    // without a row still get the register write and the stored value.
                    InputFactor f = Vm.InputFactors.FirstOrDefault(x => x.InputChannelNo == i);
                    if (f != null && f.SelectedADCTrimOption != value)
                        f.SelectedADCTrimOption = value;
                    if (controller.DeviceData.DataDescription.InputChannelDatas[i].ADCTrim != value)
                        controller.DeviceData.DataDescription.InputChannelDatas[i].ADCTrim = value;
                }
                SDK.WriteCommand(controller.Device, regType, val, false);
                Vm.ADCNotValid = false;
                Vm.ADCFactor = value;
            }
        }

        /// <summary>
        /// Applies the trim now held in Vm.ADCFactor to every channel.
        /// </summary>
        protected void btnSetAllADC_Click(object sender, RoutedEventArgs e)
        {
            SaveADCTrim(Vm.ADCFactor);
        }

        protected void btnResetADC_Click(object sender, RoutedEventArgs e)
        {
            // Resets every channel to trim option 12.
            SaveADCTrim(12);
        }

        protected void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing anything. Changes already sent by the row and pair callbacks
            // stay on the device.
            CloseMe();
        }

        /// <summary>
        /// Commits the dialog. When switching is allowed and a source changed, it first rewrites
        /// the input types and mix gains. Then it writes the factor array, and after a source
        /// change it saves the scenario.
        /// </summary>
        protected void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button stays disabled until the finally block, so a second click cannot
                // start another save.
                btn.IsEnabled = false;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Starts true so that, with no source change, the save goes straight to writing
                // the factors. In the source branch it becomes true again only after success.
                bool inputChanged = true;
                IAudioAttribute adev = controller.DeviceData.DataDescription;
                DeviceDescription description = adev as DeviceDescription;
                List<byte> inputData = new List<byte>();
                MainWindowBase win = System.Windows.Application.Current.MainWindow as MainWindowBase;
                if (Vm.AllowSwitch && Vm.InputSourceHasChanged)
                {
                    inputChanged = false;
                    if (!adev.Dummy)
                    {
                        // Builds one byte per InputType from DSP_0 to LOW_16, skipping the values
                        // after HIGH_16 and before LOW_DSP_0. Each byte is the owning row's
                        // channel number plus one, or 0 if no row has that type. This relies on
                        // the enum's order.
                        InputType lastLow = InputType.LOW_16;
                        InputType lastHigh = InputType.HIGH_16;

                        for (InputType it = InputType.DSP_0; it <= lastLow; it++)
                        {
                            if (it > lastHigh && it < InputType.LOW_DSP_0) continue;
                            InputFactor fact = Vm.InputFactors.FirstOrDefault(x => x.InputType == it);
                            if (fact != null)
                            {
                                inputData.Add((byte)(fact.InputChannelNo + 1));
                            }
                            else
                            {
                                inputData.Add((byte)0);
                            }
                        }

                        // For each switchable High or Low channel, every placed type is freed and
                        // cleared. The channel's row type is then placed again, so no channel
                        // keeps a stale type.
                        foreach (var x in description.InputChannelDatas.Where(x => x.AllowSwitch && (x.InputTypeClass == InputTypeClass.High || x.InputTypeClass == InputTypeClass.Low)))
                        {
                            foreach (InputType r in x.InputTypes)
                            {
                                description.InputPositions[r] = -1;
                            }
                            x.InputTypes.Clear();
                            InputFactor fact = Vm.InputFactors.FirstOrDefault(x1 => x1.InputChannelNo == x.InputChannelNo);
                            if (fact != null)
                            {
                                x.InputFactor = fact.SelectedOption;
                                description.PutInputTypeToSource((int)x.InputChannelNo, fact.InputType);
                            }
                        }
                        // Both flags are recomputed from all channels after the new types are
                        // placed.
                        description.AllowHigh = description.InputChannelDatas.Any(x => x.InputTypeClass == InputTypeClass.High);
                        description.AllowLow = description.InputChannelDatas.Any(x => x.InputTypeClass == InputTypeClass.Low);
                        if (description.AllowHigh)
                        {
                            if (!description.AllowLineInSourceType.Contains(LineInSourceType.High))
                                description.AllowLineInSourceType.Insert(0, LineInSourceType.High);
                            if (!description.AllowAuxLineInSourceType.Contains(LineInSourceType.High))
                                description.AllowAuxLineInSourceType.Insert(1, LineInSourceType.High);
                        }
                        else
                        {
                            description.AllowLineInSourceType.Remove(LineInSourceType.High);
                            description.AllowAuxLineInSourceType.Remove(LineInSourceType.High);
                        }
                        if (description.AllowLow)
                        {
                            if (!description.AllowLineInSourceType.Contains(LineInSourceType.Low))
                                description.AllowLineInSourceType.Insert(description.AllowHigh ? 1 : 0, LineInSourceType.Low);
                            if (!description.AllowAuxLineInSourceType.Contains(LineInSourceType.Low))
                                description.AllowAuxLineInSourceType.Insert(description.AllowHigh ? 2 : 1, LineInSourceType.Low);
                        }
                        else
                        {
                            description.AllowLineInSourceType.Remove(LineInSourceType.Low);
                            description.AllowAuxLineInSourceType.Remove(LineInSourceType.Low);
                            if (controller.DeviceData.LineInSource == LineInSourceType.Low) controller.DeviceData.LineInSource = LineInSourceType.High;
                            if (controller.DeviceData.AuxLineInSource == LineInSourceType.Low) controller.DeviceData.AuxLineInSource = LineInSourceType.Main;
                        }

                        // Pairs that went from Low back to High get the one-to-one route before
                        // the type write. Pairs newly set to Low are routed after it.
                        foreach (var grp in Vm.AuxChannelSetting.Where(x => x.OrigChecked && !x.Checked))
                        {
                            for (uint i = 0; i < description.GainOutCount; i++)
                            {
                                // The pair's second channel is taken as chn + 1, so this expects
                                // the two rows of a pair to have consecutive channel numbers. For
                                // chn 4, output 4 gets 2000 from input 4, output 5 gets 2000 from
                                // input 5, and all other routes get 0.
                                uint chn = Vm.InputFactors[grp.FirstIndex].InputChannelNo;
                                int idx = description.GetMixGainIndex(chn, i);
                                controller.DeviceData.InoutChannelDatas[idx].Gain = (uint)((chn == i) ? 2000 : 0);
                                idx = description.GetMixGainIndex(chn + 1, i);
                                controller.DeviceData.InoutChannelDatas[idx].Gain = (uint)((chn + 1 == i) ? 2000 : 0);
                            }
                        }
                        // Sends the type table built above.
                        ErrorEventArgs ret = controller.WriteInputChannelInputType(inputData.ToArray());
                        foreach (var grp in Vm.AuxChannelSetting.Where(x => !x.OrigChecked && x.Checked))
                        {
                            for (uint i = 0; i < description.GainOutCount; i++)
                            {
                                uint chn = Vm.InputFactors[grp.FirstIndex].InputChannelNo;
                                int idx = description.GetMixGainIndex(chn, i);
                                // In a Low pair, the first channel feeds the even outputs and the
                                // second feeds the odd outputs, each at 2000.
                                controller.DeviceData.InoutChannelDatas[idx].Gain = (uint)((i % 2 == 0) ? 2000 : 0);
                                idx = description.GetMixGainIndex(chn + 1, i);
                                controller.DeviceData.InoutChannelDatas[idx].Gain = (uint)((i % 2 == 1) ? 2000 : 0);
                            }
                        }
                        // A null result or any failure reason shows the returned message, or a
                        // generic one. inputChanged stays false, so the factors are not written
                        // and the dialog stays open.
                        if (ret == null || ret.Reason != FailReason.None)
                        {
                            Context.ShowToast(ret?.ErrorMessage ?? "Text.Error", MessageBoxType.Exclamation);
                        }
                        else
                        {
                            win.ReConstructBinding();
                            inputChanged = true;
                            if (OnSave != null) OnSave();
                        }
                    }
                    else
                    {
                        // Dummy path: the same description update with no device write. The mix
                        // gains are set by filtering the route list by input channel instead of by
                        // GetMixGainIndex.
                        foreach (var x in description.InputChannelDatas.Where(x => x.AllowSwitch && (x.InputTypeClass == InputTypeClass.High || x.InputTypeClass == InputTypeClass.Low)))
                        {
                            foreach (InputType r in x.InputTypes)
                            {
                                description.InputPositions[r] = -1;
                            }
                            x.InputTypes.Clear();
                            InputFactor fact = Vm.InputFactors.FirstOrDefault(x1 => x1.InputChannelNo == x.InputChannelNo);
                            if (fact != null)
                            {
                                x.InputFactor = fact.SelectedOption;
                                description.PutInputTypeToSource((int)x.InputChannelNo, fact.InputType);
                            }
                        }
                        description.AllowHigh = description.InputChannelDatas.Any(x => x.InputTypeClass == InputTypeClass.High);
                        description.AllowLow = description.InputChannelDatas.Any(x => x.InputTypeClass == InputTypeClass.Low);
                        if (description.AllowHigh)
                        {
                            if (!description.AllowLineInSourceType.Contains(LineInSourceType.High))
                                description.AllowLineInSourceType.Insert(0, LineInSourceType.High);
                            if (!description.AllowAuxLineInSourceType.Contains(LineInSourceType.High))
                                description.AllowAuxLineInSourceType.Insert(1, LineInSourceType.High);
                        }
                        else
                        {
                            description.AllowLineInSourceType.Remove(LineInSourceType.High);
                            description.AllowAuxLineInSourceType.Remove(LineInSourceType.High);
                        }
                        if (description.AllowLow)
                        {
                            if (!description.AllowLineInSourceType.Contains(LineInSourceType.Low))
                                description.AllowLineInSourceType.Insert(description.AllowHigh ? 1 : 0, LineInSourceType.Low);
                            if (!description.AllowAuxLineInSourceType.Contains(LineInSourceType.Low))
                                description.AllowAuxLineInSourceType.Insert(description.AllowHigh ? 2 : 1, LineInSourceType.Low);
                        }
                        else
                        {
                            description.AllowLineInSourceType.Remove(LineInSourceType.Low);
                            description.AllowAuxLineInSourceType.Remove(LineInSourceType.Low);
                            if (controller.DeviceData.LineInSource == LineInSourceType.Low) controller.DeviceData.LineInSource = LineInSourceType.High;
                            if (controller.DeviceData.AuxLineInSource == LineInSourceType.Low) controller.DeviceData.AuxLineInSource = LineInSourceType.Main;
                        }
                        IDeviceData DeviceData = controller.DeviceData;
                        foreach (var grp in Vm.AuxChannelSetting.Where(x => x.OrigChecked && !x.Checked))
                        {
                            DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == Vm.InputFactors[grp.FirstIndex].InputChannelNo).ToList().ForEach(it => it.Gain = (uint)((it.InputChannelNo == it.OutputChannelNo) ? 2000 : 0));
                            DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == Vm.InputFactors[grp.FirstIndex].InputChannelNo + 1).ToList().ForEach(it => it.Gain = (uint)((it.InputChannelNo == it.OutputChannelNo) ? 2000 : 0));
                        }
                        foreach (var grp in Vm.AuxChannelSetting.Where(x => !x.OrigChecked && x.Checked))
                        {
                            // Each pass sets the same gains, so the result equals a single pass.
                            for (uint i = 0; i < description.GainOutCount; i++)
                            {
                                DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == Vm.InputFactors[grp.FirstIndex].InputChannelNo).ToList().ForEach(it => it.Gain = (uint)((it.OutputChannelNo % 2 == 0) ? 2000 : 0));
                                DeviceData.InoutChannelDatas.Where(x => x.InputChannelNo == Vm.InputFactors[grp.FirstIndex].InputChannelNo + 1).ToList().ForEach(it => it.Gain = (uint)((it.OutputChannelNo % 2 == 1) ? 2000 : 0));
                            }
                        }
                        win.ReConstructBinding();
                        inputChanged = true;
                    }
                    Mouse.OverrideCursor = null;
                    // Set after every source change, whether or not the write above succeeded.
                    win.ShowMixViewAfterReconnect = true;
                }

                if (inputChanged)
                {
                    if (!description.Dummy)
                    {
                        // One byte per protocol input. Channels with no row are sent as 4, and
                        // rows overwrite their own channel's byte, so every channel number must be
                        // below ProtocalGainInCount.
                        byte[] data = new byte[(int)description.ProtocalGainInCount];
                        for (int i = 0; i < data.Length; i++) data[i] = 4;
                        Vm.InputFactors.ToList().ForEach(f =>
                        {
                            data[(int)f.InputChannelNo] = (byte)f.SelectedOption;
                            IInputChannelData ch = description.InputChannelDatas.FirstOrDefault(x => x.InputChannelNo == f.InputChannelNo);
                            if (ch != null) ch.InputFactor = f.SelectedOption;
                        });

                        // The second argument is 5 after a source change and 0 otherwise.
                        ErrorEventArgs result = controller.WriteInputFactors(
                            data,
                            Vm.InputSourceHasChanged ? 5 : 0
                            );
                        // The dialog closes only on success. On failure it stays open with a
                        // toast.
                        if (result.Reason == FailReason.None)
                        {
                            CloseMe();
                        }
                        else
                        {
                            Context.ShowToast("Text.Error", MessageBoxType.Exclamation);
                        }
                    }
                    else
                    {
                        // On a dummy description, only the stored factors are updated before
                        // closing.
                        foreach (var f in Vm.InputFactors)
                        {
                            IInputChannelData ch = description.InputChannelDatas.FirstOrDefault(x => x.InputChannelNo == f.InputChannelNo);
                            if (ch != null) ch.InputFactor = f.SelectedOption;
                        };
                        CloseMe();
                    }
                }

                // Runs whether or not the writes above succeeded.
                if (Vm.AllowSwitch && Vm.InputSourceHasChanged)
                {
                    controller.SaveToScenario(controller.DeviceData.CurrentScenario, false);
                }

            }
            catch
            {
                // Any exception shows the generic error toast and leaves the dialog open.
                Context.ShowToast("Text.Error", MessageBoxType.Exclamation);
            }
            finally
            {
                // Runs on every exit: it clears the wait cursor and re-enables the button.
                Mouse.OverrideCursor = null;
                if (btn != null)
                {
                    btn.IsEnabled = true;
                }
            }
        }


    }
}
