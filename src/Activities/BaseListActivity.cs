/*
 * Base class for list screens. It keeps a tracking-info value and carries it between intents,
 * saved-state bundles and the activities it starts, always under the "trackingInfo" key. It shows
 * the Disconnected activity when a request fails with NotConnectedException. It also builds the
 * top action bar with home, profile, settings and basket actions, and keeps the basket and profile
 * icons in step with AppModel. OnCreate is sealed: it restores tracking info, sends the user back
 * to Splash until AppModel.CoreDataTask has run to completion, sets up the layout and bars, and
 * only then calls the abstract OnCreated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.OS;
using Android.Widget;
using com.lanvoto.app.Activities;
using LegacyBar.Library.Bar;
using LegacyBar.Library.BarActions;
using Object = Java.Lang.Object;
using Logger = com.lanvoto.app.Logger;

namespace com.lanvoto.app.Activities
{
	[Android.Runtime.Preserve(AllMembers = true)]
	public abstract class BaseListActivity : LegacyBar.Library.BarBase.LegacyBarListActivity
	{
		/// <summary>
		/// Serialized into extras and bundles by the Set/Get helpers below; null means no override,
		/// and saving null removes the key.
		/// </summary>
		private LanvoTo.API.TrackingInfo _trackingInfoOverride;

		protected LanvoTo.API.IClientSettings ClientSettings
		{
			get { return com.lanvoto.app.APIClient.ClientSettings; }
		}
		protected LanvoTo.API.IClient Client
		{
			get { return com.lanvoto.app.APIClient.Client; }
		}
		protected AppModel AppModel
		{
			get { return AppModel.Instance; }
		}
		 
		internal LanvoTo.API.TrackingInfo TrackingInfoOverride
		{
			get { return _trackingInfoOverride; }
			set { _trackingInfoOverride = value; }
		}

		/// <summary>
		/// Keeps the RequestFailed handler attached at most once, so repeated Ensure calls in
		/// OnCreate and OnResume do not stack it.
		/// </summary>
		private bool _subscribedToReqManager;
		/// <summary>
		/// Stops a burst of NotConnectedException failures from opening several Disconnected
		/// screens; cleared in OnActivityResult when that screen returns.
		/// </summary>
		private bool _calledDisconnectedActivity;
		private LegacyBar.Library.Bar.LegacyBar _bottomBar;
		private ActionLegacyBarAction _basketAction;
		private bool _basketActionAdded;
		private LegacyBarAction _profileAction;

		public LegacyBar.Library.Bar.LegacyBar BottomActionBar
		{
			get
			{
				// Both checks throw, so subclasses must opt in through HasBottomActionBar and read
				// this only after OnCreate has fetched the view.
				if (!HasBottomActionBar)
					throw new System.InvalidOperationException(
						"You must override HasBottomActionBar to return true if you want to support the bottom action bar.");
				if (_bottomBar == null)
					throw new System.InvalidOperationException("Please do not call this property until after the base OnCreate method is called.");
				return _bottomBar;
			}
		}

		protected virtual bool HasBottomActionBar
		{
			get { return false; }
		}

		protected virtual bool AutoHandleNotConnected
		{
			get { return true; }
		}

		protected void EnsureRequestManagerErrorHandler()
		{
			if(_subscribedToReqManager)
				return;

			// RequestFailed is a static event, so the activity stays subscribed until
			// RemoveRequestManagerErrorHandler runs in OnPause or OnDestroy.
			ConnectivityAwareMessageHandler.RequestFailed += ConnectivityAwareMessageHandler_RequestFailed;
			_subscribedToReqManager = true;
		}

		protected void RemoveRequestManagerErrorHandler()
		{
			if (!_subscribedToReqManager)
				return;
			ConnectivityAwareMessageHandler.RequestFailed -= ConnectivityAwareMessageHandler_RequestFailed;
			_subscribedToReqManager = false;
		}

		private void ConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, System.Exception exception)
		{
			// The subclass hook runs first, for every failure type, and may run on a background
			// thread.
			OnConnectivityAwareMessageHandler_RequestFailed(request, exception);

			if (exception is NotConnectedException)
			{
				// The failure can be raised off the UI thread, and starting an activity is
				// marshalled onto it here.
				RunOnUiThreadIfRequired(() =>
				{
					// Both checks are needed: the flag covers this activity, and
					// Disconnected.IsRunning covers a screen already opened by another activity.
					if (!_calledDisconnectedActivity && !Disconnected.IsRunning)
					{
						_calledDisconnectedActivity = true;
						LogVerbose("Showing DisconnectedActivity as web request manager threw NotConnectedException");
						var disconnectIntent = new Intent(this, typeof (Disconnected));
						StartActivityForResult(disconnectIntent, ActivityCommon.REQUEST_CODE_DISCONNECTED);
					}
				});
			}
		}

		/// <summary>
		/// Override to handle specific connection failures, under the assumption only the error is of interest and not the request (which could have occured in any thread) 
		/// </summary>
		protected virtual void OnConnectivityAwareMessageHandler_RequestFailed(HttpRequestMessage request, System.Exception exception)
		{
			
		}

		/// <summary>
		/// Last chance saloon to stop tracking - should only be overriden to dispose of an IHittable
		/// </summary>
		protected virtual void TrackPaused()
		{
			
		}

		/// <summary>
		/// Time for activities to begin new screen trackings
		/// </summary>
		protected virtual void TrackResumed()
		{
			
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// The flag is reset only while AutoHandleNotConnected is true, matching the case where
			// OnCreate subscribed the handler.
			if (AutoHandleNotConnected && requestCode == ActivityCommon.REQUEST_CODE_DISCONNECTED)
			{
				LogVerbose("Returning from DisconnectedActivity");
				_calledDisconnectedActivity = false;
			}
		}

		protected void ReLaunchToSplash()
		{
			Logger.LogVerbose("Re-launching splash screen");
			var intent = new Intent(this, typeof (Splash));
			// NewTask with ClearTop starts Splash on a fresh stack, and NoHistory keeps Splash out
			// of the back stack; the tracking info is copied so it survives the restart.
			intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewTask | ActivityFlags.ClearTop);
			SetTrackingInfoOverrideToIntent(intent);
			// just in case we were launched from a notification
			StartActivity(intent);
			// Finishes this activity, because it never finished its own setup.
			Finish();
		}

		protected virtual bool ShouldContinueOnCreate()
		{
			Logger.LogVerbose("CoreDataTask status is {0}", AppModel.CoreDataTask.Status);
			// Any status other than RanToCompletion (running, faulted, cancelled) makes OnCreate
			// relaunch Splash.
			return AppModel.CoreDataTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;
		}

		protected void GetTrackingInfoOverrideFromIntent(Intent intent)
		{
			// A null intent leaves the current override unchanged, but an intent without the key
			// clears it.
			if (intent == null)
			{
				LogVerbose("No intent from which to retrieve tracking info");
				return;
			}
			var trackingInfoString = intent.GetStringExtra("trackingInfo");
			if (trackingInfoString != null)
			{
				// Parses the string written by SetTrackingInfoOverrideToIntent through
				// APITypes.ToString.
				_trackingInfoOverride = LanvoTo.API.APITypes.FromString<LanvoTo.API.TrackingInfo>(trackingInfoString);
				LogVerbose("Loaded tracking info {0} from intent", trackingInfoString);
			}
			else
			{
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in intent - setting it to null", trackingInfoString);
			}
		}

		protected void GetTrackingInfoOverrideFromBundle(Bundle bundle)
		{
			// Same rules as the intent version: a null bundle changes nothing, and a bundle
			// without the key clears the override.
			if (bundle == null)
			{
				LogVerbose("No bundle from which to retrieve tracking info");
				return;
			}
			var trackingInfoString = bundle.GetString("trackingInfo");
			if (trackingInfoString != null)
			{
				_trackingInfoOverride = LanvoTo.API.APITypes.FromString<LanvoTo.API.TrackingInfo>(trackingInfoString);
				LogVerbose("Loaded tracking info {0} from bundle", trackingInfoString);
			}
			else
			{
				_trackingInfoOverride = null;
				LogVerbose("No tracking info in bundle - setting it to null", trackingInfoString);
			}
		}

		protected internal void SetTrackingInfoOverrideToIntent(Intent intent, LanvoTo.API.TrackingInfo adhocTrackingInfo = null)
		{
			if (intent == null)
				return;
			// An ad hoc value takes priority over the stored override; when both are null, the key
			// is removed so a reused intent carries no stale tracking info.
			var info = adhocTrackingInfo ?? TrackingInfoOverride;
			if (info == null)
			{
				RemoveTrackingInfoFromIntentInternal(intent);
				return;
			}
			var trackingInfoString = LanvoTo.API.APITypes.ToString(info);
			LogVerbose("Setting tracking info {0} into intent", trackingInfoString);
			intent.PutExtra("trackingInfo", trackingInfoString);
		}

		protected internal void SetTrackingInfoOverrideToBundle(Bundle bundle, LanvoTo.API.TrackingInfo adhocTrackingInfo = null)
		{
			if (bundle == null)
				return;
			// Same priority as the intent version: the ad hoc value first, then the override, and
			// removal when neither is set.
			var info = adhocTrackingInfo ?? TrackingInfoOverride;
			if (info == null)
			{
				RemoveTrackingInfoFromBundleInternal(bundle);
				return;
			}
			var trackingInfoString = LanvoTo.API.APITypes.ToString(info);
			LogVerbose("Setting tracking info {0} into bundle", trackingInfoString);
			bundle.PutString("trackingInfo", trackingInfoString);
		}

		protected internal void RemoveTrackingInfoFromIntent(Intent intent)
		{
			if(intent!=null)
				RemoveTrackingInfoFromIntentInternal(intent);
		}

		protected internal void RemoveTrackingInfoFromBundle(Bundle bundle)
		{
			if (bundle != null)
				RemoveTrackingInfoFromBundleInternal(bundle);
		}

		private void RemoveTrackingInfoFromIntentInternal(Intent intent)
		{
			if (intent.HasExtra("trackingInfo"))
				intent.RemoveExtra("trackingInfo");
		}

		private void RemoveTrackingInfoFromBundleInternal(Bundle bundle)
		{
			if (bundle.ContainsKey("trackingInfo"))
				bundle.Remove("trackingInfo");
		}

		protected sealed override void OnCreate(Bundle bundle)
		{
			LogEventVerbose();
			if(AutoHandleNotConnected)
				EnsureRequestManagerErrorHandler();

			// Saved state is checked first; the intent is read only if no override was restored,
			// so a recreated activity keeps its own value.
			GetTrackingInfoOverrideFromBundle(bundle);
			if(TrackingInfoOverride==null)
				GetTrackingInfoOverrideFromIntent(Intent);

			if (!ShouldContinueOnCreate())
			{
				// base.OnCreate must still run, as Android requires, before ReLaunchToSplash
				// finishes the activity; null is passed so no saved state is restored.
				base.OnCreate(null);
				ReLaunchToSplash();
				return;
			}

			base.OnCreate(bundle);
			// Sets the menu, the content view and the top bar before the bottom bar is looked up,
			// because FindViewById needs the layout in place.
			OnCreatePartial(bundle);
			if (HasBottomActionBar)
			{
				FetchView(ref _bottomBar, Resource.Id.BottomActionBar);
				if (_bottomBar == null)
					throw new System.InvalidOperationException(
						"No bottom action bar found in layout - either add it correctly, or don't override HasBottoMActionBar");
			}
			// Subclasses start their own setup here, once the layout and bars exist.
			OnCreated(bundle);
		}

		protected abstract void OnCreated(Bundle bundle);

		protected abstract int GetContentViewID();

		protected override void OnNewIntent(Intent intent)
		{
			LogEventVerbose();
			base.OnNewIntent(intent);
			// A reused activity takes its tracking info from the new intent, which clears the
			// override when the key is absent.
			GetTrackingInfoOverrideFromIntent(intent);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			LogEventVerbose();
			base.OnSaveInstanceState(outState);
			if (outState == null)
				return;
			// Saves the current override so that OnCreate or OnRestoreInstanceState can read it
			// back after the activity is recreated.
			SetTrackingInfoOverrideToBundle(outState);
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			LogEventVerbose();
			base.OnRestoreInstanceState(savedInstanceState);
			if (savedInstanceState == null)
				return;
			GetTrackingInfoOverrideFromBundle(savedInstanceState);
		}

		protected override void OnResume()
		{
			LogEventVerbose();
			TrackResumed();
			var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
			// Every notification posted by the app is cancelled whenever any screen built on this
			// class comes to the front.
			notificationManager.CancelAll();
			if (AutoHandleNotConnected)
				EnsureRequestManagerErrorHandler();
			base.OnResume();
			// Paired with the removals in OnPause, so each handler is attached once while the
			// activity is visible.
			AppModel.JobBasketChanged += AppModel_JobBasketChanged;
			AppModel.PropertyChanged += AppModel_PropertyChanged;
			// Re-syncs the icons because the basket or messages may have changed while the
			// activity was paused.
			SyncBasketAction();
			SyncProfileAction();
		}

		protected override void OnPause()
		{
			LogEventVerbose();
			TrackPaused();
			// Removed whatever AutoHandleNotConnected returns; the Remove method is a no-op when
			// the handler was never added.
			RemoveRequestManagerErrorHandler();
			base.OnPause();
			AppModel.JobBasketChanged -= AppModel_JobBasketChanged;
			AppModel.PropertyChanged -= AppModel_PropertyChanged;
		}

		protected override void OnDestroy()
		{
			LogEventVerbose();
			RemoveRequestManagerErrorHandler();
			base.OnDestroy();
		}

		protected virtual Type GetHomeScreenActivityType()
		{
			return typeof (Search);
		}

		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			return false;
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			return false;
		}

		private void LegacyBarCommon()
		{

			// find LegacyBar on the screen
			LegacyBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.LegacyBar);
			// add the standard home menu item
			AddHomeAction();
			// add actions that are unique on each activity
			AddActionBarActions();
		}

		protected virtual void AddHomeAction()
		{
			var homeType = GetHomeScreenActivityType();
			AddHomeAction(() =>
			{
				// Starts the home activity unless the current activity's type is assignable from
				// the home type, for example when already on Search.
				if (!GetType().IsAssignableFrom(homeType))
				{
					var homeIntent = new Intent(this, homeType);
					homeIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
					StartActivity(homeIntent);
				}
			}, GetHomeIcon(), GetHomeIsUpEnabled());
		}

		protected virtual bool GetHomeIsUpEnabled()
		{
			return false;
		}

		protected virtual int GetHomeIcon()
		{
			return Resource.Drawable.jobservelogo_bar;
		}

		protected virtual void SyncBasketAction()
		{
			// Exact type match only, so a subclass of JobBasket would still show the basket
			// action.
			if (GetType().Equals(typeof(JobBasket)))
				// not on the basket screen because there you have to open a job to remove it from basket
				return;
			// An empty basket hides the action; a basket with one or more items shows it.
			if (AppModel.JobBasket.Count==0)
				RemoveBasketAction();
			else
				AddBasketAction();
		}

		protected virtual void AddActionBarActions()
		{
			// Enumerating GetActionBarActions here is what assigns _profileAction, so
			// SyncProfileAction does nothing before this runs.
			foreach (var barAction in GetActionBarActions())
				LegacyBar.AddAction(barAction);
			SyncBasketAction();
		}

		private void AppModel_JobBasketChanged()
		{
			SyncBasketAction();
		}

		private void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Reacts to CandidateMessages changes and to an empty property name; other property
			// changes are ignored.
			if (e.PropertyName == "" || e.PropertyName == nameof(AppModel.CandidateMessages))
				SyncProfileAction();
		}

		protected virtual void AddBasketAction()
		{
			// The action is created once and reused, so a later remove and re-add work on the same
			// object.
			if(_basketAction==null)
				_basketAction = CreateBasketAction();
			RunOnUiThreadIfRequired(() =>
			{
				if (!_basketActionAdded)
				{
					// Inserted at index 0 so the basket appears before the other actions; the flag
					// stops it being added twice when the basket changes repeatedly.
					LegacyBar.AddAction(_basketAction, 0);
					_basketActionAdded = true;
				}
			});
		}

		protected void NavigateToBasket()
		{
			var jobBasketIntent = new Intent(this, typeof (JobBasket));
			// ReorderToFront brings an existing basket screen forward instead of creating another
			// one on top.
			jobBasketIntent.AddFlags(ActivityFlags.ReorderToFront);
			SetTrackingInfoOverrideToIntent(jobBasketIntent);
			StartActivity(jobBasketIntent);
		}

		protected virtual ActionLegacyBarAction CreateBasketAction()
		{
			return new ActionLegacyBarAction(this, NavigateToBasket, Resource.Drawable.basket);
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

		protected virtual IEnumerable<LegacyBarAction> GetActionBarActions()
		{
			// The assignment keeps a reference to the profile action so that its button icon can
			// be swapped later.
			yield return _profileAction = new MenuItemLegacyBarAction(this, this, Resource.Id.ProfileMenuItem,
				Resource.Drawable.profile, Resource.String.ProfileFull)
			{
				ActionType = ActionType.DefaultBackground,
			};
			yield return new MenuItemLegacyBarAction(this, this, Resource.Id.PreferencesMenuItem, Resource.Drawable.ab_icon_settings,
				Resource.String.Settings)
			{
				ActionType = ActionType.DefaultBackground,
			};
		}

		protected virtual void SyncProfileAction()
		{
			if (_profileAction == null)
				return;
			// The messages and the button are captured before the UI-thread call; a missing
			// button, such as when there is no bar layout, skips the update.
			var msgs = AppModel.CandidateMessages;
			if (msgs == null)
				return;

			var actionView = LegacyBar.GetActionButton(_profileAction) as ImageButton;
			if (actionView == null)
				return;

			RunOnUiThreadIfRequired(() =>
			{
				// Shows the mail variant of the profile icon while unread messages exist, and the
				// plain icon otherwise.
				if (msgs.HasUnreadMessages)
				{
					actionView.SetImageResource(Resource.Drawable.profilewithmail);
					actionView.Invalidate();
				}
				else
				{
					actionView.SetImageResource(Resource.Drawable.profile);
					actionView.Invalidate();
				}
			});
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			var activityTypeToNavigateTo = GetActivityTypeForMenu(item.ItemId);
			// Short-circuits: unknown item IDs return false without navigating, and so does a menu
			// target that is the current activity.
			return activityTypeToNavigateTo != null &&
				   ShouldNavigateFromMenuOptionTo(activityTypeToNavigateTo, item.ItemId) &&
				   NavigateFromMenuOptionTo(activityTypeToNavigateTo, item.ItemId);
		}

		protected virtual Intent GetIntentForMenuOption(Type activityType, int menuItemID)
		{
			var intent = new Intent(this, activityType);
			intent.AddFlags(ActivityFlags.ReorderToFront);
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
			// Exact type comparison, so choosing the entry for the screen already shown does
			// nothing.
			return !activityType.Equals(GetType());
		}

		protected virtual Type GetActivityTypeForMenu(int menuItemID)
		{
			switch (menuItemID)
			{
				case Resource.Id.ProfileMenuItem:
					return typeof (Candidate);
				case Resource.Id.PreferencesMenuItem:
					return typeof (Preferences);
			}
			return null;
		}

		protected Lazy<TView> FetchViewLazy<TView>(int resId) where TView : View
		{
			// FindViewById runs only on first access to Value, so this can be called before
			// SetContentView.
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

		protected internal void RunOnUiThreadIfRequired(Action action)
		{
			// MainLooper is compared with the current thread's looper: on the UI thread the action
			// runs at once, and from any other thread it is posted to the UI thread.
			if (MainLooper != Looper.MyLooper())
				RunOnUiThread(action);
			else
				action();
		}

		protected void HideSoftKeyboard()
		{
			var imm = Android.Views.InputMethods.InputMethodManager.FromContext(this);
			// Nothing happens when no view has focus, because the window token comes from the
			// focused view.
			if (imm != null && CurrentFocus != null)
				imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
		}

		protected void LogEventVerbose([CallerMemberName] string eventName = null)
		{
			// CallerMemberName fills in the calling method, so a call from OnResume logs "Activity
			// event for <type>: OnResume".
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

		protected void LogException(System.Exception ex)
		{
			Logger.LogException(ex);
		}

		private void OnCreatePartial(Bundle bundle)
		{
			// Every screen built on this class uses the Main menu resource.
			MenuId = Resource.Menu.Main;

			foreach (var flag in Enum.GetValues(typeof (ActivityFlags)).Cast<ActivityFlags>())
			{
				// Logs each ActivityFlags value whose bits are all set in the launching intent's
				// flags.
				if ((Intent.Flags & flag) == flag)
					LogVerbose("Flag {0} set", flag);
			}

			var contentViewId = GetContentViewID();

			// A zero ID skips both SetContentView and the top-bar setup, so the profile and basket
			// actions are never built for that screen.
			if (contentViewId != 0)
			{
				SetContentView(contentViewId);

				LegacyBarCommon();
			}
		}
	}
}
