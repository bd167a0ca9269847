/*
 * Abstract base for the app's fragment activities. It provides shared lifecycle handling, a
 * tracking-info value passed between activities through intents and saved state, a switch to the
 * Disconnected screen when requests fail for lack of a connection, the legacy top bar with home,
 * profile, preferences and basket actions, and menu navigation. The sealed OnCreate runs a fixed
 * sequence: subscribe to request failures, restore tracking info, verify core data, set the
 * content view and bars, then call the subclass's OnCreated. OnResume subscribes to model events
 * and OnPause unsubscribes them, so only the resumed activity reacts to those events.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using LanvoTo.API;
using LegacyBar.Library.BarBase;
using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using System.ComponentModel;
using Android.Views;
using Android.Util;
using Android.Views.InputMethods;
using System.Security.Permissions;
using Android.Widget;

namespace com.lanvoto.app.Activities
{
	[Android.Runtime.PreserveAttribute(AllMembers = true)]
	public abstract class BaseFragmentActivity : LegacyBarFragmentActivity
	{
		/// <summary>
		/// Request code passed to StartActivityForResult when showing Disconnected, so
		/// OnActivityResult can recognise the return.
		/// </summary>
		const int RequestReturningFromDisconnected = 32000;
		/// <summary>
		/// Key used for the serialized tracking info in both intent extras and saved-state bundles.
		/// </summary>
		const string TrackingInfoKey = "trackingInfo";

		/// <summary>
		/// Tracking info loaded from the saved bundle, the launching intent or a new intent, and
		/// copied into intents started from here. When it is null, no key is written and any
		/// existing key is removed.
		/// </summary>
		private TrackingInfo _trackingInfoOverride;
        /// <summary>
        /// Guards the static RequestFailed event against double subscription, which would run the
        /// handler twice per failure; unsubscribe happens only when this is set.
        /// </summary>
        private bool _subscribedToReqManager;
        /// <summary>
        /// Set when Disconnected is launched and cleared on return, so repeated failures don't
        /// stack several Disconnected screens.
        /// </summary>
        private bool _calledDisconnectedActivity;

		// Bottom action bar
		LegacyBar.Library.Bar.LegacyBar _bottomBar;

		// optional stuff
		ActionLegacyBarAction _basketAction;
		/// <summary>
		/// Whether the basket action is currently on the bar; it makes add and remove idempotent.
		/// </summary>
		bool _basketActionAdded;

		/// <summary>
		/// Assigned only when GetActionBarActions is enumerated. Until then SyncProfileAction does
		/// nothing.
		/// </summary>
		LegacyBarAction _profileAction;

		#region Abstract members
		/// <summary>
		/// Called last in OnCreate, only when core data is ready and after the content view and
		/// bars are set up.
		/// </summary>
		protected abstract void OnCreated(Android.OS.Bundle bundle);
		/// <summary>
		/// Returning 0 skips SetContentView and the top bar setup.
		/// </summary>
		protected abstract int GetContentViewID();
		#endregion

		protected IClientSettings ClientSettings { get { return APIClient.ClientSettings; } }
		protected IClient Client { get { return APIClient.Client; } }
		protected AppModel AppModel { get { return AppModel.Instance; } }

		internal TrackingInfo TrackingInfoOverride
		{
			get { return _trackingInfoOverride; }
			set { _trackingInfoOverride = value; }
		}

		/// <summary>
		/// Throws if HasBottomActionBar is false, or if read before OnCreate has fetched the bar
		/// from the layout.
		/// </summary>
		public LegacyBar.Library.Bar.LegacyBar BottomActionBar
		{
			get
			{
				if (!HasBottomActionBar)
					throw new InvalidOperationException("You must override HasBottomActionBar to return true if you want to support the bottom action bar.");

				if (_bottomBar == null)
					throw new InvalidOperationException("Please do not call this property until after the base OnCreate method is called.");

				return _bottomBar;
			}
		}

		/// <summary>
		/// Whether this activity should have a bottom action bar or not .. override as you require
		/// </summary>
		/// <value><c>true</c> if has bottom action bar; otherwise, <c>false</c>.</value>
		protected virtual bool HasBottomActionBar
		{
			get { return false; }
		}

        /// <summary>
        /// When true, OnCreate and OnResume subscribe to request failures and OnActivityResult
        /// clears the disconnected flag; OnPause and OnDestroy unsubscribe either way.
        /// </summary>
        protected virtual bool AutoHandleNotConnected
        {
            get { return true; }
        }

		protected void EnsureRequestManagerErrorHandler()
		{
			if (!_subscribedToReqManager)
			{
                ConnectivityAwareMessageHandler.RequestFailed += ConnectivityAwareMessageHandler_RequestFailed;
				_subscribedToReqManager = true;
			}
		}

		protected void RemoveRequestManagerErrorHandler()
		{
			if (_subscribedToReqManager)
			{
                ConnectivityAwareMessageHandler.RequestFailed -= ConnectivityAwareMessageHandler_RequestFailed;
				_subscribedToReqManager = false;
			}
		}

        /// <summary>
        /// Runs on whatever thread raised the failure. The subclass hook runs first; only a
        /// NotConnectedException then leads to the Disconnected screen, with the flag check done
        /// inside the UI-thread action.
        /// </summary>
        void ConnectivityAwareMessageHandler_RequestFailed(System.Net.Http.HttpRequestMessage request, Exception exception)
		{
            OnConnectivityAwareMessageHandler_RequestFailed(request, exception);

            if (exception is NotConnectedException)
            {
                // on the UI thread, call the disconnected activity (if not already running)
			    Action action = () =>
				    {
					    // Disconnected.IsRunning also stops a second launch when another activity
					    // has already shown it.
					    if (!_calledDisconnectedActivity && !Disconnected.IsRunning)
					    {
						    _calledDisconnectedActivity = true;
						    LogVerbose("Showing DisconnectedActivity as web request manager threw NotConnectedException");
						    var intent = new Intent(this, typeof(Disconnected));
						    StartActivityForResult(intent, RequestReturningFromDisconnected);
					    }
				    };

			    RunOnUiThreadIfRequired(action);
            }
		}

		/// <summary>
		/// Triggered whenever the connectivity aware message handler encounters a 
		/// problem with a web request.
		/// </summary>
		/// <remarks>
		/// THIS MAY NOT BE ON THE UI THREAD.
		/// </remarks>
        protected virtual void OnConnectivityAwareMessageHandler_RequestFailed(System.Net.Http.HttpRequestMessage request, Exception exception)
		{
		}

        protected virtual void TrackPaused()
		{
		}

        protected virtual void TrackResumed()
		{
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// The flag is cleared only when AutoHandleNotConnected is true.
			if (AutoHandleNotConnected && requestCode == RequestReturningFromDisconnected)
			{
				LogVerbose("Returning from DisconnectedActivity");
				_calledDisconnectedActivity = false;
			}
		}

		/// <summary>
		/// Starts Splash with ClearTop, NoHistory and NewTask, forwards the current tracking info,
		/// then finishes this activity.
		/// </summary>
		protected void ReLaunchToSplash()
		{
			Logger.LogVerbose("Re-launching splash screen");
			var intent = new Intent(this, typeof(Splash));
			intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NoHistory | ActivityFlags.NewTask);
			SetTrackingInfoOverrideToIntent(intent);
			StartActivity(intent);
			Finish();
		}

		/// <summary>
		/// Only RanToCompletion counts as ready; a running, faulted or cancelled task makes
		/// OnCreate relaunch the splash screen.
		/// </summary>
		protected virtual bool ShouldContinueOnCreate()
		{
			Logger.LogVerbose("CoreDataTask status is {0}", AppModel.CoreDataTask.Status);
			return AppModel.CoreDataTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
		}

		/// <summary>
		/// A missing extra resets the override to null, so a new intent without tracking info
		/// clears any earlier value; a null intent leaves it unchanged.
		/// </summary>
		protected void GetTrackingInfoOverrideFromIntent(Intent intent)
		{
			if (intent == null)
			{
				LogVerbose("No intent from which to retrieve tracking info");
				return;
			}

			var value = intent.GetStringExtra(TrackingInfoKey);
			if (value != null)
			{
				// Parsed from the same string form that SetTrackingInfoOverrideToIntent and
				// SetTrackingInfoOverrideToBundle write with APITypes.ToString.
				_trackingInfoOverride = APITypes.FromString<TrackingInfo>(value);
				LogVerbose("Loaded tracking info {0} from intent", value);
			}
			else
			{
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in intent - setting it to null", value);
			}
		}

		/// <summary>
		/// Same rules as the intent version: a null bundle leaves the override unchanged, while a
		/// bundle without the key sets it to null.
		/// </summary>
		protected void GetTrackingInfoOverrideFromBundle(Bundle bundle)
		{
			if (bundle == null)
			{
				LogVerbose("No bundle from which to retrieve tracking info");
				return;
			}

			var value = bundle.GetString(TrackingInfoKey);
			if (value != null)
			{
				_trackingInfoOverride = APITypes.FromString<TrackingInfo>(value);
				LogVerbose("Loaded tracking info {0} from bundle", value);
			}
			else
			{
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in bundle - setting it to null", value);
			}
		}

		/// <summary>
		/// An ad hoc value takes precedence over the stored override. With neither, the key is
		/// removed so a reused intent carries no stale tracking info.
		/// </summary>
		internal protected void SetTrackingInfoOverrideToIntent(Intent intent, TrackingInfo adhocTrackingInfo = null)
		{
			if (intent == null)
				return;

			var info = adhocTrackingInfo ?? TrackingInfoOverride;
			if (info == null)
			{
				RemoveTrackingInfoFromIntentInternal(intent);
				return;
			}

			var str = APITypes.ToString(info);
			LogVerbose("Setting tracking info {0} into intent", str);
			intent.PutExtra(TrackingInfoKey, str);
		}

		internal protected void SetTrackingInfoOverrideToBundle(Bundle bundle, TrackingInfo adhocTrackingInfo = null)
		{
			if (bundle == null)
				return;

			var info = adhocTrackingInfo ?? TrackingInfoOverride;
			if (info == null)
			{
				RemoveTrackingInfoFromBundleInternal(bundle);
				return;
			}

			var str = APITypes.ToString(info);
			LogVerbose("Setting tracking info {0} into bundle", str);
			bundle.PutString(TrackingInfoKey, str);
		}

		internal protected void RemoveTrackingInfoFromIntent(Intent intent)
		{
			if (intent != null)
				RemoveTrackingInfoFromIntentInternal(intent);
		}

		internal protected void RemoveTrackingInfoFromBundle(Bundle bundle)
		{
			if (bundle != null)
				RemoveTrackingInfoFromBundleInternal(bundle);
		}

		/// <summary>
		/// Internal variants assume a non-null argument; the public Remove methods check for null
		/// first.
		/// </summary>
		void RemoveTrackingInfoFromIntentInternal(Intent intent)
		{
			if (intent.HasExtra(TrackingInfoKey))
				intent.RemoveExtra(TrackingInfoKey);
		}

		void RemoveTrackingInfoFromBundleInternal(Bundle bundle)
		{
			if (bundle.ContainsKey(TrackingInfoKey))
				bundle.Remove(TrackingInfoKey);
		}

		#region Android Lifecycle Overrides
		/// <summary>
		/// Sealed so subclasses hook in through OnCreated and GetContentViewID, keeping this setup
		/// order intact.
		/// </summary>
		protected sealed override void OnCreate(Bundle bundle)
        {
            LogEventVerbose();

            if (AutoHandleNotConnected)
            {
                EnsureRequestManagerErrorHandler();
            }
			
			// Saved state is read first, so a recreated activity keeps its own value; the
			// launching intent is used only when the bundle gave nothing.
			GetTrackingInfoOverrideFromBundle(bundle);
			if (TrackingInfoOverride == null)
				GetTrackingInfoOverrideFromIntent(Intent);

			if (!ShouldContinueOnCreate())
			{
				// base.OnCreate must still be called before the activity finishes; passing null
				// discards the saved state because the activity is about to be replaced.
				base.OnCreate(null);
				ReLaunchToSplash();
				return;
			}
			
			base.OnCreate(bundle);

			OnCreatePartial(bundle);

			if (HasBottomActionBar)
			{
				// Looked up only after OnCreatePartial has set the content view; a layout without
				// the BottomActionBar id makes this throw.
				FetchView(ref _bottomBar, Resource.Id.BottomActionBar);
				if (_bottomBar == null)
					throw new InvalidOperationException("No bottom action bar found in layout - either add it correctly, or don't override HasBottoMActionBar");
			}

			OnCreated(bundle);
        }

        /// <summary>
        /// Replaces the override with the new intent's value, or null if that intent has none.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            LogEventVerbose();
            base.OnNewIntent(intent);
            GetTrackingInfoOverrideFromIntent(intent);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            LogEventVerbose();
            // Tracking info is written after the base call so the bundle passed to recreation
            // carries it.
            base.OnSaveInstanceState(outState);

            if (outState != null)
                SetTrackingInfoOverrideToBundle(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            LogEventVerbose();
            base.OnRestoreInstanceState(savedInstanceState);
            if (savedInstanceState != null)
                GetTrackingInfoOverrideFromBundle(savedInstanceState);
        }

		protected override void OnResume()
		{
            LogEventVerbose();
            TrackResumed();
            var manager = GetSystemService(Context.NotificationService) as NotificationManager;
            // Each resume cancels every notification posted by the app.
            manager.CancelAll();
		
            if (AutoHandleNotConnected)
            {
                EnsureRequestManagerErrorHandler();
            }

			base.OnResume();

			// pick up basket item property changed events
			AppModel.JobBasketChanged += AppModel_JobBasketChanged;
			AppModel.PropertyChanged += AppModel_PropertyChanged;

			// Syncs at once, because model changes made while paused were not observed.
			SyncBasketAction();
			SyncProfileAction();
		}

		protected override void OnPause()
		{
            LogEventVerbose();
            TrackPaused();
			// Removed unconditionally; the subscription flag makes this a no-op when nothing was
			// subscribed.
			RemoveRequestManagerErrorHandler();

			base.OnPause();

			// release the app model basket changed event
			AppModel.JobBasketChanged -= AppModel_JobBasketChanged;
			AppModel.PropertyChanged -= AppModel_PropertyChanged;
		}
		
		protected override void OnDestroy()
		{
            LogEventVerbose();
            RemoveRequestManagerErrorHandler();
			base.OnDestroy();
		}
		#endregion

		protected virtual Type GetHomeScreenActivityType()
		{
			return typeof(Search);
		}

		#region LegacyBar overrides
		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			return false;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			return false;
		}
		#endregion

		/// <summary>
		/// Called only when a content view was set, since the LegacyBar id is looked up in that
		/// layout.
		/// </summary>
		void LegacyBarCommon()
        {
			LegacyBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.LegacyBar);
			AddHomeAction();
			AddActionBarActions();
        }

		/// <summary>
		/// Tapping home starts the home activity type with ClearTop and NewTask, unless that type
		/// can be assigned to this activity's type; for example, nothing happens when the current
		/// activity is Search itself.
		/// </summary>
		protected virtual void AddHomeAction()
		{
			var homeType = GetHomeScreenActivityType();

			AddHomeAction(() =>
				{
					if (!GetType().IsAssignableFrom(homeType))
					{
						var intent = new Intent(this, homeType);
						intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
						StartActivity(intent);
					}
				}, GetHomeIcon(), GetHomeIsUpEnabled());
		}

		protected virtual bool GetHomeIsUpEnabled()
		{
			return false;
		}

		protected virtual int GetHomeIcon()
		{
			return Resource.Drawable.logo;
		}

		/// <summary>
		/// A basket count of 0 removes the action and any other count adds it; both paths are
		/// idempotent through _basketActionAdded.
		/// </summary>
		protected virtual void SyncBasketAction()
		{
			// Don't do this for the JobBasketActivity itself
			if (GetType().Equals(typeof(JobBasket)))
				return;

			if (AppModel.JobBasket.Count == 0)
				RemoveBasketAction();
			else
				AddBasketAction();
		}

		/// <summary>
		/// Profile and preferences are added first. The basket action is then inserted at index 0,
		/// so it appears before them.
		/// </summary>
		protected virtual void AddActionBarActions()
		{
			foreach (var action in GetActionBarActions())
				LegacyBar.AddAction(action);
			SyncBasketAction();
		}

		void AppModel_JobBasketChanged()
		{
			SyncBasketAction();
		}

		void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// An empty property name is treated as "all properties changed", so the profile icon
			// is refreshed then too.
			if (e.PropertyName == "CandidateMessages"
				|| e.PropertyName == "")
				SyncProfileAction();
		}

		/// <summary>
		/// The action is created once and reused, so RemoveBasketAction removes the same instance
		/// that was added.
		/// </summary>
		protected virtual void AddBasketAction()
		{
			if (_basketAction == null)
				_basketAction = CreateBasketAction();

			RunOnUiThreadIfRequired(() =>
				{
					if (!_basketActionAdded)
					{
						LegacyBar.AddAction(_basketAction, 0);
						_basketActionAdded = true;
					}
				});
		}

		protected void NavigateToBasket()
		{
			var intent = new Intent(this, typeof (JobBasket));
			intent.AddFlags(ActivityFlags.SingleTop);
			SetTrackingInfoOverrideToIntent(intent);
			StartActivity (intent);
		}

		protected virtual ActionLegacyBarAction CreateBasketAction()
		{
			return new ActionLegacyBarAction(this, NavigateToBasket, Resource.Drawable.ic_action_basket);
		}

		protected void RemoveBasketAction()
		{
			RunOnUiThreadIfRequired(() =>
				{
					if (_basketActionAdded)
					{
						LegacyBar.RemoveAction(_basketAction);
						_basketActionAdded = false;
					}
				});
		}

		/// <summary>
		/// An iterator: _profileAction is assigned only when enumeration reaches it, and each
		/// enumeration creates new action instances.
		/// </summary>
		protected virtual IEnumerable<LegacyBarAction> GetActionBarActions()
		{
            // Profile action
			yield return _profileAction = new MenuItemLegacyBarAction(this, this, Resource.Id.Action_Profile, Resource.Drawable.ic_action_contact, Resource.String.my_profile_title) { 
                ActionType = ActionType.ButtonMenuItem };

            // Applications / Preferences activity
			yield return new MenuItemLegacyBarAction (this, this, Resource.Id.Action_Preferences, Resource.Drawable.ic_action_preferences, Resource.String.preferences_title) { 
                ActionType = ActionType.ButtonMenuItem };
		}

		/// <summary>
		/// Returns without changes if the profile action, the messages or its image button is
		/// missing. Otherwise it swaps the icon on the UI thread based on unread messages and
		/// invalidates the button so it redraws.
		/// </summary>
		protected virtual void SyncProfileAction()
		{
			if (_profileAction == null)
				return;

			var msgs = AppModel.CandidateMessages;
			if (msgs == null)
				return;

			var actionView = LegacyBarExtensions.GetActionButton(LegacyBar, _profileAction) as ImageButton;
			if (actionView == null)
				return;

			RunOnUiThreadIfRequired(() =>
				{
					if (msgs.HasUnreadMessages)
						actionView.SetImageResource(Resource.Drawable.action_contact_alert);
					else
						actionView.SetImageResource(Resource.Drawable.ic_action_contact);
					actionView.Invalidate();
				});
		}

		/// <summary>
		/// Maps the item id to an activity type, skips navigation when the target is the current
		/// type, and then navigates. Unmapped ids return false without navigating.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var newActivityType = GetActivityTypeForMenu(item.ItemId);
			return newActivityType != null 
					&& ShouldNavigateFromMenuOptionTo(newActivityType, item.ItemId) 
					&& NavigateFromMenuOptionTo(newActivityType, item.ItemId);
		}

		protected virtual Intent GetIntentForMenuOption(Type activityType, int menuItemID)
		{
			var intent = new Intent(this, activityType);
			// SingleTop reuses an instance already at the top of the stack, which then receives
			// OnNewIntent instead of being recreated.
			intent.AddFlags(ActivityFlags.SingleTop);
			return intent;
		}

		protected virtual bool NavigateFromMenuOptionTo(Type activityType, int menuItemID)
		{
			var intent = GetIntentForMenuOption(activityType, menuItemID);
			StartActivity(intent);
			return true;
		}

		protected virtual bool ShouldNavigateFromMenuOptionTo(Type activityType, int menuItemID)
		{
			return !activityType.Equals(GetType());
		}

		protected virtual Type GetActivityTypeForMenu(int menuItemID)
		{
			switch (menuItemID)
			{
				case Resource.Id.Action_Profile:
					return typeof(Candidate);

				case Resource.Id.Action_Preferences:
					return typeof(Preferences);

				default:
					return null;
			}
		}

		#region viewFetching
		/// <summary>
		/// The lookup is deferred until Value is first read, so the Lazy can be created before
		/// SetContentView as long as it is read afterwards.
		/// </summary>
		protected Lazy<TView> FetchViewLazy<TView>(int resId) where TView : View
		{
			return new Lazy<TView>(() => FindViewById<TView>(resId));
		}

		protected void FetchViewLazy<TView>(ref Lazy<TView> target, int resId) where TView : View
		{
			target = FetchViewLazy<TView>(resId);
		}

		protected void FetchView<TView>(ref TView view, int resId) where TView : View
		{
			view = FindViewById<TView>(resId);
		}
		#endregion


		/// <summary>
		/// Compares the main looper with the current thread's looper: on the UI thread the action
		/// runs synchronously, otherwise it is posted with RunOnUiThread.
		/// </summary>
		protected internal void RunOnUiThreadIfRequired(Action action)
		{
			if (MainLooper != Looper.MyLooper())
				RunOnUiThread(action);
			else
				action();
		}

		protected void HideSoftKeyboard()
		{
			var inputMethodManager = InputMethodManager.FromContext(this);
			if (inputMethodManager != null && CurrentFocus != null)
				inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// CallerMemberName fills in the caller's name, so a call from OnResume logs "OnResume".
		/// </summary>
		protected void LogEventVerbose([CallerMemberName]string eventName = null)
		{
			var name = GetType().Name;
			LogVerbose("Activity event for {0}: {1}", name, eventName);
		}

		protected void LogVerbose(string format, params object[] formatArgs)
		{
			Logger.LogVerbose(format, formatArgs);
		}

		protected void LogDebug(string format, params object[] formatArgs)
		{
			Logger.LogDebug(format, formatArgs);
		}

		protected void LogInfo(string format, params object[] formatArgs)
		{
			Logger.LogInfo(format, formatArgs);
		}

		protected void LogAssert(string format, params object[] formatArgs)
		{
			Logger.LogAssert(format, formatArgs);
		}

		protected void LogWarning(string format, params object[] formatArgs)
		{
			Logger.LogWarning(format, formatArgs);
		}

		protected void LogError(string format, params object[] formatArgs)
		{
			Logger.LogError(format, formatArgs);
		}

		protected void LogException(Exception ex)
		{
			Logger.LogException(ex);
		}

		void OnCreatePartial(Bundle bundle)
		{
			// The menu id is set even when there is no content view; a content id of 0 leaves the
			// activity without a view or top bar.
			MenuId = Resource.Menu.base_menu;
			var content = GetContentViewID();
			if (content != 0)
			{
				SetContentView(content);
				LegacyBarCommon();
			}
		}
	}
}
