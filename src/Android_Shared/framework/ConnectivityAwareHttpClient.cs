/*
 * Makes outgoing HTTP requests fail fast when the device reports no active network, and forces a
 * garbage collection on every fiftieth send counted across all handler instances.
 * ConnectivityAwareClientFactory supplies ConnectivityAwareMessageHandler in place of the default
 * handler and passes along the compression flag. Before handing a request to the base handler,
 * SendAsync checks IsConnected. When the device is offline it raises the static RequestFailed
 * event and returns a faulted task holding a NotConnectedException instead of sending.
 */
using System.Threading;
using Android.Content;
using Android.Net;
using LanvoTo.API;
using System.Net.Http;
using LanvoTo.Shared.API;
using System;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Util;

namespace com.lanvoto.app
{
    public class NotConnectedException : APIRequestException
    {
        public Exception OriginalException { get; private set; }

		#region Constructors
		
		public NotConnectedException() : base (null, "Device is not connected to the internet")
        {
        
        }

        public NotConnectedException(Exception originalException) : base(null, "Device is not connected to the internet")
        {
            this.OriginalException = originalException;
        }

		#endregion
	}

    public class ConnectivityAwareClientFactory : DefaultHttpClientFactory
    {
        protected override HttpMessageHandler CreateMessageHandler(WebRequestParameters parameters)
        {
            return new ConnectivityAwareMessageHandler(parameters.EnableCompression);
        }
    }

    public class ConnectivityAwareMessageHandler : ClientMessageHandler
    {
		private const int RequestGCLimit = 50;
		
		static readonly object _locker = new object();
		/// <summary>
		/// Shared by all handlers and guarded by _locker. It is reduced by RequestGCLimit rather
		/// than zeroed when it reaches the limit, so after each send it stays between 0 and 49.
		/// </summary>
		static int _requestGCLimitCounter = 0;

		public static event Action<HttpRequestMessage, Exception> RequestFailed;
		
		public ConnectivityAwareMessageHandler(bool enableCompression = false)
            : base(enableCompression)
        {
        }

        /// <summary>
        /// The static event is copied to a local before the check so a concurrent unsubscribe can't
        /// null it between the check and the call. Subscriber exceptions are swallowed so they
        /// don't replace the NotConnectedException the caller receives.
        /// </summary>
        protected static void OnRequestFailed(HttpRequestMessage msg, Exception ex)
        {
            var handler = RequestFailed;

			if (handler != null)
            {
                try
                {
                    handler(msg, ex);
                }
                catch { }
            }
        }

		public static bool IsConnected
		{
			get
			{
                // If we don't have an application context yet, be generous
                // and return true. Just because the app doesn't have a context
                // yet doesn't mean we aren't connected. It's just a situation
                // that can't use the connectivity manager, which the code below
                // does assume to connect.

                if (Android.App.Application.Context == null)
                {
                    return true;
                }

				var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

				return 
					connectivityManager.ActiveNetworkInfo != null &&
					connectivityManager.ActiveNetworkInfo.IsConnectedOrConnecting;
			}
		}

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
			int currentRequestCount;
			bool collect = false;

			lock (_locker)
			{
				// Example: the 50th send raises the counter to 50, sets collect and drops the
				// counter to 0, so the next collection falls on the 100th send. GC.Collect itself
				// runs outside the lock.
				currentRequestCount = ++_requestGCLimitCounter;
				if (currentRequestCount >= RequestGCLimit)
				{
					collect = true;
					_requestGCLimitCounter -= RequestGCLimit;
				}
			}

			if (collect)
			{
				Logger.LogVerbose("Initiating GC Collection to potentially free up some sockets");
                GC.Collect();
			}
			
			if (!ConnectivityAwareMessageHandler.IsConnected)
            {
                var tcs = new TaskCompletionSource<HttpResponseMessage>();

                // The exception is thrown and caught rather than only constructed, so it carries a
                // stack trace when handed to subscribers and stored in the task.
                try
                {
                    throw new NotConnectedException();
                }
                catch (NotConnectedException ncex)
                {
                    OnRequestFailed(request, ncex);
                    // The failure reaches the caller through the returned task, not as a
                    // synchronous throw from SendAsync.
                    tcs.SetException(ncex);
                    return tcs.Task;
                }
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
