/*
 * Gives typed, lazily filled access to three views under a FrameLayout root: a progress bar, a
 * status text and a button. Each getter looks up its view by resource id through RetrieveAndMap
 * only while its field is null. RetrieveAndMapAll maps all three at once, and Invalid is a shared
 * instance built with no root.
 */
#pragma warning disable 1591

using Android.Views;
using Android.Widget;

namespace com.lanvoto.app.Resources
{
	public class SplashLayout : LayoutHelperBase
	{
		ProgressBar _progressbar;
		TextView _splash_txtStatus;
		Button _btnRetry;

		public FrameLayout LayoutRoot { get { return (FrameLayout)Root; } }
		public ProgressBar progressbar
		{
			get
			{
				if (_progressbar == null) { RetrieveAndMap (ref _progressbar, Resource.Id.progressbar); }
				return _progressbar;
			}
		}
		public TextView splash_txtStatus
		{
			get
			{
				if (_splash_txtStatus == null) { RetrieveAndMap (ref _splash_txtStatus, Resource.Id.splash_txtStatus); }
				return _splash_txtStatus;
			}
		}
		public Button btnRetry
		{
			get
			{
				if (_btnRetry == null) { RetrieveAndMap (ref _btnRetry, Resource.Id.btnRetry); }
				return _btnRetry;
			}
		}

		public static readonly SplashLayout Invalid = new SplashLayout ();
		private SplashLayout() {}
		public SplashLayout(View root) : base(root) { }

		protected override void RetrieveAndMapAll()
		{
			RetrieveAndMap (ref _progressbar, Resource.Id.progressbar);
			RetrieveAndMap (ref _splash_txtStatus, Resource.Id.splash_txtStatus);
			RetrieveAndMap (ref _btnRetry, Resource.Id.btnRetry);
		}
	}
}

#pragma warning restore 1591
