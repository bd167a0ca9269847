/*
 * Shows the saved job basket as a checkable list, with a bottom action bar to delete, apply to,
 * refresh, select all and clear the selection. The adapter loads in the background, and a
 * continuation on the UI thread then sets the empty-list message, hides the progress bar and
 * updates the buttons. Every selection change ends in UpdateButtons, which enables apply and
 * delete only while at least one row is checked. Results from the job detail and apply screens
 * come back through OnActivityResult, which removes the applied jobs from the basket and may lead
 * to a one-time store review prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Runtime;
using LanvoTo.API;
using LegacyBar.Library.BarActions;
using Android.OS;
using Android.Views;
using com.lanvoto.app.Services;
using Android.Widget;

namespace com.lanvoto.app.Activities
{
	[Preserve(AllMembers = true)]
	[Activity(Label = "@string/ActivityLabel_JobBasket", LaunchMode = LaunchMode.SingleTask)]
	public partial class JobBasket : BaseListActivity
	{
		public const string IntentDataHost = "JobBasket";
		/// <summary>
		/// Static, so it records across instances whether an instance of this activity is between
		/// resume and pause.
		/// </summary>
		internal static readonly ActivityTracker Tracker = new ActivityTracker();

		/// <summary>
		/// Request code for the JobDetail screen opened by a long press; OnActivityResult handles
		/// it like an apply result.
		/// </summary>
		const int RequestViewJob = 32001;

		TextView _empty;
		/// <summary>
		/// Replaced by each refresh, so it always holds the continuation of the latest load.
		/// </summary>
		Task _loadingTask;

		JobBasketAdapter _adapter;

		ActionLegacyBarAction _deleteAction;
		ActionLegacyBarAction _refreshAction;
		ActionLegacyBarAction _selectNoneAction;
		ActionLegacyBarAction _selectAllAction;
		ActionLegacyBarAction _applySelectedAction;

		protected override void TrackResumed()
		{
			Tracker.IsActive = true;
		}

		protected override void TrackPaused()
		{
			Tracker.IsActive = false;
		}


		protected override bool HasBottomActionBar
		{
			get { return true; }
		}

		protected override int GetContentViewID()
		{
			return Resource.Layout.JobBasket;
		}

		protected override void OnCreated(Bundle bundle)
		{
			LegacyBar.ProgressBarVisibility = ViewStates.Visible;

			this.ListView.Adapter = _adapter = new JobBasketAdapter(this);
			this.ListView.Divider = new ColorDrawable(this.Resources.GetColor(Resource.Color.HairlineColor));
			this.ListView.DividerHeight = 1;

			_adapter.BasketChanged += _adapter_BasketChanged;

			this.FetchView(ref _empty, Android.Resource.Id.Empty);

			this.ListView.ItemLongClick += this.ListView_ItemLongClick;

			// The continuation has no options, so it runs whether the load succeeded or failed;
			// the empty-list message is set only here so it does not show while loading.
			_loadingTask = _adapter.LoadingTask.ContinueWith(
				t =>
				{
					this.RunOnUiThread(() => 
						{
							_empty.SetText(Resource.String.Empty_JobBasket_Message);
							if (LegacyBar.ProgressBarVisibility == ViewStates.Visible)
								LegacyBar.ProgressBarVisibility = ViewStates.Gone;

							UpdateButtons();
						});
				});

			// Delete is the home action; the other four are added in bar order.
			this.BottomActionBar.SetHomeAction(_deleteAction = new ActionLegacyBarAction(this, this.RemoveSelected, Resource.Drawable.navigation_cancel));
			this.BottomActionBar.AddAction(_applySelectedAction = new ActionLegacyBarAction(this, this.ApplySelected, Resource.Drawable.collections_add_to_photos));
			this.BottomActionBar.AddAction(_refreshAction = new ActionLegacyBarAction(this, () =>
			{
				LegacyBar.ProgressBarVisibility = ViewStates.Visible;
				_adapter.ForceReload();
				// Unlike the first load, this continuation only hides the progress bar and does
				// not call UpdateButtons.
				_loadingTask = _adapter.LoadingTask.ContinueWith(t => this.RunOnUiThread(() => LegacyBar.ProgressBarVisibility = ViewStates.Gone));
			}, Resource.Drawable.navigation_refresh));
			this.BottomActionBar.AddAction(_selectAllAction = new ActionLegacyBarAction(this, this.SelectAll, Resource.Drawable.toggle_check_box));
			this.BottomActionBar.AddAction(_selectNoneAction = new ActionLegacyBarAction(this, this.ClearAll, Resource.Drawable.toggle_check_box_outline_blank));
		}

		/// <summary>
		/// Opens JobDetail with only a position and no search or job extra, so it pages through the
		/// basket starting at this row.
		/// </summary>
		void ListView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			e.Handled = true;
			var intent = new Intent(this, typeof(JobDetail));
			intent.PutExtra("position", e.Position);
			this.StartActivityForResult(intent, RequestViewJob);
		}

		/// <summary>
		/// Clears the selection when the basket changes, since checked positions may no longer
		/// point at the same jobs.
		/// </summary>
		void _adapter_BasketChanged()
		{
			this.RunOnUiThreadIfRequired(() => this.ClearAll());
		}

		/// <summary>
		/// Gathers the permanent IDs of checked rows and starts the apply screen with them;
		/// positions at or beyond the adapter count are skipped because checked state can outlive
		/// rows after the basket shrinks.
		/// </summary>
		void ApplySelected()
		{
			var jobIDs = new List<string>();
			foreach(var p in ListViewExtensions.CheckedItemPositionsList(this.ListView))
			{
				if (p < _adapter.Count)
				{
					jobIDs.Add(_adapter[p].PermanentID);
				}
			}

			var intent = new Intent(this, typeof(Apply));
			intent.PutExtra("jobIDs", jobIDs.ToArray());
			this.StartActivityForResult(intent, ActivityCommon.REQUEST_CODE_APPLY_FOR_JOB);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Both request codes are handled the same way: an OK result with a "jobIDs" array
			// means those jobs were applied to.
			if (requestCode == RequestViewJob || requestCode == ActivityCommon.REQUEST_CODE_APPLY_FOR_JOB)
			{
				if (resultCode == Result.Ok && data != null)
				{
					var jobIDs = data.GetStringArrayExtra("jobIDs");
					if (jobIDs != null)
					{
						// One ID picks the singular message, for example, and two or more pick the
						// plural one.
						Toast.MakeText(this, jobIDs.Length == 1 ? Resource.String.Message_ItemAppliedTo : Resource.String.Message_ItemsAppliedTo, ToastLength.Long).Show();

						this.ClearAll();
						this.UpdateButtons();

						// The selection is cleared before the basket is shrunk, so no checked
						// position refers to a removed row.
						this.AppModel.RemoveFromJobBasket(jobIDs);
					}

					// This runs even without "jobIDs"; when auto-registration happened, the review
					// check waits until the user dismisses a dialog, and otherwise it runs at
					// once.
					var autoRegistered = data.GetBooleanExtra("autoRegistered", false);
					if (autoRegistered)
					{
						var builder = new AlertDialog.Builder(this);
						builder.SetPositiveButton(Android.Resource.String.Ok, (o, e) => this.PromptReview());
						builder.SetCancelable(false);
						builder.SetTitle(Resource.String.Dialog_Title_LeaveReview);
						builder.SetMessage(Resource.String.Dialog_LeaveReview);
						var alert = builder.Create();
						alert.Show();
					}
					else
						this.PromptReview();
				}
			}
		}

		/// <summary>
		/// Asks for a store review at most once: the local flag is set before the dialog shows, so
		/// answering No still stops later prompts. It needs more than five stored applications, so
		/// the sixth one is the first to qualify.
		/// </summary>
		private async Task PromptReview()
		{
			var reviewPrompted = APIClient.ClientSettings.GetLocal<bool>("reviewPrompted", false);

			if (!reviewPrompted)
			{
				var count = await SQLiteData.Instance.GetJobApplicationCount();

				if (count > 5)
				{
					APIClient.ClientSettings.SetLocal<bool>("reviewPrompted", true, true);
					// The await may resume off the UI thread, so the dialog is built on it
					// explicitly.
					this.RunOnUiThread(() =>
						{
							var builder = new AlertDialog.Builder(this);
							builder.SetPositiveButton(Android.Resource.String.Yes, this.OpenMarket);
							builder.SetNegativeButton(Android.Resource.String.No, (o, e) => { });
							builder.SetCancelable(false);
							builder.SetTitle(Resource.String.Dialog_Title_ReviewThanks);
							builder.SetMessage(Resource.String.Dialog_ReviewThanks);
							var alert = builder.Create();
							alert.Show();
						});
				}
			}
		}

		void OpenMarket(object sender, DialogClickEventArgs e)
		{
			// Opens the store listing for this app by its package name.
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + this.PackageName));
			this.StartActivity(intent);
		}

		void SelectAll()
		{
			for (var position = 0; position < _adapter.Count; position++)
				this.ListView.SetItemChecked(position, true);

			this.UpdateButtons();
		}

		/// <summary>
		/// Unchecks only positions that are checked now, then refreshes the buttons.
		/// </summary>
		void ClearAll()
		{
			foreach (var position in ListViewExtensions.CheckedItemPositionsList(this.ListView))
				this.ListView.SetItemChecked(position, false);

			this.UpdateButtons();
		}

		/// <summary>
		/// Buttons are refreshed right away, but the selection is cleared only once the basket
		/// removal task finishes; with nothing checked it does nothing.
		/// </summary>
		void RemoveSelected()
		{
			var ids = new List<string>();
			foreach (var p in ListViewExtensions.CheckedItemPositionsList(this.ListView))
			{
				if (p < _adapter.Count)
				{
					var item = _adapter[p];
					ids.Add(item.PermanentID);
				}
			}

			if (ids.Count > 0)
			{
				this.AppModel.RemoveFromJobBasket(ids).ContinueWith(t => this.RunOnUiThreadIfRequired(() => this.ClearAll()));
				this.UpdateButtons();
			}
		}

		protected override void OnListItemClick(ListView l, View v, int position, long id)
		{
			base.OnListItemClick(l, v, position, id);

			this.UpdateButtons();
		}

		/// <summary>
		/// With an empty adapter every action but refresh is disabled. Otherwise select all and
		/// none stay on, and apply and delete are on only if some entry of the sparse
		/// checked-position array is true. Entries can hold false after unchecking, so for
		/// {2:false, 4:true} the scan finds true at index 1 and returns early.
		/// </summary>
		private void UpdateButtons()
		{
			this.RunOnUiThreadIfRequired(() =>
			{
				var count = _adapter.Count;
				if (count == 0)
				{
					this.BottomActionBar.EnableDisableActionButton(_applySelectedAction, false);
					this.BottomActionBar.EnableDisableActionButton(_selectNoneAction, false);
					this.BottomActionBar.EnableDisableActionButton(_selectAllAction, false);
					this.BottomActionBar.EnableDisableActionButton(_deleteAction, false, true);
				}
				else
				{
					this.BottomActionBar.EnableDisableActionButton(_selectNoneAction, true);
					this.BottomActionBar.EnableDisableActionButton(_selectAllAction, true);

					var checkedPositionCount = this.ListView.CheckedItemPositions.Size();
					for (var i = 0; i < checkedPositionCount; i++)
					{
						if (this.ListView.CheckedItemPositions.ValueAt(i))
						{
							this.BottomActionBar.EnableDisableActionButton(_applySelectedAction, true);
							this.BottomActionBar.EnableDisableActionButton(_deleteAction, true, true);
							return;
						}
					}

					this.BottomActionBar.EnableDisableActionButton(_applySelectedAction, false);
					this.BottomActionBar.EnableDisableActionButton(_deleteAction, false, true);
				}
			});
		}
	}
}
