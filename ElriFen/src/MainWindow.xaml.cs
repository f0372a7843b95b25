/*
 * Code-behind for the main WPF window, which hands the named controls of its XAML to
 * MainWindowBase through property overrides and adds a few window-specific handlers. The
 * constructor builds the XAML tree, hides some entries and only then calls
 * OnInitComponentFinished, so the base class sees a finished layout. Most handlers only toggle or
 * lay out controls. The set and read test handlers talk straight to a device through the
 * controller's SDK when it is an M1452SDK. A value converter at the end maps the default line-in
 * source enum to the type the combo lists.
 */
using ACME.Device;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ACME.ExtControl;
using ACME.UIBase;
using System.Windows.Input;
using ACME.Interface;


namespace ACME
{
    public partial class MainWindow : ACME.UIBase.MainWindowBase
    {
        protected override Viewbox OuterViewbox { get { return this.WrapViewBox; } }

        protected override Canvas CurveCanvas { get { return this.curvePanel; } }
        protected override ListBox ChannelList { get { return this.channelList; } }
        protected override ListBox EQList { get { return this.eqList; } }

        protected override MixGainViewBase viewMixInoutGain { get { return mixView; } }
        protected override ListBox InSourceLabelList { get { return mixView.InputLabelList; } }
        protected override ListBox InOutGainList { get { return mixView.GainInOutSetting; } }

        // Common Functions
        protected override ComboBox HpfFilterCombo { get { return this.HpfCombo; } }
        protected override ComboBox HpfSloperCombo { get { return this.HpfSloper; } }
        protected override ComboBox LpfFilterCombo { get { return this.LpfCombo; } }
        protected override ComboBox LpfSloperCombo { get { return this.LpfSloper; } }
        // Input Setting
        protected override ComboBox DefaultLineInCombo { get { return this.DefaultLineInSourceCombo; } }
        /// <summary>
        /// This window has no current line-in combo, so the base class gets null here and for the
        /// noise level combo below.
        /// </summary>
        protected override ComboBox CurrentLineInCombo { get { return null; } }
        protected override ComboBox CurrentAuxLineInCombo { get { return this.CurrentAuxLineInSource; } }
        protected override ComboBox CultureCombo { get { return this.CurrentCulture; } }
        protected override ComboBox NoiseLevelCombo { get { return null; } }

        protected override Grid DialogViewContainer { get { return this.DialogMask; } }
        protected override AboutViewBase AboutViewControl { get { return this.aboutView; } }
        protected override UpdateViewBase UpdateViewControl { get { return this.updateView; } }
        protected override DialogViewBase ManufactureViewControl { get { return this.mfcView; } }
        protected override InputFactorsViewBase InputFactorsViewControl { get { return this.inputFactorsView; } }
        protected override DelayCalc DelayCalcControl { get { return this.DelayCalcView; } }
        protected override DelaySync DelaySyncControl { get { return this.DelaySyncView; } }
        protected override SuperBaseSetViewBase BaseIncView { get { return this.BaseIncSetView; } }
        protected override SyncGroupViewBase SyncGruopViewControl { get { return this.syncGroupView; } }
        protected override ContextMenu FileMenu { get { return this.mnuFile; } }
        protected override ContextMenu LoadFromMenu { get { return this.loadFrom; } }
        protected override ContextMenu LoadFromMenu2 { get { return this.loadFrom2; } }
        protected override ContextMenu PutToMenu { get { return this.putTo; } }
        protected override ContextMenu SelectGroupMenu { get { return this.grpmnu; } }
        protected override CurveSelector CurveSelectorControl { get { return this.curveSelector; } }
        protected override MenuItem ImportFileMenu { get { return this.mnuImport; } }
        protected override MenuItem ExportFileMenu { get { return this.mnuExport; } }
        protected override ACME.UIBase.DialogViewBase WaitingDialogView { get { return waitingView; } }
        protected override UIElement DialogTitleBar { get { return DialogTitle; } }
        protected override Button ButtonCloseDialog { get { return btnCloseDialog; } }
        protected override TextBlock DialogTitleTextBlock { get { return DialogTitleTb; } }

        protected override SaveSceneView SaveSceneViewControl { get { return this.saveSceneView; } }
        protected override LockSceneView LockSceneViewControl { get { return this.lockSceneView; } }
        protected override StackPanel LockSceneOtherOpControl { get { return this.lockOtherOp; } }
        protected override Grid UnlockMaskGrid { get { return this.lockMask; } }

        /// <summary>
        /// Radius used by the base class for the curve's points; fixed at 4.0 in this window.
        /// </summary>
        protected override Double PointRadiu {
            get {
                return 4.0;
            }
        }

        public MainWindow(ACME.Interface.IContext ctx) : base(ctx)
        {
            // InitializeComponent must run first, since every control property above reads fields
            // that it creates.
            this.InitializeComponent();
            EnterManufactMode.Visibility = System.Windows.Visibility.Collapsed;

            // Frip Menchen
            System.Windows.Controls.StackPanel manu = UIBase.ControlUtil.FindChild<System.Windows.Controls.StackPanel>(this, "FripMenchen");
            // When no StackPanel named FripMenchen is found, nothing is hidden and start-up goes
            // on.
            if (manu != null)
                manu.Visibility = System.Windows.Visibility.Collapsed;
            
            // Runs last so the base class starts its own set-up after the hidden controls are
            // already collapsed.
            this.OnInitComponentFinished();
        }

        protected void numTxt_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            UIBase.FloatUpDown txt = sender as UIBase.FloatUpDown;
            if (txt != null)
            {
                // Once the value drops below -30.0 the step becomes 0.2; nothing here sets it back
                // when the value rises again.
                if(txt.Value< -30.0)
                    txt.Increment = 0.2;
            }
        }

        protected void btnPopup_Click(object sender, RoutedEventArgs e)
        {
            popupSettings.IsOpen = !popupSettings.IsOpen;
        }

        protected override void SetWideOrNarrow()
        {
            base.SetWideOrNarrow();
        }

        protected void set1452Val_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the controller's SDK is an M1452SDK; the command name is
            // compared after ToUpper, so "b24" matches "B24".
            M1452SDK Sdk = this.Controller.SDK as M1452SDK;
            if (Sdk != null)
            {
                string cmditem = inpAddr.Text;
                if (cmditem.ToUpper() == "B24")
                {
                    // Text that is not a number makes Convert throw FormatException, which nothing
                    // here catches; the same holds for the other branches.
                    double vg = Convert.ToDouble(inpVal.Text);
                    // The entered value is scaled by ten and offset by 2000, so an input of -3.5
                    // becomes 2000 - 35 = 1965.
                    ushort val = (ushort)(2000 + vg * 10);
                    List<ushort> al = new List<ushort>();
                    List<ushort> vl = new List<ushort>();
                    // Writes the same value to 22 addresses spaced two apart, 0x2032 up to 0x2032
                    // + 21*2 = 0x205C, in one command.
                    for (ushort i = 0; i < 22; i++)
                    {
                        al.Add((ushort)(0x2032 + i * 2));
                        vl.Add(val);
                    }
                    Sdk.WriteCommand(this.Controller.Device, al, vl, false);
                    return;
                }
                if (cmditem.ToUpper() == "B30")
                {
                    double vg = Convert.ToDouble(inpVal.Text);
                    ushort val = (ushort)(2000 + vg * 10);
                    List<ushort> al = new List<ushort>();
                    List<ushort> vl = new List<ushort>();
                    // Here the 16 addresses run one apart, from 0x10D4 to 0x10E3.
                    for (ushort i = 0; i < 16; i++)
                    {
                        al.Add((ushort)(0x10D4 + i));
                        vl.Add(val);
                    }
                    Sdk.WriteCommand(this.Controller.Device, al, vl, false);
                    return;
                }
                if (cmditem.ToUpper() == "B36")
                {
                    double vg = Convert.ToDouble(inpVal.Text);
                    ushort val = (ushort)(2000 + vg * 10);
                    List<ushort> al = new List<ushort>();
                    List<ushort> vl = new List<ushort>();
                    // 18 addresses two apart, from 0x22FC to 0x22FC + 17*2 = 0x231E.
                    for (ushort i = 0; i < 18; i++)
                    {
                        al.Add((ushort)(0x22FC + i * 2));
                        vl.Add(val);
                    }
                    Sdk.WriteCommand(this.Controller.Device, al, vl, false);
                    return;
                }
                // Any other entry is a single write: the value is read as a decimal number and the
                // address as hex with "3" put in front, so "1A" becomes 0x31A.
                ushort tv = Convert.ToUInt16(inpVal.Text);
                ushort ta = Convert.ToUInt16("3" + inpAddr.Text, 16);
                Sdk.WriteCommand(this.Controller.Device, ta, tv, true);
            }
        }

        protected void get1452Val_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Starts as an empty Size, so the first layout with a real canvas size triggers a redraw.
        /// </summary>
        private Size curvePanelSize;
        protected void curvePanel_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated follows every layout pass of the window; the curves are redrawn only
            // when the canvas has taken a new size.
            Size size = new Size(curvePanel.ActualWidth, curvePanel.ActualHeight);
            if (size != curvePanelSize)
            {
                curvePanelSize = size;
                ReInitCurveCanvas();
            }
        }

        protected void inpAddr_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the event handled stops it from bubbling on to the address box's ancestors.
            e.Handled = true;
        }

        protected void ClientArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tab 1 is the mix view; it is refilled and widened to three columns and two rows,
            // while other tabs go back to the single cell in column 1.
            if (ClientArea.SelectedIndex == 1)
            {
                mixView.FillHeader();
                Grid.SetColumn(ClientArea, 0);
                Grid.SetColumnSpan(ClientArea, 3);
                Grid.SetRowSpan(ClientArea, 2);

            }
            else
            {
                Grid.SetColumn(ClientArea, 1);
                Grid.SetColumnSpan(ClientArea, 1);
                Grid.SetRowSpan(ClientArea, 1);
            }
        }

        protected void readTest_Click(object sender, RoutedEventArgs e)
        {
            M1452SDK Sdk = this.Controller.SDK as M1452SDK;
            byte[] data, newData = new byte[4096];
            // Reads 0xC8C bytes starting at 0x3000; when the SDK is not an M1452SDK the
            // null-conditional leaves data null.
            data = Sdk?.BatchReadCommand(this.Controller.Device, 0x3000, 0xC8C, false);
            // The reply carries 9 bytes ahead of the payload, so the payload is copied only when
            // all 9 + 0xC8C bytes came back; 0xC8C (3212) fits in the 4096-byte buffer.
            if (data != null && data.Length >= 9 + 0xC8C)
            {
                Array.Copy(data, 9, newData, 0, 0xC8C);
            }
        }

        protected override void SwitchToMixView(bool on_off)
        {
            // Changing SelectedIndex raises ClientArea_SelectionChanged when the index differs, so
            // the layout is set before the base class handles the switch.
            if (on_off)
                ClientArea.SelectedIndex = 1;
            else
                ClientArea.SelectedIndex = 0;
            base.SwitchToMixView(on_off);
        }
    }

    /// <summary>
    /// The default-source combo lists LineInSourceType values (AllowLineInSourceType) while DevData
    /// keeps the default source as a DefaultLineInSourceType; both enums number the sources alike.
    /// </summary>
    public class LineInToDefaultSourceConvertor : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other type of value, null included, gives null to the binding.
            if (value is ACME.Base.DefaultLineInSourceType)
                return (ACME.Base.LineInSourceType)(ACME.Base.DefaultLineInSourceType)value;
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A cleared selection (the combo is rebound through -1) leaves the default as it is.
            if (value is ACME.Base.LineInSourceType)
                return (ACME.Base.DefaultLineInSourceType)(ACME.Base.LineInSourceType)value;
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
