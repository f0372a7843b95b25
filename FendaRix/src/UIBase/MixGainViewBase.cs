/*
 * Builds the mix-gain matrix view for the active device: ReDraw rebuilds three observable
 * collections (gain cells, input labels and output labels) from the device data and binds them to
 * three list boxes that derived views supply. When the device has extra outputs and its
 * description enables SPDIF, two SPDIF gain cells follow each input's last regular output, and two
 * SPDIF output labels are added. InitShow redraws on first show, when Invalidate is set, or when
 * there are no gain cells. A filter handler hides input channels, and gains whose input, that are
 * not used.
 */
using ACME.Base;
using ACME.Device;
using ACME.Interface;
using PropertyChanged;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ACME.UIBase
{
    public class MixGainViewBase : DialogViewBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Derived views override these getters to supply the real controls; ReDraw sets the
        /// ItemsSource of the three lists, and DoShowInputSettingButton sets this button's
        /// visibility.
        /// </summary>
        public virtual Button InputSettingButton { get; }

        public virtual ListBox ChannelNoList { get; }

        public virtual ListBox ChannelLabelList { get; }

        public virtual ListBox ChannelGainList { get; }

        public ObservableCollection<MixGainViewModel> InoutGainsCollection { get; } = new ObservableCollection<MixGainViewModel>();

        public ObservableCollection<InSourceLableViewModel> InputLabelCollection { get; } = new ObservableCollection<InSourceLableViewModel>();

        public ObservableCollection<OutputChannelLableViewModel> OutputLabelCollection { get; } = new ObservableCollection<OutputChannelLableViewModel>();

        /// <summary>
        /// Number of output columns, counting the two SPDIF outputs when ReDraw enables them; for
        /// example, 8 device outputs with SPDIF give 10.
        /// </summary>
        public UInt32 OutCount { get; set; }

        public bool ShowInputSettingButton
        {
            get { return (bool)GetValue(ShowInputSettingButtonProperty); }
            set
            {
                // Skips SetValue when the value is unchanged; bindings and styles set the
                // dependency property directly and bypass this wrapper.
                if (ShowInputSettingButton == value) return;
                SetValue(ShowInputSettingButtonProperty, value);
            }
        }
        public static readonly DependencyProperty ShowInputSettingButtonProperty =
            DependencyProperty.Register("ShowInputSettingButton", typeof(bool), typeof(MixGainViewBase), new PropertyMetadata(false));

        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set
            {
                if (ShowHeader == value) return;
                SetValue(ShowHeaderProperty, value);
            }
        }
        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader", typeof(bool), typeof(MixGainViewBase), new PropertyMetadata(false));

        public double InputLabelWidth
        {
            get { return (double)GetValue(InputLabelWidthProperty); }
            set
            {
                if (InputLabelWidth == value) return;
                SetValue(InputLabelWidthProperty, value);
            }
        }
        public static readonly DependencyProperty InputLabelWidthProperty =
            DependencyProperty.Register("InputLabelWidth", typeof(double), typeof(MixGainViewBase), new PropertyMetadata(100.0));

        public double SmallFontSize
        {
            get { return (double)GetValue(SmallFontSizeProperty); }
            set
            {
                if (SmallFontSize == value) return;
                SetValue(SmallFontSizeProperty, value);
            }
        }
        public static readonly DependencyProperty SmallFontSizeProperty =
            DependencyProperty.Register("SmallFontSize", typeof(double), typeof(MixGainViewBase), new PropertyMetadata(10.0));

        /// <summary>
        /// Starts true so the first InitShow rebuilds. ReDraw clears it, and setting it true again
        /// forces the next InitShow to rebuild.
        /// </summary>
        public bool Invalidate { get; set; } = true;

        public event PropertyChangedEventHandler PropertyChanged;


        public void ReDraw()
        {
            if (context == null) return;
            // Shows the wait cursor during the rebuild; the finally block resets it even if
            // reading device data throws. Without a context nothing is read and the collections
            // keep their contents.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                InoutGainsCollection.Clear();

                InputLabelCollection.Clear();
                OutputLabelCollection.Clear();
                IDeviceData DeviceData = context.ActiveDeviceData;
                // SPDIF columns appear only when the device reports extra outputs and its
                // description enables them.
                bool spdifOut = DeviceData.ExtraOutputCount > 0 && DeviceData.DataDescription.ShowSPDIFOut;
                OutCount = spdifOut ? DeviceData.OutCount + 2 : DeviceData.OutCount;
                foreach (var g in DeviceData.InoutChannelDatas)
                {
                    UInt32 inp = g.InputChannelNo.Value;
                    UInt32 outp = g.OutputChannelNo.Value;
                    // Only gains whose input is marked used and whose output lies below
                    // GainOutCount become cells; the input number indexes InputChannelDatas
                    // directly.
                    if (DeviceData.DataDescription.InputChannelDatas[(int)inp].Used && outp < DeviceData.DataDescription.GainOutCount)
                    {
                        InoutGainsCollection.Add(new MixGainViewModel()
                        {
                            Gain = g,
                            HighLight = false,
                            InputChannelNo = g.InputChannelNo.Value,
                            OutputChannelNo = g.OutputChannelNo.Value
                        });
                        // After an input's last regular output (output 7 when GainOutCount is 8),
                        // that input's two SPDIF gains are inserted, so they follow its regular
                        // cells in the order InoutChannelDatas supplies them.
                        if (outp == DeviceData.DataDescription.GainOutCount - 1 && spdifOut)
                        {
                            for (UInt32 i = 0; i < 2; i++)
                            {
                                // ExtraMixGain is indexed first by SPDIF output (0 or 1) and then
                                // by input. The output number is offset by 100, the same range as
                                // the numbers 100 and 101 on the SPDIF labels below.
                                IGainSetting ga = DeviceData.ExtraMixGain[(int)i][(int)inp];
                                InoutGainsCollection.Add(new MixGainViewModel()
                                {
                                    Gain =ga,
                                    IsExtra = true,
                                    InputChannelNo = ga.InputChannelNo.Value,
                                    OutputChannelNo = ga.OutputChannelNo.Value + 100
                                });
                            }

                        }
                    }
                }

                // Only used inputs get a label, matching the gain cells above; analog inputs use
                // the small font.
                foreach (var c in DeviceData.DataDescription.InputChannelDatas)
                    if (c.Used)
                        InputLabelCollection.Add(new InSourceLableViewModel()
                        {
                            Channel = c,
                            HighLight = false,
                            SmallFontSize=c.InputTypeClass == InputTypeClass.Analog,
                            InputChannelNo = c.InputChannelNo,
                        });
                foreach (var c in DeviceData.OutputChannelDatas)
                {
                    OutputLabelCollection.Add(new OutputChannelLableViewModel()
                    {
                        DisplayNo = c.DisplayChannelNo,
                        OutputChannelNo = c.OutputChannelNo,
                        OutputType = c.OutputType,
                        Channel=c,
                        HighLight = false,
                        SmallFontSize = false
                    });
                }
                // SPDIF labels have no Channel object and take numbers 100 and 101, after the
                // device outputs.
                if (spdifOut)
                {
                    OutputLabelCollection.Add(new OutputChannelLableViewModel()
                    {
                        DisplayNo = "SPDIF1",
                        OutputType = OutputType.SPDIF1,
                        OutputChannelNo = 100,
                    });
                    OutputLabelCollection.Add(new OutputChannelLableViewModel()
                    {
                        DisplayNo = "SPDIF2",
                        OutputType = OutputType.SPDIF2,
                        OutputChannelNo = 101,
                    });
                }

                Invalidate = false;
                ChannelGainList.ItemsSource = InoutGainsCollection;
                ChannelLabelList.ItemsSource = InputLabelCollection;
                ChannelNoList.ItemsSource = OutputLabelCollection;
                // The button shows only when the device description enables input factors and
                // ShowInputSettingButton is true. The description is cast to DeviceDescription to
                // read that flag.
                DoShowInputSettingButton(((DeviceData.DataDescription as DeviceDescription).ShowInputFactors) && ShowInputSettingButton);
            }
            catch (Exception)
            {

            }
            finally
            {

                Mouse.OverrideCursor = null;
            }
        }
        #region override
        public override void InitShow(IContext ctx)
        {
            base.InitShow(ctx);
            // Rebuilds when marked invalid or when there are no gain cells, so a device with no
            // visible gains is re-read on every show.
            if (Invalidate || InoutGainsCollection.Count==0)
                ReDraw();
        }

        protected virtual void DoShowInputSettingButton(bool  ifShow )
        {
            // Collapsed, not Hidden, so the button takes no layout space when not shown.
            InputSettingButton.Visibility = ifShow ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion override

        /// <summary>
        /// CollectionViewSource filter. Input channels pass when used, and gain settings pass when
        /// their input channel is used in the controller's device data. Any other item, or a
        /// missing context or controller, leaves Accepted as it came in.
        /// </summary>
        protected void InoutListViewSource_Filter(object sender, FilterEventArgs e)
        {
            if (context == null) return;
            IInputChannelData inSrc = e.Item as IInputChannelData;
            if (inSrc != null)
                e.Accepted = inSrc.Used;
            else
            {
                IGainSetting gs = e.Item as IGainSetting;
                if (gs != null)
                {
                    if (controller == null)
                        return;
                    IDeviceData DeviceData = controller.DeviceData;
                    e.Accepted = DeviceData.DataDescription.InputChannelDatas[(int)gs.InputChannelNo.Value].Used;
                }
            }
        }

        public  void FillHeader()
        {

        }

    }
}
