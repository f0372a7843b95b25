/*
 * Holds the text and highlight colour of one in-memory delay group for WPF binding. Each setter
 * stores the new value and raises PropertyChanged with the property's name. It returns early when
 * the value is unchanged, so bindings are not refreshed by assignments that change nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace ACME.UIBase
{
    public class DelayGroupDisplay : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        string display;
        /// <summary>
        /// 内存中显光组的Text
        /// </summary>
        public string DisplayText
        {
            get { return display; }
            set
            {
                // The comparison is ordinal, so a change only in letter case still counts as a
                // change and raises the event.
                if (string.Equals(display, value, StringComparison.Ordinal))
                    return;

                display = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DisplayText"));
            }
        }

        Color hilightColor;
        /// <summary>
        /// 内存中显光组应该显什么颜色
        /// </summary>
        public Color HighLightColor
        {
            get { return hilightColor; }
            set
            {
                if (Color.Equals(hilightColor, value))
                    return;

                hilightColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HighLightColor"));
            }
        }
    }
}
