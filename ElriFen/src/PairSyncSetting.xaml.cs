/*
 * Lets the user edit pair-sync settings on a working copy of the main view model's SyncPairGroupVM
 * and then write chosen fields back. The constructor clones the source into ui, lists the
 * multi-item groups in pairDesc and binds the window to the copy. Each of the three commit buttons
 * sets RelatePolicy and CopyFrom on the copy, copies it back and then calls OK. Cancel skips the
 * copy-back.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using ACME.ViewModel;
using ACME.Base;
using ACME.Interface;

namespace ACME
{
    /// <summary>
    /// PairSyncSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PairSyncSetting : UIBase.PairSyncSettingBase
    {
        public PairSyncSetting(IController controller)
        {
            Controller = controller;
            var device = controller.DeviceData;
            var vm = Controller.Context.TopViewModel as MainViewModel;
            var defn = vm.SyncPairGroupVM;
            this.ui = new ViewModel.PairSyncGroupDefine { Type = ViewModel.GroupType.PAIR, IsUIUse = true };
            defn.CloneTo(this.ui);

            var sb = new System.Text.StringBuilder();
            foreach (var gdefn in defn.Defines)
            {
                // Only groups with more than one item are listed, so items A, B and C give "A ~ B
                // ~ C; ".
                if (gdefn.Items.Count > 1)
                {
                    var chs = gdefn.Items.Select(ch => ch.Name).ToList();
                    string s = string.Join(" ~ ", chs);
                    sb.Append(s).Append("; ");
                }
            }
            InitializeComponent();

            // Runs after InitializeComponent so the scale multiplies the size the XAML has already
            // set.
            if (vm.ShowWindowMax)
            {
                this.Width *= vm.ScaleX;
                this.Height *= vm.ScaleY;
            }
            // Binding to the clone keeps edits off the source until a commit button copies them
            // back.
            this.DataContext = this.ui;
            pairDesc.Text = sb.ToString();
        }
        public IController Controller { get; set; }
        public ViewModel.PairSyncGroupDefine ui { get; set; }

        private void  btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void btnBaseFromLeft_Click(object sender, RoutedEventArgs e)
        {
            // Copying from a side turns RelatePolicy off, while plain OK turns it on with CopyFrom
            // NONE.
            ui.RelatePolicy = false;
            ui.CopyFrom = Side.LEFT;
            CopySettingToSourceViewModel();
            OK();
        }

        private void btnBaseFromRight_Click(object sender, RoutedEventArgs e)
        {
            ui.RelatePolicy = false;
            ui.CopyFrom = Side.RIGHT;
            CopySettingToSourceViewModel();
            OK();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ui.RelatePolicy = true;
            ui.CopyFrom = Side.NONE;
            CopySettingToSourceViewModel();
            OK();
        }
        private void CopySettingToSourceViewModel()
        {
            var vm = Controller.Context.TopViewModel as MainViewModel;
            var source = vm.SyncPairGroupVM;
            // Only these five fields reach the source, and any other change on the copy is not
            // written back.
            source.RelatePolicy = this.ui.RelatePolicy;
            source.IncludeGain = this.ui.IncludeGain;
            source.IncludeEQ = this.ui.IncludeEQ;
            source.IncludeFilter = this.ui.IncludeFilter;
            source.CopyFrom = this.ui.CopyFrom;
        }
    }
}
