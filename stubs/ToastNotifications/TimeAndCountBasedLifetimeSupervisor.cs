// Stand-in for the ToastNotifications library, written from the project's caller
// (ACMESimpleContext680): how long toasts stay and how many are shown at once.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace ToastNotifications.Lifetime
{
    public class MaximumNotificationCount
    {
        private MaximumNotificationCount(int count)
        {
            Count = count;
        }

        internal int Count { get; private set; }

        public static MaximumNotificationCount FromCount(int count)
        {
            return new MaximumNotificationCount(count);
        }
    }

    /// <summary>
    /// Each toast closes after the lifetime; a new toast beyond the maximum count closes the
    /// oldest ones first.
    /// </summary>
    public class TimeAndCountBasedLifetimeSupervisor
    {
        private readonly TimeSpan notificationLifetime;
        private readonly int maximumCount;

        public TimeAndCountBasedLifetimeSupervisor(TimeSpan notificationLifetime, MaximumNotificationCount maximumNotificationCount)
        {
            this.notificationLifetime = notificationLifetime;
            maximumCount = maximumNotificationCount.Count;
        }

        internal void Add(List<Window> shown, Window toast)
        {
            while (shown.Count > 0 && shown.Count >= maximumCount)
            {
                Window oldest = shown[0];
                shown.RemoveAt(0);
                oldest.Close();
            }
            shown.Add(toast);
            DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Normal, toast.Dispatcher) { Interval = notificationLifetime };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                toast.Close();
            };
            toast.Closed += (s, e) => timer.Stop();
            timer.Start();
        }
    }
}
