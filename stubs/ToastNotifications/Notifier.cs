// Stand-in for the ToastNotifications library, written from the project's caller
// (ACMESimpleContext680): the notifier that shows toasts as small borderless windows.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ToastNotifications.Core;

namespace ToastNotifications
{
    /// <summary>
    /// The configuration action is run when a toast is first shown, not here (it reads the main
    /// window, which does not exist yet when the notifier is made), and again for later toasts
    /// as long as it gave no window to place them on.
    /// </summary>
    public class Notifier
    {
        private readonly Action<NotifierConfiguration> configureAction;
        private readonly List<Window> shown = new List<Window>();
        private NotifierConfiguration configuration;

        public Notifier(Action<NotifierConfiguration> configureAction)
        {
            this.configureAction = configureAction;
        }

        internal void Show(string message, Color color)
        {
            if (configuration == null || configuration.PositionProvider?.ParentWindow == null)
            {
                NotifierConfiguration cfg = new NotifierConfiguration();
                Application app = Application.Current;
                if (app != null && !app.Dispatcher.CheckAccess())
                    app.Dispatcher.Invoke(() => configureAction(cfg));
                else
                    configureAction(cfg);
                configuration = cfg;
            }
            NotifierConfiguration current = configuration;
            (current.Dispatcher ?? Application.Current.Dispatcher).BeginInvoke(new Action(() => ShowToast(current, message, color)));
        }

        private void ShowToast(NotifierConfiguration cfg, string message, Color color)
        {
            Window toast = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                SizeToContent = SizeToContent.WidthAndHeight,
                Background = new SolidColorBrush(color),
                Content = new TextBlock
                {
                    Text = message,
                    Foreground = Brushes.White,
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 320,
                    Margin = new Thickness(12, 8, 12, 8)
                }
            };
            Window parent = cfg.PositionProvider?.ParentWindow;
            if (parent != null && parent.IsVisible)
                toast.Owner = parent;
            toast.Closed += (s, e) =>
            {
                shown.Remove(toast);
                cfg.PositionProvider?.Arrange(shown);
            };
            if (cfg.LifetimeSupervisor != null)
                cfg.LifetimeSupervisor.Add(shown, toast);
            else
                shown.Add(toast);
            // The new toast is last, so its place does not depend on its own size.
            cfg.PositionProvider?.Arrange(shown);
            toast.Show();
        }
    }
}
