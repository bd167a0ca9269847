// Host side of the Android stand-in: counts the app's HTTP requests in flight, so that the phone is idle only when none is.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Android.Host {
	static class NetworkActivity {
		static bool observing;

		internal static void Observe() {
			if (observing)
				return;
			observing = true;
			DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener => {
				if (listener.Name == "HttpHandlerDiagnosticListener")
					listener.Subscribe(new Observer<KeyValuePair<string, object>>(OnHttpEvent), name => name.StartsWith("System.Net.Http.HttpRequestOut"));
			}));
		}

		static void OnHttpEvent(KeyValuePair<string, object> e) {
			if (e.Key == "System.Net.Http.HttpRequestOut.Start")
				Phone.BeginBackgroundWork();
			else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
				Phone.EndBackgroundWork();
		}

		class Observer<T> : IObserver<T> {
			readonly Action<T> _onNext;

			public Observer(Action<T> onNext) {
				_onNext = onNext;
			}

			public void OnNext(T value) {
				_onNext(value);
			}

			public void OnCompleted() {
			}

			public void OnError(Exception error) {
			}
		}
	}
}
