/*
 * Serves as the base for view models that report property changes through INotifyPropertyChanged.
 * Each Notify overload ends in a raise of PropertyChanged, with this object or a given sender as
 * source and either a property name or ready-made event arguments. The list overloads loop over
 * names and call the single-name forms. With no handler attached, nothing is raised.
 */
using ACME.Interface;
using System.Collections.Generic;
using System.ComponentModel;

namespace ACME.ViewModel
{
    public class BaseViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Notify(string prop)
        {
            // The null check skips building event arguments when no one is listening.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Raises the event alone: the data classes call it beside Notify(prop), which a class may
        /// override to write the value to the box as well.
        /// </summary>
        public void RaisePropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public virtual void Notify(PropertyChangedEventArgs arg)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, arg);
        }

        public virtual void Notify(object sender, string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, new PropertyChangedEventArgs(prop));
        }

        public virtual void Notify(object sender, PropertyChangedEventArgs arg)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, arg);
        }

        public virtual void Notify(List<string> arg)
        {
            // An empty list raises nothing, and a null list throws from the foreach. The call goes
            // through the virtual Notify(string), so an override sees each name.
            foreach (string a in arg)
            {
                this.Notify(a);
            }
        }

        public virtual void Notify(object sender, List<string> arg)
        {
            foreach (string a in arg)
            {
                this.Notify(sender, a);
            }

        }

    }
}
