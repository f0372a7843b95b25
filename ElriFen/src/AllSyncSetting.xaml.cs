/*
 * Builds a dialog for the shared sync-group settings, reached through the controller's
 * MainViewModel.SyncGroupVM. The constructor fills a new AllSyncGroupDefine through vm.CloneTo and
 * binds it as DataContext, so the form does not bind to vm itself. It also turns the channels of
 * the first two group definitions, and a third when GroupCount exceeds two, into KeyNamePair
 * lists. An item starts selected when its channel matches its group's MainChNo. BaseFromLeft_Click
 * writes to vm only after its checks pass, and Cancel_Click writes nothing to vm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ACME.UIBase;
using ACME.Interface;
using ACME.ViewModel;
using ACME.Resources;
using ACME.TheWord;

namespace ACME
{
    /// <summary>
    /// Interaction logic for AllSyncSetting.xaml
    /// </summary>
    public partial class AllSyncSetting : AllSyncSettingBase
    {
        IController _ctrl;
        public IController Controller { get => _ctrl; set => _ctrl = value; }

        /// <summary>
        /// One list per group; each Key holds the channel number as text, which BaseFromLeft_Click
        /// parses back with int.Parse.
        /// </summary>
        List<KeyNamePair> _groupAdata;
        List<KeyNamePair> _groupBdata;
        List<KeyNamePair> _groupCdata;

        public AllSyncSetting(IController controller)
        {
            Controller = controller;
            var device = controller.DeviceData;

            // TopViewModel must be a MainViewModel, or mainVM is null and the next line throws.
            var mainVM = controller.Context.TopViewModel as MainViewModel;
            AllSyncGroupDefine vm = mainVM.SyncGroupVM;
            AllSyncGroupDefine model = new AllSyncGroupDefine() { Type = GroupType.ALL, IsUIUse = true };
            vm.CloneTo(model);

            this._groupAdata = new List<KeyNamePair>();
            this._groupBdata = new List<KeyNamePair>();
            this._groupCdata = new List<KeyNamePair>();

            // Defines must hold at least two entries.
            OutputChannelSyncGroup groupdef0 = vm.Defines[0];
            OutputChannelSyncGroup groupdef1 = vm.Defines[1];
            // With more than two groups the third list is taken from Defines[2];
            // BaseFromLeft_Click writes its main channel back to the same index.
            OutputChannelSyncGroup groupdef2 = vm.GroupCount > 2 ? vm.Defines[2] : null;

            foreach (var ch in groupdef0.Items)
            {
                this._groupAdata.Add(new KeyNamePair()
                {
                    Key = ch.ChNo.ToString(),
                    Name = GlobalWord.CH + ch.ChNo.ToString(),
                    DisplayText = ch.Name,
                    IsSelected = (groupdef0.MainChNo != null) && (groupdef0.MainChNo.ToString() == ch.ChNo.ToString()),
                }) ;
            }
            foreach (var ch in groupdef1.Items)
            {
                this._groupBdata.Add(new KeyNamePair()
                {
                    Key = ch.ChNo.ToString(),
                    Name = GlobalWord.CH + ch.ChNo.ToString(),
                    DisplayText = ch.Name,
                    IsSelected = (groupdef1.MainChNo != null) && (groupdef1.MainChNo.ToString() == ch.ChNo.ToString()),
                });
            }
            if (mainVM.SyncGroupVM.GroupCount > 2)
            {
                foreach (var ch in groupdef2.Items)
                {
                    this._groupCdata.Add(new KeyNamePair()
                    {
                        Key = ch.ChNo.ToString(),
                        Name = GlobalWord.CH + ch.ChNo.ToString(),
                        DisplayText = ch.Name,
                        IsSelected = (groupdef2.MainChNo != null) && (groupdef2.MainChNo.ToString() == ch.ChNo.ToString()),
                    });
                }
            }
            // The lists are filled first, but ItemsSource is set only after InitializeComponent,
            // because the group controls exist only from then on.
            InitializeComponent();

            group1.ItemsSource = _groupAdata;
            group2.ItemsSource = _groupBdata;
            if (mainVM.SyncGroupVM.GroupCount > 2)
            {
                group3.ItemsSource = _groupCdata;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the third group's layout space.
                channelGroup3.Visibility = Visibility.Hidden;
            }
            this.DataContext = model;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Cancel();
        }

        private void BaseFromLeft_Click(object sender, RoutedEventArgs e)
        {
            var vm = (this.Controller.Context.TopViewModel as MainViewModel).SyncGroupVM;
            AllSyncGroupDefine model = this.DataContext as AllSyncGroupDefine;
            // Main channels are validated and written only when RelatePolicy is false; otherwise
            // only the four flags below are copied.
            if (model.RelatePolicy == false)
            {
                var mainA = _groupAdata.FirstOrDefault(k => k.IsSelected);
                var mainB = _groupBdata.FirstOrDefault(k => k.IsSelected);
                // Every visible group needs one selected item. Nothing is copied to vm before
                // this check, so returning here leaves the shared settings as they were.
                if (mainA == null || mainB == null || (model.GroupCount > 2 && _groupCdata?.FirstOrDefault(k => k.IsSelected) == null))
                {
                    var messageBox = new MessageBox(GlobalWord.NEEDCLOSESETTING,
                    GlobalWord.APPNAME,
                    MessageBoxImage.Asterisk,
                    MessageBoxButton.OK);
                    messageBox.ShowDialog();
                    return;
                }
                // A selected Key of "5" gives 5, stored in vm as MainChNo 5u.
                BaseFromChn1 = int.Parse(mainA.Key);
                vm.Defines[0].MainChNo = (uint)BaseFromChn1;

                BaseFromChn2 = int.Parse(mainB.Key);
                vm.Defines[1].MainChNo = (uint)BaseFromChn2;

                if(model.GroupCount > 2)
                {
                    var bC = int.Parse(_groupCdata.FirstOrDefault(k => k.IsSelected).Key);
                    vm.Defines[2].MainChNo = (uint)bC;
                }
            }
            // These flags are copied whatever RelatePolicy is, and only after any main channels
            // have passed the checks above.
            vm.RelatePolicy = model.RelatePolicy;
            vm.IncludeGain = model.IncludeGain;
            vm.IncludeEQ = model.IncludeEQ;
            vm.IncludeFilter = model.IncludeFilter;
            OK();
        }

    }
}
