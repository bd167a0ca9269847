/*
 * Android list and spinner adapters that bind app data to views. BindableBaseAdapter adds
 * property-change notification to BaseAdapter. The spinner adapters show an IList through the
 * platform's simple spinner row, with each item's text supplied by an override or a delegate.
 * CandidateActionsAdapter and CandidateMessagesAdapter subscribe to AppModel.Instance property
 * changes on construction and unsubscribe on Dispose. They refresh their rows on the UI thread
 * when message or saved-search state changes, and the messages adapter reports delete taps through
 * DeleteMessageRequested with the row index.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.App;
using Android.Widget;

namespace com.lanvoto.app
{
	public abstract class BindableBaseAdapter<T> : BaseAdapter<T>, INotifyPropertyChanged
	{
		public BindableBaseAdapter()
			: base()
		{ }

		public BindableBaseAdapter(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{ }

		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<TProp>(ref TProp storage, TProp value, String propertyName = null)
		{
			// Returns false and raises nothing when object.Equals finds the value unchanged, so
			// setting the same value twice notifies only once.
			if (object.Equals(storage, value))
			{
				return false;
			}

			storage = value;
			this.OnPropertyChanged(propertyName);

			return true;
		}

		protected void OnPropertyChanged(String propertyName = null)
		{
			var changed = this.PropertyChanged;

			if (changed != null)
			{
				// A null name goes out as an empty string, which listeners such as
				// CandidateActionsAdapter treat as every property changing.
				changed(this, new PropertyChangedEventArgs(propertyName ?? String.Empty));
			}
		}
	}

	public abstract class BindableBaseSpinnerAdapter<TCollection, TItem> : BindableBaseAdapter<TItem> where TCollection : IList<TItem>
	{
		private Activity _context;
		private TCollection _collection;

		protected abstract string GetItemString(int position, TItem item);

		public BindableBaseSpinnerAdapter(Activity context, TCollection collection)
		{
			_context = context;
			_collection = collection;
		}

		#region BaseAdapter overrides

		public override TItem this[int position]
		{
			get { return _collection[position]; }
		}

		public override int Count
		{
			get { return _collection.Count; }
		}

		/// <summary>
		/// Row IDs are positions, so they shift when items are inserted or removed.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		#endregion

		/// <summary>
		/// Identifies the item in the collection matching the predicate specified. If multiple items match the predicate, the index of the first matching item is returned. 
		/// If no item matches the predicate, -1 is returned.
		/// </summary>
		/// <param name="predicate">The condition to match.</param>
		/// <returns>The index of the first matching item, or -1 if none match.</returns>
		public int GetPosition(Func<TItem, bool> predicate)
		{
			// Counts items in enumeration order; for example, with items A, B, B a predicate
			// matching B returns 1.
			int counter = 0;
			foreach(TItem item in _collection)
			{
				if(predicate(item))
				{
					return counter;
				}
				counter++;
			}
			return -1;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = _collection[position];

			// Reuses a recycled row when one is given. Otherwise it inflates the platform's
			// single-text spinner row, whose text view has the id Text1.
			if (convertView == null)
			{
				convertView = _context.LayoutInflater.Inflate(global::Android.Resource.Layout.SimpleSpinnerItem, parent, false);
			}

			TextView textView = convertView.FindViewById<TextView>(global::Android.Resource.Id.Text1);
			textView.Text = GetItemString(position, item);

			return convertView;
		}
	}

	public class BindableDelegatingSpinnerAdapter<TCollection, TItem> : BindableBaseSpinnerAdapter<TCollection, TItem> where TCollection : IList<TItem>
	{
		private readonly Func<TItem, string> _getItemString;

		public BindableDelegatingSpinnerAdapter(Activity context, TCollection collection, Func<TItem, string> getItemString)
			: base(context, collection)
		{
			_getItemString = getItemString;
		}

		protected override string GetItemString(int position, TItem item)
		{
			// The position is ignored; only the item reaches the delegate.
			return _getItemString(item);
		}
	}

	public class CandidateActionsAdapter : BaseAdapter<Java.Lang.ICharSequence>
	{
		private readonly Activity Context;
		private Java.Lang.ICharSequence[] _actions;

		private AppModel AppModel
		{
			get { return AppModel.Instance; }
		}

		#region Actions

		private Java.Lang.ICharSequence[] Actions
		{
			// Until the first posted Bind runs, _actions is null and the adapter reports zero
			// rows.
			get { return _actions ?? _noActions; }
		}

		#endregion

		public override int Count
		{
			get
			{
				return Actions.Length;
			}
		}

		public CandidateActionsAdapter(Activity context)
		{
			this.Context = context;

			AppModel.Instance.PropertyChanged += Instance_PropertyChanged;

			Bind();
		}

		private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// An empty name means all properties changed, following the convention
			// OnPropertyChanged uses above.
			if ("".Equals(e.PropertyName) ||
				"CandidateMessages".Equals(e.PropertyName) ||
				"LoadingCandidateMessages".Equals(e.PropertyName) ||
				"SavedJobSearches".Equals(e.PropertyName) ||
				"LoadingSavedJobSearches".Equals(e.PropertyName))
			{
				Bind();
			}
		}

		private void Bind()
		{
			// Rebuilds the array and notifies on the main thread. It calls
			// base.NotifyDataSetChanged directly because the override below would post a second
			// main-thread hop.
			AppModel.RunOnMainThread(() =>
			{
				_actions = GetActions().ToArray();
				base.NotifyDataSetChanged();
			});
		}

		/// <summary>
		/// Yields exactly two rows, one for messages and one for saved searches. Each row is either
		/// a loading text or a count.
		/// </summary>
		private IEnumerable<Java.Lang.ICharSequence> GetActions()
		{
			if (AppModel.LoadingCandidateMessages)
			{
				yield return Native.T(Resource.String.candidatemessages_loading);
			}
			else
			{
				// The plural form is chosen by count; in English, for example, 1 picks the
				// singular form and 3 the plural one. The count is then formatted into that text.
				String format = Context.Resources.GetQuantityText(Resource.Plurals.candidatemessages_messages, AppModel.CandidateMessages.Count);
				yield return Native.F(format, AppModel.CandidateMessages.Count);
			}

			// Saved searches still show as loading while any search lacks its push-notification
			// configuration.
			if (AppModel.LoadingSavedJobSearches || AppModel.SavedJobSearches.Any(s => s.PushNotifyConfiguration == null))
			{
				yield return Native.T(Resource.String.savedsearches_loading);
			}
			else
			{
				String format = Context.Resources.GetQuantityText(Resource.Plurals.savedsearches_searches, AppModel.SavedJobSearches.Count);
				yield return Native.F(format, AppModel.SavedJobSearches.Count);
			}
		}

		public override void NotifyDataSetChanged()
		{
			AppModel.RunOnMainThread(() => base.NotifyDataSetChanged());
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing drops the handler through which the app-wide AppModel holds a
			// reference to this adapter.
			if (disposing)
				AppModel.Instance.PropertyChanged -= Instance_PropertyChanged;
			base.Dispose(disposing);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{		
			TextView textView = convertView as TextView;

			if (textView == null)
			{
				textView = new TextView(Context);
				textView.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
				// LinkMovementMethod lets links inside the action text respond to taps.
				textView.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;
			}

			var item = this[position];

			textView.SetText(item, TextView.BufferType.Normal);

			return textView;
		}

		public override Java.Lang.ICharSequence this[int position]
		{
			get { return Actions[position]; }
		}

		static readonly Java.Lang.ICharSequence[] _noActions = new Java.Lang.ICharSequence[0];

		public override long GetItemId(int position)
		{
			return position;
		}
	}

	public class CandidateMessagesAdapter : BaseAdapter<MessageModel>
	{
		private readonly Activity Context;

		private AppModel AppModel
		{
			get { return AppModel.Instance; }
		}

		public event EventHandler<int> DeleteMessageRequested;

		public override MessageModel this[int position]
		{
			get
			{
				return AppModel.CandidateMessages.GetMessage(position);
			}
		}

		public CandidateMessagesAdapter(Activity context)
		{
			this.Context = context;
			AppModel.PropertyChanged += AppModel_PropertyChanged;
		}

		private void NotifyUIDataSetChanged()
		{			
			// Posts the refresh to the UI thread, whatever thread raised the property change.
			Context.RunOnUiThread(() => NotifyDataSetChanged());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				AppModel.PropertyChanged -= AppModel_PropertyChanged;
			base.Dispose(disposing);
		}

		private void AppModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CandidateMessages" || e.PropertyName == "LoadingCandidateMessages")
			{
                NotifyUIDataSetChanged();
			}
		}

		#region Message Handling

		static readonly MessageCollectionModel EmptyMessages = new MessageCollectionModel();

		public override long GetItemId(int position)
		{
			return position;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var message = this[position];
			// Only a newly inflated row gets the click handler, so recycled rows don't stack
			// duplicate handlers.
			var view = convertView ?? Context.LayoutInflater.Inflate(Resource.Layout.item_Message, parent, false);
			using (var helper = new Resources.item_MessageLayout(view))
			{
				if (convertView == null)
					helper.btnDelete.Click += btnDelete_Click;
				// The tag is rewritten on every bind, so a recycled row's button reports its
				// current position.
				helper.btnDelete.Tag = new Java.Lang.Integer(position);
				helper.android_text1.Text = message.TheMessage.Text;
				helper.textView2.Text = string.Format(Context.GetString(Resource.String.MessageSentTimeFormat), message.TheMessage.CreatedUTC.ToLocalTime());
				// ReadUTC.Value is read only when IsRead is true.
				helper.textView3.Text = message.IsRead ? string.Format(Context.GetString(Resource.String.MessageReadTimeFormat), message.TheMessage.ReadUTC.Value.ToLocalTime()) : Context.GetString(Resource.String.MessageUnread);
				// Only saved-search messages show the open hint; other messages get an empty
				// string.
				helper.textView4.Text = message.TheMessage is LanvoTo.API.SavedSearchMessage ? Context.GetString(Resource.String.Message_OpenSavedSearch) : "";
			}
			return view;
		}

		#endregion

		public override int Count
		{
			get
			{
				return AppModel.CandidateMessages.Count;
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			// Recovers the row index stored in the button tag during GetView and passes it to any
			// DeleteMessageRequested subscribers.
			Java.Lang.Integer messageIndex = (Java.Lang.Integer)((View)sender).Tag;
			EventHandler<int> handler = DeleteMessageRequested;
			if (handler != null)
				handler(sender, messageIndex.IntValue());
		}
	}
	
}
