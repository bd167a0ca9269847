using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.App;

namespace com.lanvoto.app
{
	/// <summary>
	/// A BindableBase whose PropertyChanged handlers always run on the UI thread:
	/// changes made on other threads are posted to it.
	/// </summary>
	public abstract class AsyncBindableBase : BindableBase
	{
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			var uiContext = Application.SynchronizationContext;
			if (uiContext == null || SynchronizationContext.Current == uiContext)
			{
				RaisePropertyChanged(propertyName);
				return;
			}

			uiContext.Post(o => RaisePropertyChanged(propertyName), null);
		}
	}
}
