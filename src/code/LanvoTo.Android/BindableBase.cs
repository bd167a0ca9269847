using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;

using Android.Content;

namespace com.lanvoto.app
{
    public abstract class BindableBase<TEventArgs>
        where TEventArgs : PropertyChangedEventArgs
    {
        private EventHandler<TEventArgs> _propertyChanged;
        public event EventHandler<TEventArgs> PropertyChanged { add { EventHandler<TEventArgs> handler = _propertyChanged; EventHandler<TEventArgs> current; do { current = handler; var updatedHandler = (EventHandler<TEventArgs>)Delegate.Combine(current, value); handler = Interlocked.CompareExchange(ref _propertyChanged, updatedHandler, current); } while (handler != current); } remove { EventHandler<TEventArgs> handler = _propertyChanged; EventHandler<TEventArgs> current; do { current = handler; var updatedHandler = (EventHandler<TEventArgs>)Delegate.Remove(current, value); handler = Interlocked.CompareExchange(ref _propertyChanged, updatedHandler, current); } while (handler != current); } }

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
            EventHandler<TEventArgs> handler = this._propertyChanged;
            if (handler != null)
            {
                handler(this, ConstructPropertyChangedEventArgs(propertyName));
            }
        }
    }
}
