/*
 * Base activity that holds back startup until the app's core data task has finished, carries a
 * serialized tracking-info value between activities in intent extras and saved-state bundles, and
 * opens the Disconnected screen when a web request fails with NotConnectedException. It also
 * builds a top action bar with home, profile and preferences actions plus a basket action shown
 * only while the job basket has items. OnCreate is sealed: it loads tracking info, may relaunch
 * the splash screen, sets the content view and bars, and only then calls the subclass's OnCreated.
 * Subscriptions to request failures and AppModel events are added in OnResume and removed in
 * OnPause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Views.InputMethods;
using Android.Runtime;

using com.lanvoto.app.Activities;

using LanvoTo.API;

using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using LegacyBar.Library.BarBase;

namespace com.lanvoto.app.Activities {
	/// <summary>
	/// Keeps all members from being removed by the Xamarin linker.
	/// </summary>
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public abstract class BaseActivity : LegacyBarActivity {
		/// <summary>
		/// Filled from the saved bundle, the launching intent or OnNewIntent, and written back into
		/// outgoing intents and saved state; null means there is no override.
		/// </summary>
		TrackingInfo _trackingInfoOverride;
		/// <summary>
		/// Guards the subscription to the static RequestFailed event so the handler is never
		/// attached twice or detached when it was never attached.
		/// </summary>
		bool _subscribedToReqManager;
		/// <summary>
		/// Set when Disconnected is started and cleared when it returns, so repeated failures in
		/// between launch it only once.
		/// </summary>
		bool _calledDisconnectedActivity;

		/// <summary>
		/// Runs last in OnCreate, and only when core data is ready, after the content view and bars
		/// are set up.
		/// </summary>
		protected abstract void OnCreated(Bundle bundle);
		/// <summary>
		/// Layout resource for the screen; returning 0 skips SetContentView and all action bar
		/// setup.
		/// </summary>
		protected abstract int GetContentViewID();
		
				
		LegacyBar.Library.Bar.LegacyBar _bottomBar;
		ActionLegacyBarAction _basketAction;
		/// <summary>
		/// Records whether the basket action is on the bar, so adding and removing it repeatedly is
		/// harmless.
		/// </summary>
		bool _basketActionAdded;
		/// <summary>
		/// Assigned only while GetActionBarActions is enumerated; if an override does not yield it,
		/// SyncProfileAction does nothing.
		/// </summary>
		LegacyBarAction _profileAction;

		protected IClientSettings ClientSettings {
			get { return com.lanvoto.app.APIClient.ClientSettings; }
		}

		protected IClient Client {
			get { return com.lanvoto.app.APIClient.Client; }
		}

		protected AppModel AppModel {
			get { return com.lanvoto.app.AppModel.Instance; }
		}

		internal TrackingInfo TrackingInfoOverride {
			get { return _trackingInfoOverride; }
			set { _trackingInfoOverride = value; }
		}

		public LegacyBar.Library.Bar.LegacyBar BottomActionBar {
			get {
				if(!HasBottomActionBar)
					throw new InvalidOperationException("You must override HasBottomActionBar to return true if you want to support the bottom action bar.");
				if(_bottomBar == null)
					throw new InvalidOperationException("Please do not call this property until after the base OnCreate method is called.");
				return _bottomBar;
			}
		}

		/// <summary>
		/// Override in subclasses to return true if we want to have an action bar at the bottom of the screen.
		/// </summary>
		protected virtual bool HasBottomActionBar {
			get { return false; }
		}
		
		/// <summary>
		/// When true, the not-connected handler is attached in OnCreate and OnResume; OnPause and
		/// OnDestroy detach it either way.
		/// </summary>
		protected virtual bool AutoHandleNotConnected {
			get { return true; }
		}

		protected void EnsureRequestManagerErrorHandler() {
			if(!_subscribedToReqManager) {
				ConnectivityAwareMessageHandler.RequestFailed += ConnectivityAwareMessageHandler_RequestFailed;
				_subscribedToReqManager = true;
			}
		}

		protected void RemoveRequestManagerErrorHandler() {
			if(_subscribedToReqManager) {
				ConnectivityAwareMessageHandler.RequestFailed -= ConnectivityAwareMessageHandler_RequestFailed;
				_subscribedToReqManager = false;
			}
		}

		/// <summary>
		/// The virtual hook sees every failure; only NotConnectedException opens Disconnected, and
		/// the Disconnected.IsRunning check stops a second activity from opening it too.
		/// </summary>
		void ConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, Exception exception) {
			OnConnectivityAwareMessageHandler_RequestFailed(request, exception);
			if(exception is NotConnectedException) {
				this.RunOnUiThreadIfRequired(() => {
					if(!_calledDisconnectedActivity && !Disconnected.IsRunning) {
						_calledDisconnectedActivity = true;
						LogVerbose("Showing DisconnectedActivity as web request manager threw NotConnectedException");
						var intent = new Intent(this, typeof(com.lanvoto.app.Activities.Disconnected));
						this.StartActivityForResult(intent, ActivityCommon.REQUEST_CODE_DISCONNECTED);
					}
				});
			}
		}

		protected virtual void OnConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, Exception exception) {
		}

		protected virtual void TrackPaused() {
			
		}

		protected virtual void TrackResumed() {
			
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data) {
			base.OnActivityResult (requestCode, resultCode, data);
			// The flag is reset only when this activity handles not-connected itself, matching the
			// request code used when launching.
			if(AutoHandleNotConnected && requestCode == ActivityCommon.REQUEST_CODE_DISCONNECTED) {
				LogVerbose("Returning from DisconnectedActivity");
				_calledDisconnectedActivity = false;
			}
		}

		protected void ReLaunchToSplash() {
			Logger.LogVerbose("Re-launching splash screen");
			var intent = new Intent(this, typeof(Splash));
			// ClearTop and NewTask start the splash in a fresh task, NoHistory keeps it off the
			// back stack, and Finish removes this activity.
			intent.AddFlags (ActivityFlags.ClearTop | ActivityFlags.NoHistory | ActivityFlags.NewTask);
			this.SetTrackingInfoOverrideToIntent (intent);
			this.StartActivity (intent);
			this.Finish ();
		}

		/// <summary>
		/// Faulted, canceled or still-running core data all count as not ready and lead to the
		/// splash relaunch.
		/// </summary>
		protected virtual bool ShouldContinueOnCreate() {
			Logger.LogVerbose("CoreDataTask status is {0}", AppModel.CoreDataTask.Status);
			return AppModel.CoreDataTask.Status == TaskStatus.RanToCompletion;
		}
		
		protected void GetTrackingInfoOverrideFromIntent(Intent intent) {
			// A null intent leaves the current value unchanged, while an intent without the extra
			// clears it.
			if(intent == null) {
				LogVerbose("No intent from which to retrieve tracking info");
				return;
			}
			string payLoad = intent.GetStringExtra("trackingInfo");
			if(payLoad != null) {
				_trackingInfoOverride = APITypes.FromString<TrackingInfo>(payLoad);
				LogVerbose("Loaded tracking info {0} from intent", payLoad);
			} else {
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in intent - setting it to null", payLoad);
			}
		}
		
		protected void GetTrackingInfoOverrideFromBundle(Bundle bundle) {
			if(bundle == null) {
				LogVerbose("No bundle from which to retrieve tracking info");
				return;
			}
			string payLoad = bundle.GetString("trackingInfo");
			if(payLoad != null) {
				_trackingInfoOverride = APITypes.FromString<TrackingInfo>(payLoad);
				LogVerbose("Loaded tracking info {0} from bundle", payLoad);
			} else {
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in bundle - setting it to null", payLoad);
			}
		}

		protected internal void SetTrackingInfoOverrideToIntent(Intent intent, TrackingInfo adhocTrackingInfo = null) {
			if(intent == null)
				return;
			// An ad hoc value wins over the stored override; if both are null, any old extra is
			// removed so a reused intent does not carry a stale value.
			var trackingInfo = adhocTrackingInfo ?? TrackingInfoOverride;
			if(trackingInfo == null) {
				this.RemoveTrackingInfoFromIntentInternal(intent);
				return;
			}
			string payLoad = APITypes.ToString(trackingInfo);
			LogVerbose("Setting tracking info {0} into intent", payLoad);
			intent.PutExtra("trackingInfo", payLoad);
		}
		
		protected internal void SetTrackingInfoOverrideToBundle(Bundle bundle, TrackingInfo adhocTrackingInfo = null) {
			if(bundle == null)
				return;
			var trackingInfo = adhocTrackingInfo ?? TrackingInfoOverride;
			if(trackingInfo == null) {
				this.RemoveTrackingInfoFromBundleInternal(bundle);
				return;
			}
			string payLoad = APITypes.ToString(trackingInfo);
			LogVerbose("Setting tracking info {0} into bundle", payLoad);
			bundle.PutString("trackingInfo", payLoad);
		}

		protected internal void RemoveTrackingInfoFromIntent(Intent intent) {
			if(intent != null) {
				RemoveTrackingInfoFromIntentInternal(intent);
			}
		}
		
		protected internal void RemoveTrackingInfoFromBundle(Bundle bundle) {
			if(bundle != null) {
				RemoveTrackingInfoFromBundleInternal(bundle);
			}
		}

		/// <summary>
		/// Shared by the public remover and by SetTrackingInfoOverrideToIntent, which has already
		/// checked for null.
		/// </summary>
		private void RemoveTrackingInfoFromIntentInternal(Intent intent) {
			if(intent.HasExtra("trackingInfo"))
				intent.RemoveExtra("trackingInfo");
		}

		private void RemoveTrackingInfoFromBundleInternal(Bundle bundle) {
			if(bundle.ContainsKey("trackingInfo"))
				bundle.Remove("trackingInfo");
		}
		
		protected sealed override void OnCreate(Bundle bundle) {
			LogEventVerbose();
			
			if(AutoHandleNotConnected) {
				EnsureRequestManagerErrorHandler();
			}
			 
			// Saved state wins; the intent is read only when the bundle gives no value, including
			// on first launch when the bundle is null.
			GetTrackingInfoOverrideFromBundle(bundle);
			if(TrackingInfoOverride == null)
				GetTrackingInfoOverrideFromIntent(this.Intent);

			if(!ShouldContinueOnCreate()) {
				// The base OnCreate must still run before finishing, or Android raises an error;
				// passing null skips restoring saved state into an activity that is about to
				// finish.
				base.OnCreate(null);
				ReLaunchToSplash();
				return;
			}

			base.OnCreate(bundle);
			OnCreatePartial(bundle);

			if(HasBottomActionBar) {
				// Looked up only after OnCreatePartial has set the content view, so the layout
				// must contain this id.
				this.FetchView(ref _bottomBar, global::com.lanvoto.app.Resource.Id.BottomActionBar);
				if(_bottomBar == null)
					throw new InvalidOperationException("No bottom action bar found in layout - either add it correctly, or don't override HasBottoMActionBar");
			}
			OnCreated(bundle);
		}

		protected override void OnNewIntent(Intent intent) {
			LogEventVerbose();
			base.OnNewIntent(intent);
			// Replaces the override with the new intent's value, or clears it if the extra is
			// absent.
			GetTrackingInfoOverrideFromIntent(intent);
		}

		protected override void OnSaveInstanceState(Bundle outState) {
			LogEventVerbose();
			base.OnSaveInstanceState(outState);
			if(outState != null) {
				// Saves the override so OnCreate can read it back first when the activity is
				// recreated.
				SetTrackingInfoOverrideToBundle(outState);
			}
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState) {
			LogEventVerbose();
			base.OnRestoreInstanceState(savedInstanceState);
			if(savedInstanceState != null) {
				GetTrackingInfoOverrideFromBundle(savedInstanceState);
			}
		}

		protected override void OnResume() {
			LogEventVerbose();

			// dismiss any notifications
			TrackResumed();
			var notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
			// Cancels every notification this app has shown.
			notificationManager.CancelAll();
			
			if(AutoHandleNotConnected) {
				EnsureRequestManagerErrorHandler();
			}
			base.OnResume();
			// Events missed while paused are caught up by the two sync calls that follow.
			AppModel.JobBasketChanged += OnJobBasketChanged;
			AppModel.PropertyChanged += OnAppModelPropertyChanged;
			SyncBasketAction();
			SyncProfileAction();
		}

		protected override void OnPause() {
			LogEventVerbose();
			TrackPaused();
			RemoveRequestManagerErrorHandler();
			base.OnPause();
			// Detached here so a paused activity does not receive AppModel events.
			AppModel.JobBasketChanged -= OnJobBasketChanged;
			AppModel.PropertyChanged -= OnAppModelPropertyChanged;
		}

		protected override void OnDestroy() {
			LogEventVerbose();
			RemoveRequestManagerErrorHandler();
			base.OnDestroy();
		}

		protected virtual Type GetHomeScreenActivityType() {
			return typeof(Activities.Search);
		}

		/// <summary>
		/// Returning false here and in OnCreateOptionsMenu keeps the system options menu hidden;
		/// menu entries go through the legacy bar.
		/// </summary>
		public override bool OnPrepareOptionsMenu(IMenu menu) {
			return false;
		}

		public override bool OnCreateOptionsMenu(IMenu menu) {
			return false;
		}

		void LegacyBarCommon()
		{
			// Must run after SetContentView, because the bar is found in the loaded layout.
			this.LegacyBar = this.FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.LegacyActionBar);
			AddHomeAction();
			AddActionBarActions();
		}

		protected virtual void AddHomeAction() {
			var homeType = GetHomeScreenActivityType();
			base.AddHomeAction(() => {
				// IsAssignableFrom is true when the home type is this type or derives from it; for
				// example, on Search with the default home type, tapping home does nothing.
				if(!this.GetType().IsAssignableFrom(homeType)) {
					var intent = new Intent(this, homeType);
					intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
					this.StartActivity(intent);
				}
			}, GetHomeIcon(), GetHomeIsUpEnabled());
		}

		protected virtual bool GetHomeIsUpEnabled() {
			return false;
		}

		protected virtual int GetHomeIcon() {
			return Resource.Drawable.home_launcher;
		}
		
		protected virtual void SyncBasketAction() {
			// The basket screen never shows a shortcut to itself.
			if(GetType().Equals(typeof(JobBasket)))
				return;
			if(AppModel.JobBasket.Count > 0) {
				AddBasketAction();
			} else {
				RemoveBasketAction();
			}
		}
		
		protected virtual void AddActionBarActions() {
			foreach(var action in GetActionBarActions()) {
				LegacyBar.AddAction(action);
			}
			this.SyncBasketAction();
		}
		
		void OnJobBasketChanged() {
			SyncBasketAction();
		}

		void OnAppModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
			// An empty property name means all properties changed, so the profile icon is
			// refreshed then as well.
			if(e.PropertyName == "" || e.PropertyName == "CandidateMessages") {
				SyncProfileAction();
			}
		}

		protected virtual void AddBasketAction() {
			// One instance is created and reused, so RemoveAction can find the same object later;
			// it is inserted at index 0.
			if(_basketAction == null) {
				_basketAction = CreateBasketAction();
			}
			this.RunOnUiThreadIfRequired(() => {
				if(!_basketActionAdded) {
					LegacyBar.AddAction(_basketAction, 0);
					_basketActionAdded = true;
				}
			});
		}

		protected void NavigateToBasket() {
			var intent = new Intent(this, typeof(JobBasket));
			// ReorderToFront brings an existing JobBasket instance forward instead of stacking a
			// new one.
			intent.AddFlags(ActivityFlags.ReorderToFront);
			SetTrackingInfoOverrideToIntent(intent);
			StartActivity(intent);
		}

		protected virtual ActionLegacyBarAction CreateBasketAction() {
			return new ActionLegacyBarAction(this, NavigateToBasket, Resource.Drawable.job_list);
		}
		
		protected void RemoveBasketAction() {
			RunOnUiThreadIfRequired(() => {
				if(_basketActionAdded) {
					LegacyBar.RemoveAction(_basketAction);
					_basketActionAdded = false;
				}
			});
		}
		
		protected virtual IEnumerable<LegacyBarAction> GetActionBarActions() {
			// The assignment happens only when AddActionBarActions enumerates this iterator.
			yield return _profileAction = new MenuItemLegacyBarAction(this, this, Resource.Id.Candidate, Resource.Drawable.profile_button, Resource.String.Candidate) { ActionType = ActionType.AlwaysShow };
			yield return new MenuItemLegacyBarAction(this, this, Resource.Id.Preferences, Resource.Drawable.settings_button, Resource.String.Preferences) { ActionType = ActionType.AlwaysShow };
		}

		protected virtual void SyncProfileAction() {
			// Exits when there is no profile action, no messages, or the bar's button for it is
			// not an ImageButton.
			if(_profileAction == null)
				return;
			var msgs = this.AppModel.CandidateMessages;
			if(msgs == null)
				return;
			var actionView = this.LegacyBar.GetActionButton(_profileAction) as ImageButton;
			if(actionView == null)
				return;
			RunOnUiThreadIfRequired(() => {
				if(msgs.HasUnreadMessages) {
					actionView.SetImageResource(Resource.Drawable.profile_button_notification);
					actionView.Invalidate();
				} else {
					actionView.SetImageResource(Resource.Drawable.profile_button);
					actionView.Invalidate();
				}
			});
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			var activityType = GetActivityTypeForMenu(item.ItemId);
			// The item counts as handled only when its id maps to a type, that type is not the
			// current screen, and navigation reports success; otherwise false leaves it to other
			// handlers.
			if(activityType != null && ShouldNavigateFromMenuOptionTo(activityType, item.ItemId) && NavigateFromMenuOptionTo(activityType, item.ItemId))
				return true;
			return false;
		}

		protected virtual Intent GetIntentForMenuOption(Type activityType, int menuItemID) {
			var intent = new Intent(this, activityType);
			intent.AddFlags(ActivityFlags.ReorderToFront);
			return intent;
		}

		protected virtual bool NavigateFromMenuOptionTo(Type activityType, int menuItemID) {
			var intent = GetIntentForMenuOption(activityType, menuItemID);
			StartActivity(intent);
			return true;
		}

		protected virtual bool ShouldNavigateFromMenuOptionTo(Type activityType, int menuItemID) {
			// Stops a menu option from relaunching the screen already showing.
			return !activityType.Equals(GetType());
		}
		
		protected virtual Type GetActivityTypeForMenu(int menuItemID) {
			switch(menuItemID) {
			case Resource.Id.Candidate: return typeof(Activities.Candidate);
			case Resource.Id.Preferences: return typeof(Activities.Preferences);
			}
			return null;
		}

		protected Lazy<TView> FetchViewLazy<TView>(int resId)
			where TView : View
		{
			// FindViewById runs on the first read of Value, so this can be called before
			// SetContentView as long as Value is read afterwards.
			return new Lazy<TView>(() => FindViewById<TView>(resId));
		}
		
		protected void FetchViewLazy<TView>(ref Lazy<TView> target, int resId)
			where TView : View
		{
			target = FetchViewLazy<TView>(resId);
		}

		protected void FetchView<TView>(ref TView view, int resId)
			where TView : View
		{
			view = FindViewById<TView>(resId);
		}

		protected internal void RunOnUiThreadIfRequired(Action action) {
			// On the main looper the action runs at once; from any other thread it is posted to
			// the UI thread.
			if(MainLooper != Looper.MyLooper())
				RunOnUiThread(action);
			else
				action();
		}

		protected void HideSoftKeyboard() {
			InputMethodManager imm = InputMethodManager.FromContext(this);
			// Does nothing when no view has focus, because there is no window token to hide from.
			if(imm != null && this.CurrentFocus != null)
				imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, HideSoftInputFlags.None);
		}
		
		/// <summary>
		/// CallerMemberName fills in the calling method, so a call from OnResume on Search logs
		/// "Activity event for Search: OnResume".
		/// </summary>
		protected void LogEventVerbose([CallerMemberName]string eventName = null) {
			string typeName = GetType().Name;
			LogVerbose("Activity event for {0}: {1}", typeName, eventName);
		}
		
		protected void LogVerbose(string format, params object[] formatArgs) {
			Logger.LogVerbose(format, formatArgs);
		}
		
		protected void LogDebug(string format, params object[] formatArgs) {
			Logger.LogDebug(format, formatArgs);
		}
		
		protected void LogInfo(string format, params object[] formatArgs) {
			Logger.LogInfo(format, formatArgs);
		}

		protected void LogAssert(string format, params object[] formatArgs) {
			Logger.LogAssert(format, formatArgs);
		}
		
		protected void LogWarning(string format, params object[] formatArgs) {
			Logger.LogWarning(format, formatArgs);
		}
		
		protected void LogError(string format, params object[] formatArgs) {
			Logger.LogError(format, formatArgs);
		}
		
		protected void LogException(Exception ex) {
			Logger.LogException(ex);
		}

		void OnCreatePartial(Bundle bundle) {
			// The menu id is set even when there is no layout; a zero layout id skips both the
			// content view and the legacy bar setup.
			MenuId = Resource.Menu.Base;
			var resId = GetContentViewID();
			if(resId != 0) {
				this.SetContentView (resId);
				LegacyBarCommon ();
			}
		}
	}
}
