/*
 * Handles two device actions from a dialog: entering update mode and resetting to factory
 * settings. Each asks the user through a MessageBox, acts only on OK, and hands the work to the
 * context's controller. Vm must be assigned and the dialog given a context before either handler
 * runs.
 */
using ACME.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ACME.UIBase
{
    public class AboutViewBase : DialogViewBase
    {
        public AboutViewModel Vm;

        /// <summary>
        /// Does nothing while Vm is already in update mode or no connected device is active. When
        /// updates are muted it shows an error and stops. Otherwise the confirmation appears only
        /// when UpdateEnable is false, and nothing happens when it is true.
        /// </summary>
        protected void UpdateDevice(object sender, RoutedEventArgs e)
        {
            if (!Vm.InUpdateMode)
            {
                if ((Context.ActiveDevice != null) && Context.ActiveDevice.Connected)
                {
                    if (!Context.CanUpdate)
                    {
                        var mw = new MessageBox("Message.UpdateMuted", "Text.Tip", MessageBoxImage.Error, MessageBoxButton.OK);
                        mw.ShowDialog();
                        return;
                    }
                    else if (!Context.ActiveDevice.DeviceDescription.UpdateEnable)
                    {
                        var mw = new MessageBox("Message.ConfirmUpgrade", "Text.Confirm", MessageBoxImage.Warning, MessageBoxButton.OKCancel);
                        if (mw.ShowDialog().GetValueOrDefault())
                        {
                            controller.EnterUpdateMode();
                            CloseMe();
                        }
                    }
                }
            }
        }

        protected void ResetFactorySetting(object sender, RoutedEventArgs e)
        {
            var mw = new MessageBox("Message.ConfirmResetDefault", "Message.Confirm", MessageBoxImage.Warning, MessageBoxButton.OKCancel);
            if (mw.ShowDialog().GetValueOrDefault())
            {
                // The connection is checked after the user confirms, so an OK answer with no
                // device connected does nothing.
                if (controller.Device.Connected)
                {
                    controller.EnterResetFactoryMode();
                }
            }
        }

    }
}
