/*
 * Binds a MainWindowBase subclass to its own XAML layout and adds behaviour for the tabbed client
 * area and the scene list. The constructor builds the named controls and then signals the base
 * class, whose logic reaches those controls only through the overriding properties below. Tab
 * changes in ClientArea run checks and setup for specific pages. Rebinding and menu highlighting
 * refill the home page's scene list from Controller.DeviceData.Auth so the current scene shows.
 */
using ACME.Base;
using ACME.ExtControl;
using ACME.UIBase;
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Dynamic;
using ACME.Data;
using System.Windows.Threading;
using ACME.Interface;

namespace ACME
{
    /// <summary>
    /// 处理主界面MainWindow.xaml的逻辑实现
    /// </summary>
    public partial class OEMMainWindow_SME : MainWindowBase
    {
        #region 初始化
        public OEMMainWindow_SME(IContext ctx)
            : base(ctx)
        {
            // The application-wide property is set to true before InitializeComponent, so it
            // already exists while the XAML controls are being created.
            Application.Current.Properties[Kr9DmnVvZivhpn76Jn.iTP36k3PrtO0S5LTWN.sZtFBVEhmw(5398)] = true;
            this.InitializeComponent();
            // Runs after InitializeComponent because the overriding properties return named
            // fields, which are only assigned once the XAML has loaded.
            OnInitComponentFinished();
        }

        #endregion

        #region 界面元素
        /// <summary>
        /// Each override hands the base class one control from this window's XAML. The base logic
        /// is written against these properties, so renaming a control in XAML means updating the
        /// matching getter here.
        /// </summary>
        protected override ComboBox CultureCombo
        {
            get { return home.CurrentCulture; }
        }

        protected override Canvas CurveCanvas
        {
            get { return curvePanel; }
        }

        protected override CurveSelector CurveSelectorControl
        {
            get { return curveSelector; }
        }

        protected override ListBox ChannelList
        {
            get { return channelList; }
        }

        protected override ListBox EQList
        {
            get { return eqList; }
        }

        protected override MixGainViewBase viewMixInoutGain
        {
            get { return MixView; }
        }

        protected override ComboBox HpfFilterCombo
        {
            get { return HpfCombo; }
        }

        protected override ComboBox HpfSloperCombo
        {
            get { return HpfSloper; }
        }

        protected override ComboBox LpfFilterCombo
        {
            get { return LpfCombo; }
        }

        protected override ComboBox LpfSloperCombo
        {
            get { return LpfSloper; }
        }

        protected override UIElement DialogTitleBar
        {
            get { return DialogTitle; }
        }

        protected override TextBlock DialogTitleTextBlock
        {
            get { return DialogTitleTb; }
        }

        protected override Button ButtonCloseDialog
        {
            get { return btnCloseDialog; }
        }

        protected override Grid DialogViewContainer
        {
            get { return DialogMask; }
        }

        protected override DialogViewBase WaitingDialogView
        {
            get { return waitingView; }
        }

        protected override AboutViewBase AboutViewControl
        {
            get { return aboutView; }
        }

        protected override UpdateViewBase UpdateViewControl
        {
            get { return updateView; }
        }

        protected override InputFactorsViewBase InputFactorsViewControl
        {
            get { return inputFactorsView; }
        }

        protected override SyncGroupViewBase SyncGruopViewControl
        {
            get { return syncGroupView; }
        }

        protected override SuperBaseSetViewBase BaseIncView
        {
            get { return BaseIncSetView; }
        }

        protected override SaveSceneView SaveSceneViewControl
        {
            get { return saveSceneView; }
        }

        protected override LockSceneView LockSceneViewControl
        {
            get { return lockSceneView; }
        }

        protected override StackPanel LockSceneOtherOpControl
        {
            get { return lockOtherOp; }
        }

        protected override Grid UnlockMaskGrid
        {
            get { return lockMask; }
        }

        protected override ContextMenu LoadFromMenu2
        {
            get { return loadFrom2; }
        }

        protected override ContextMenu SelectGroupMenu
        {
            get { return grpmnu; }
        }
        #endregion

        #region CLIENT AREA
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so ComboBox and ListBox changes inside
            // the tabs also arrive here. Only changes raised by ClientArea itself go on to the
            // lock check and page setup.
            if (!Object.ReferenceEquals(e.OriginalSource, this.ClientArea))
            {
                return;
            }

            if (LockSceneViewControl != null)
            {
                CheckLock();
            }

            // Tab index 2 starts delay sync and initializes delayPage. Index 3 fills the mix view
            // header. Other tabs need no extra work. Reordering the tabs in XAML changes which
            // page gets this setup.
            switch (ClientArea.SelectedIndex)
            {
                case 2:
                    {
                        this.Vm.StartDelaySync();
                        delayPage.InitShow(context);
                    }
                    break;
                case 3:
                    {
                        MixView.FillHeader();
                    }
                    break;
                default:
                    break;
            }
        }

        protected override void SwitchToMixView(bool on_off)
        {
            base.SwitchToMixView(on_off);
            if (on_off)
            { 
                // Setting index 3 raises ClientArea's SelectionChanged, which is how FillHeader
                // runs when the mix view is switched on.
                this.ClientArea.SelectedIndex = 3;
            }
        }

		bool replaced = false;
		/// <summary>
		/// A size change to the main area rebuilds the curve canvas so the curves fit the new size.
		/// </summary>
		private void MainArea_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			ReInitCurveCanvas();
			replaced = true;
		}

		public override void ReConstructBinding()
        {
            base.ReConstructBinding();
            // Clearing ItemsSource before assigning the same collection makes the ListBox rebuild
            // its items. Assigning the same reference alone would not refresh it.
            home.sceneList.ItemsSource = null;
            home.sceneList.ItemsSource = Controller.DeviceData.Auth;
            home.SetLineInSourceDataSource(this.Controller.DeviceData as DevData);
            delayPage.InitShow(context);
        }

        protected override void RefreshMenusHighLight(uint idx)
        {
            base.RefreshMenusHighLight(idx);

            if (Controller.DeviceData.DataDescription.DataEnable)
            {
                // Sets IsCurrent on every entry whose No equals idx and clears it on all others.
                // With idx 2, only scene No 2 is marked. If no entry matches, none is marked.
                // Duplicate numbers would all be marked.
                foreach (var set in Controller.DeviceData.Auth)
                {
                    if (set.No == idx)
                    {
                        set.IsCurrent = true;
                    }
                    else
                    {
                        set.IsCurrent = false;
                    }
                }

                // Rebinding redraws the list so the changed IsCurrent flags appear.
                home.sceneList.ItemsSource = null;
                home.sceneList.ItemsSource = Controller.DeviceData.Auth;
            }
        }

        /// <summary>
        /// Returns true on every tab except index 0, the home page.
        /// </summary>
        protected override bool MustShowUnlockNow()
        {
            //处于主页时，不显示解锁按钮
            return this.ClientArea.SelectedIndex != 0;
        }


        #endregion
    }
}
