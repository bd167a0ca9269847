/*
 * Base for objects that announce property changes: setters call SetProperty, which stores the
 * value and raises PropertyChanged only when the value differs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace com.lanvoto.app
{
	public abstract class BindableBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			// object.Equals handles nulls, so setting null over null raises nothing.
			if (object.Equals(storage, value))
				return false;

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			RaisePropertyChanged(propertyName);
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			// The handler is copied first, so a handler removed on another thread between the
			// check and the call cannot leave it null.
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
