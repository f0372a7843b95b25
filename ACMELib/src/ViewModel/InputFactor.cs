/*
 * Holds one input channel's settings and copies a change in SelectedOption or
 * SelectedADCTrimOption to related factors of the parent model: all high inputs, all low inputs,
 * or, for SelectedOption on a channel that is neither, its even-odd partner. Copies go through the
 * same setters, so they cascade, and each cascade stops because a setter returns early once a
 * factor already holds the value. For SelectedOption a static firstChanged field, shared by every
 * instance, marks which channel began the change, so only that channel reports it through
 * WhenDSPFactorChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ACME.Base;
using PropertyChanged;

namespace ACME.ViewModel
{
    public class InputFactor : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public InputFactorsViewModel ParentViewModel { get; set; }

        public uint InputChannelNo { get; set; }

        public InputType InputType { get; set; } = InputType.OTHER;

        public InputType HighInputType { get; set; } = InputType.OTHER;

        public InputType LowInputType { get; set; } = InputType.OTHER;

        public string InputSourceName { get; set; }

        public bool IsHigh { get; set; } = true;

        public bool IsLow { get; set; }

        public InputFactor()
        {
        }

        int opt;
        /// <summary>
        /// -1 means no change is in progress; the first setter call sets it and the same call
        /// resets it after reporting.
        /// </summary>
        static int firstChanged = -1;
        static System.Collections.Generic.List<uint> batchChanged = [];

        public int SelectedOption
        {
            get => opt;
            set
            {
                if (opt != value)
                {
                    if (firstChanged == -1)
                        firstChanged = (int)InputChannelNo;

                    // Stored before propagating so that a copy which reaches this factor again
                    // finds the value equal and stops.
                    opt = value;

                    if (IsHigh && (ParentViewModel?.IfSyncHigh ?? false))
                    {
                        foreach (var it in ParentViewModel.InputFactors.Where(it => it.IsHigh))
                        {
                            if (it != this && it.InputChannelNo != firstChanged)
                            {
                                it.SelectedOption = opt;
                            }
                        }
                    }
                    else if (IsLow && (ParentViewModel?.IfSyncLow ?? false))
                    {
                        foreach (var it in ParentViewModel.InputFactors.Where(it => it.IsLow))
                        {
                            if (it != this && it.InputChannelNo != firstChanged)
                            {
                                it.SelectedOption = opt;
                            }
                        }
                    }
                    else if (!IsLow && !IsHigh)
                    {
                        if (ParentViewModel?.IfSyncOther ?? false)
                        {
                            // Pairs channel 0 with 1, 2 with 3 and so on: channel 4 targets 5, and
                            // channel 5 targets 4.
                            uint targetNo = InputChannelNo % 2 == 0 ? InputChannelNo + 1 : InputChannelNo - 1;
                            foreach (var it in ParentViewModel.InputFactors.Where(it => it.InputChannelNo == targetNo))
                            {
                                it.SelectedOption = opt;
                            }
                        }
                    }

                    // Only the outer call for the first channel matches here, after all copies
                    // have finished, so synced channels with other numbers never invoke the
                    // callback.
                    if (firstChanged == (int)InputChannelNo)
                    {
                        WhenDSPFactorChanged?.Invoke(this, SelectedOption);
                        firstChanged = -1;
                    }
                }
            }
        }
        public Action<InputFactor, int> WhenDSPFactorChanged;

        int selectedADCTrimOption;
        public int SelectedADCTrimOption
        {
            get => selectedADCTrimOption;
            set
            {
                if (selectedADCTrimOption != value)
                {
                    selectedADCTrimOption = value;

                    // Unlike SelectedOption there is no first-changed tracking: the value check
                    // alone ends the cascade, and the sync covers only high and low inputs, not
                    // partner channels.
                    if (IsHigh && (ParentViewModel?.IfSyncHigh ?? false))
                    {
                        foreach (var it in ParentViewModel.InputFactors.Where(it => it.IsHigh))
                        {
                            if (it != this)
                            {
                                it.SelectedADCTrimOption = value;
                            }
                        }
                    }
                    else if (IsLow && (ParentViewModel?.IfSyncLow ?? false))
                    {
                        foreach (var it in ParentViewModel.InputFactors.Where(it => it.IsLow))
                        {
                            if (it != this)
                            {
                                it.SelectedADCTrimOption = value;
                            }
                        }
                    }
                }
            }
        }
        public Action<InputFactor, int> WhenADCTrimChanged;
        /// <summary>
        /// Follows the PropertyChanged weaver's On&lt;Property&gt;Changed naming, so the ADC trim
        /// callback is tied to changes of SelectedADCTrimOption rather than called from the setter.
        /// </summary>
        void OnSelectedADCTrimOptionChanged()
        {
            WhenADCTrimChanged?.Invoke(this, SelectedADCTrimOption);
        }

        void OnSelectedOptionChanged()
        {
        }
    }
}
