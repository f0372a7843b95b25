/*
 * Describes one menu entry for WPF binding: its position, label, routed command with parameter,
 * lock and current-item flags, and a free tag object. Every property follows the same pattern. It
 * compares the new value with the stored one and returns if they are equal; otherwise it stores
 * the value and raises PropertyChanged with the property's name. Views therefore update only on
 * real changes, and nothing is raised until a subscriber attaches.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace ACME.UIBase
{
    public class MenuSource : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        uint index;
        public uint Index
        {
            get { return index; }
            set
            {
                if (index == value)
                    return;

                index = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Index"));
            }
        }
        
        string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;

                name = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Name"));
            }
        }

        RoutedCommand command;
        public RoutedCommand Command
        {
            get { return command; }
            set
            {
                // Equals here is the static object.Equals, so null against null counts as equal
                // and raises no event; otherwise the command's own Equals decides.
                if (Equals(command, value))
                    return;

                command = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Command"));
            }
        }

        object cp;
        public object CommandParameter
        {
            get { return cp; }
            set
            {
                // CommandParameter and Tag are compared the same way, so a boxed value equal to
                // the stored one, such as the same number assigned again, raises no event.
                if (Equals(cp, value))
                    return;

                cp = value;
                OnPropertyChanged(new PropertyChangedEventArgs("CommandParameter"));
            }
        }

        bool isLocked;
        public bool IsLocked
        {
            get { return isLocked; }
            set
            {
                if (isLocked == value)
                    return;

                isLocked = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsLocked"));
            }
        }

        bool isCurr = false;
        public bool IsCurrent
        {
            get { return isCurr; }
            set
            {
                if (isCurr == value)
                    return;

                isCurr = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsCurrent"));
            }
        }

        object tag;
        public object Tag
        {
            get { return tag; }
            set
            {
                if (Equals(tag, value))
                    return;

                tag = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Tag"));
            }
        }
    }
}
