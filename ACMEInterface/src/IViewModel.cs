/*
 * Adds explicit notification calls on top of INotifyPropertyChanged, taking a property name, event
 * args or a list of names, optionally with a sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ACME.Interface
{
    public interface IViewModel : INotifyPropertyChanged
    {
        void Notify(String prop);
        void Notify(PropertyChangedEventArgs arg);
        void Notify(Object sender, String prop);
        void Notify(Object sender, PropertyChangedEventArgs arg);
        void Notify(List<string> arg);
        void Notify(Object sender, List<string> arg);
    }

}
