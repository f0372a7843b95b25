/*
 * A WPF user control that fills two line-in source selectors from device data, hides the sources
 * that are not allowed, and sends its button clicks to shared commands. The load, put, import and
 * export handlers each read the AuthSetting bound to the clicked element. Each passes that
 * setting's No as the command parameter, with the element as the command target. The unlock
 * handler sets IsUnLock on the first Auth entry of the active device data.
 * SetLineInSourceDataSource must run after construction before either selector shows any items.
 */
namespace ACME
{
    public partial class HomePage_LS : System.Windows.Controls.UserControl
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HomePage_LS()
        {
            setA8getukT5ZB6x2r.wIa7KqPkhS54MSak9P.AWjikDvzfIIPw();
            // This builds the XAML-declared controls, including lineInSelector and
            // auxLineInSelector, which SetLineInSourceDataSource reads, so it must run first.
            this.InitializeComponent();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLineInSourceDataSource(ACME.Data.DevData data)
        {
            this.lineInSelector.ItemsSource = data.AllowLineInSources;
            // GetDefaultView returns the default view shared by every binding to the same
            // collection, so the filter hides items in all of them; a null ItemsSource gives no
            // view and no filter.
            System.Windows.Data.CollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.lineInSelector.ItemsSource) as System.Windows.Data.CollectionView;
            if (view != null)
            {
                // The filter only hides rejected items, and the underlying list keeps them.
                view.Filter = new System.Predicate<object>(this.IsAllowedSource);
            }
            this.auxLineInSelector.ItemsSource = data.AllowAuxLineInSources;
            view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.auxLineInSelector.ItemsSource) as System.Windows.Data.CollectionView;
            if (view != null)
            {
                view.Filter = new System.Predicate<object>(this.IsAllowedSource);
            }

        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsAllowedSource(object item)
        {
            // Anything that is not a LineInSource, including null, is hidden; a LineInSource with
            // IsAllow false is hidden too.
            ACME.Data.LineInSource lis = item as ACME.Data.LineInSource;
            return lis != null && lis.IsAllow;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLoadClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender's DataContext must be an AuthSetting, as in an item template, or setting
            // is null and reading No fails.
            ACME.Base.AuthSetting setting = (sender as System.Windows.FrameworkElement).DataContext as ACME.Base.AuthSetting;
            ACME.UIBase.MainWindowBase.LoadCommand.Execute(setting.No, sender as System.Windows.IInputElement);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected void BtnSourcePairScene_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPutClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ACME.Base.AuthSetting setting = (sender as System.Windows.FrameworkElement).DataContext as ACME.Base.AuthSetting;
            ACME.UIBase.MainWindowBase.PutCommand.Execute(setting.No, sender as System.Windows.IInputElement);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnImportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ACME.Base.AuthSetting setting = (sender as System.Windows.FrameworkElement).DataContext as ACME.Base.AuthSetting;
            ACME.UIBase.MainWindowBase.ImportCommand.Execute(setting.No, sender as System.Windows.IInputElement);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ACME.Base.AuthSetting setting = (sender as System.Windows.FrameworkElement).DataContext as ACME.Base.AuthSetting;
            ACME.UIBase.MainWindowBase.ExportCommand.Execute(setting.No, sender as System.Windows.IInputElement);
        }

        /// <summary>
        /// Auth[0] is unlocked whichever element raised the click, so Auth needs at least one
        /// entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUnlockClick(object sender, System.Windows.RoutedEventArgs e)
        {
            (System.Windows.Application.Current as ACME.Interface.IApp).context.ActiveDeviceData.Auth[0].IsUnLock = true;
        }
    }
}
