/*
 * Tracks one input type's support and placement, implementing INotifyPropertyChanged directly
 * rather than through BaseViewModel. Assigning Position derives Used from it. PositionSelect pairs
 * a position with a description and uses the same -1 default.
 */
using ACME.Base;
using ACME.Interface;
using System;
using System.ComponentModel;

namespace ACME.Data
{
    public class InputTypeSetting : IInputTypeSetting, INotifyPropertyChanged
    {
        private InputType inputType;

        public InputType InputType
        {
            get { return inputType; }
            set
            {
                if (inputType != value)
                {
                    inputType = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputType)));
                }
            }
        }

        private bool used;
        public bool Used
        {
            get { return used; }
            set
            {
                if (used != value)
                {
                    used = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Used)));
                }
            }
        }

        /// <summary>
        /// -1 marks no position; any other value, e.g. 0, makes Used true.
        /// </summary>
        private sbyte position = -1;

        public sbyte Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    // Runs before the Position event, so handlers already see Used matching the
                    // new position.
                    this.OnPositionChanged();
                    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Position)));
                }
            }
        }

        private bool support;

        public bool Support
        {
            get { return support; }
            set
            {
                if (support != value)
                {
                    support = value;
                    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Support)));
                }
            }
        }

        /// <summary>
        /// Used can still be assigned directly afterwards, so it reflects Position only as of the
        /// last Position change.
        /// </summary>
        private void OnPositionChanged()
        {
            if (Position != -1)
            {
                this.Used = true;
            }
            else
            {
                this.Used = false;
            }
        }

        /// <summary>
        /// Keeps the event's delegate field out of serialization, so subscribers are not serialized
        /// with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copied to a local so the last subscriber detaching between the null test and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }

    public class PositionSelect
    {
        public string PositionDesc { get; set; }

        public sbyte Position { get; set; } = -1;
    }
}
