/*
 * Gives subclasses a PropertyChanged event with an argument type they choose. SetProperty stores a
 * value and raises the event only when object.Equals reports a difference, returning whether
 * anything changed. Each event argument is built by the subclass through
 * ConstructPropertyChangedEventArgs, and CallerMemberName supplies the calling property's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Android.Content;

namespace com.lanvoto.app
{
    public abstract class BindableBase<TEventArgs>
        where TEventArgs : PropertyChangedEventArgs
    {
        public event EventHandler<TEventArgs> PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value)) return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected abstract TEventArgs ConstructPropertyChangedEventArgs(string propertyName);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copied to a local so a handler removed after the null check can't cause a null call.
            EventHandler<TEventArgs> handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, ConstructPropertyChangedEventArgs(propertyName));
            }
        }
    }
}
