/*
 * Backs the home page: it fills the line-in and aux line-in selectors from the device data and
 * shows only the sources whose IsAllow is true. Each auth button forwards the No of the
 * AuthSetting bound to it to a static command on MainWindowBase, and the button is the command
 * target. The unlock handler marks the first auth entry as unlocked.
 */
using ACME.Base;
using ACME.Interface;
using ACME.UIBase;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ACME
{
    /// <summary>
    /// HomePage.xaml 的互動邏輯
    /// </summary>
    public partial class HomePage : UserControl
    {
        public HomePage()
        {
            InitializeComponent();
        }

        public void SetLineInSourceDataSource(ACME.Data.DevData data)
        {
            this.lineInSelector.ItemsSource = data.AllowLineInSources;
            // The filter is set on the collection's default view. Any other control bound to the
            // same collection through its default view sees the same filtering.
            var collectionview = System.Windows.Data.CollectionViewSource.GetDefaultView(this.lineInSelector.ItemsSource) as System.Windows.Data.CollectionView;
            if (collectionview != null)
            {
                collectionview.Filter = (e) =>
                {
                    ACME.Data.LineInSource sx = e as ACME.Data.LineInSource;
                    // Keeps only LineInSource items whose IsAllow is true, and drops null and
                    // other item types.
                    return sx != null && (sx.IsAllow == true);
                };
            }
            this.auxLineInSelector.ItemsSource = data.AllowAuxLineInSources;
            collectionview = System.Windows.Data.CollectionViewSource.GetDefaultView(this.auxLineInSelector.ItemsSource) as System.Windows.Data.CollectionView;
            if (collectionview != null)
            {
                collectionview.Filter = (e) =>
                {
                    ACME.Data.LineInSource sx = e as ACME.Data.LineInSource;
                    return sx != null && (sx.IsAllow == true);
                };
            }
        }

        private void Load_Auth(Object sender, RoutedEventArgs e)
        {
            var authInfo = (sender as FrameworkElement).DataContext as AuthSetting;
            // Execute with the button as target raises the routed command from the button, so it
            // bubbles up to whatever CommandBinding handles it.
            MainWindowBase.LoadCommand.Execute(authInfo.No, sender as IInputElement);
        }
        protected void BtnSourcePairScene_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Put_Auth(Object sender, RoutedEventArgs e)
        {
            var authInfo = (sender as FrameworkElement).DataContext as AuthSetting;
            MainWindowBase.PutCommand.Execute(authInfo.No, sender as IInputElement);
        }
        private void Import_Auth(Object sender, RoutedEventArgs e)
        {
            var authInfo = (sender as FrameworkElement).DataContext as AuthSetting;
            MainWindowBase.ImportCommand.Execute(authInfo.No, sender as IInputElement);
        }
        private void Export_Auth(Object sender, RoutedEventArgs e)
        {
            var authInfo = (sender as FrameworkElement).DataContext as AuthSetting;
            MainWindowBase.ExportCommand.Execute(authInfo.No, sender as IInputElement);
        }
        private void Unlock_Auth(Object sender, RoutedEventArgs e)
        {
            var mw = System.Windows.Application.Current as IApp;
            // Always unlocks the first Auth entry, whichever button raised the event.
            mw.context.ActiveDeviceData.Auth[0].IsUnLock = true;
        }
    }
    
}
