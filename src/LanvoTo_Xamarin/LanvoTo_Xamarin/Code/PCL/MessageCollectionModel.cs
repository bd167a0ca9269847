/*
 * Keeps messages fetched from the API, each paired with its locally stored log, and offers counts,
 * deletion and read/seen marking over that list. Each mutating method calls the API or the SQLite
 * store first, then updates the in-memory list or the message objects, and then raises a
 * property-change notification so bindings refresh. The private list and the DeletingMessage flag
 * are shared by all of these methods.
 */
using LanvoTo.API;
using static com.lanvoto.app.SQLiteData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace com.lanvoto.app
{
	public class MessageCollectionModel : AsyncBindableBase, IEnumerable<MessageModel>
	{
		/// <summary>
		/// A single shared instance that starts with no messages.
		/// </summary>
		public static readonly MessageCollectionModel Empty = new MessageCollectionModel();

		private bool _deletingMessage = false;
		private List<MessageModel> _msgs;

		public static async Task<MessageCollectionModel> Load()
		{
			try
			{
				MessageCollection msgs = await APIClient.Client.GetMessages(true);
				IEnumerable<Message> theMsgs = msgs.EmptyIfNull();
				IEnumerable<MessageLog> logs = (await SQLiteData.Instance.GetMessageLogs(theMsgs)).EmptyIfNull();
				// Zip pairs messages and logs by position and stops at the shorter sequence, so 5
				// messages with 3 logs yield 3 models. An APIRequestFailedException gives an empty
				// model, but other exceptions propagate.
				return new MessageCollectionModel(theMsgs.Zip(logs, (m, l) => new MessageModel(m, l)));
			}
			catch (APIRequestFailedException)
			{
			}
			return new MessageCollectionModel();
		}

		public bool DeletingMessage
		{
			get { return _deletingMessage; }
			set { SetProperty(ref _deletingMessage, value); }
		}

		/// <summary>
		/// "New" comes from each model's log state, while "unread" means the message has no
		/// ReadUTC. Each of these properties scans the whole list on every read.
		/// </summary>
		public bool HasNewMessages { get { return _msgs.Any(m => m.IsNew); } }
		public int NewMessageCount { get { return _msgs.Count(m => m.IsNew); } }

		public bool HasUnreadMessages { get { return _msgs.Any(m => !m.TheMessage.ReadUTC.HasValue); } }
		public int UnreadMessageCount { get { return _msgs.Count(m => !m.TheMessage.ReadUTC.HasValue); } }

		public MessageCollectionModel()
		{
			_msgs = new List<MessageModel>();
		}

		public MessageCollectionModel(IEnumerable<MessageModel> messages)
		{
			_msgs = new List<MessageModel>(messages.EmptyIfNull());
		}

		public int Count { get { return _msgs.Count; } }

		public MessageModel GetMessage(int index)
		{
			// Valid indexes run from 0 to Count - 1.
			if (index < 0 || index >= Count)
				throw new IndexOutOfRangeException();
			return _msgs[index];
		}

		/// <summary>
		/// Deletes a message.
		/// </summary>
		/// <param name="index">The index of the message.</param>
		public async Task Delete(int index)
		{
			// The index is checked before the flag is set, so a bad index throws and leaves
			// DeletingMessage untouched.
			MessageModel msg = GetMessage(index);
			DeletingMessage = true;

			try
			{
				await APIClient.Client.DeleteMessages(new IDCollection(new string[] { msg.TheMessage.ID }));
				// The message is removed only once the API call returns. Any failure is swallowed
				// and the message stays in the list, while finally still clears the flag.
				_msgs.Remove(msg);
			}
			catch (Exception)
			{
			}
			finally
			{
				DeletingMessage = false;
			}
			OnPropertyChanged("");
		}

		public async Task Delete(IEnumerable<string> ids)
		{
			if (ids.EmptyIfNull().Any())
			{
				DeletingMessage = true;
				IEnumerable<MessageModel> deleted;

				try
				{
					// ToList fixes the matches before removal, so removing from _msgs doesn't
					// disturb the enumeration. An ID that is passed twice matches its message
					// twice, and the second Remove finds nothing.
					deleted = _msgs.Join(ids, m => m.TheMessage.ID, i => i, (m, i) => (m)).ToList();
					await APIClient.Client.DeleteMessages(new IDCollection(deleted.Select(m => m.TheMessage.ID)));

					foreach (MessageModel m in deleted)
						_msgs.Remove(m);
				}
				catch (Exception)
				{
				}
				finally
				{
					DeletingMessage = false;
				}
				OnPropertyChanged("");
			}
		}

		public async Task DeleteAll()
		{
			if (_msgs.Count > 0)
			{
				DeletingMessage = true;
				
				try
				{
					await APIClient.Client.DeleteMessages(new IDCollection(_msgs.Select(m => m.TheMessage.ID).ToArray()));
					// The list is cleared only if the API call succeeds.
					_msgs.Clear();
				}
				catch (Exception)
				{
				}
				finally
				{
					DeletingMessage = false;
				}
				OnPropertyChanged("");
			}
		}

		public async Task MarkRead(int index)
		{
			MessageModel msg = GetMessage(index);
			try
			{
				await APIClient.Client.MarkMessagesRead(new IDCollection(new string[] { msg.TheMessage.ID }));
			}
			catch (Exception) { }

			// The local read time is set even when the API call failed.
			msg.TheMessage.ReadUTC = DateTime.UtcNow;
			OnPropertyChanged("");
		}

		public async Task MarkRead(IEnumerable<string> msgIDs)
		{
			if (msgIDs.EmptyIfNull().Any())
			{
				try
				{
					await APIClient.Client.MarkMessagesRead(new IDCollection(msgIDs));
				}
				catch (Exception) { }

				DateTime now = DateTime.UtcNow;
				// Only IDs that match a held message take effect, and any unknown IDs are ignored.
				foreach (MessageModel m in _msgs.Join(msgIDs, m => m.TheMessage.ID, s => s, (m, s) => m))
					m.TheMessage.ReadUTC = now;
				OnPropertyChanged("");
			}
		}

		public async Task MarkSeen(int index)
		{
			MessageModel msg = GetMessage(index);

			await SQLiteData.Instance.SetMessageLogsSeen(new string[] { msg.TheMessage.ID });
			// The log is read back after being written, so the model holds the stored state.
			MessageLog log = await SQLiteData.Instance.GetMessageLog(msg.TheMessage);
			msg.SetLog(log);
			OnPropertyChanged("");
		}

		public async Task MarkAllSeen()
		{
			// ToArray takes a snapshot, because the helper enumerates the set more than once and
			// the marking changes IsSeen.
			MessageModel[] notSeen = _msgs.Where(m => !m.IsSeen).ToArray();
			if (notSeen.Length > 0)
			{
				Logger.LogVerbose("Unseen messages to be marked as seen: {0}", notSeen.Length);
				await MarkSeen(notSeen);
				OnPropertyChanged("");
			}
		}

		private static async Task MarkSeen(IEnumerable<MessageModel> notSeen, bool markRead = false)
		{
			IEnumerable<string> ids = notSeen.Select(m => m.TheMessage.ID);
			// One timestamp is taken up front, so every message marked in this call gets the same
			// ReadUTC.
			DateTime? readUTC = markRead ? DateTime.UtcNow : default(DateTime?);
			await SQLiteData.Instance.SetMessageLogsSeen(ids);
			if (markRead)
			{
				try
				{
					await APIClient.Client.MarkMessagesRead(new IDCollection(ids));
				}
				catch (Exception) { }
			}
			// this might set a num of logs < number of messages
			List<MessageLog> logs = await SQLiteData.Instance.GetMessageLogs(notSeen.Select(m => m.TheMessage));
			var e = logs.GetEnumerator();
			foreach (MessageModel m in notSeen)
			{
				// Logs are matched by position. With 4 messages and 2 logs, only the first two get
				// a new log and ReadUTC, even though all four were sent to the store and the API.
				if (!e.MoveNext()) break;
				if (readUTC.HasValue)
					m.TheMessage.ReadUTC = readUTC;
				m.SetLog(e.Current);
			}
		}

		public async Task MarkAllSeenForSearch(string searchID, bool markRead = false)
		{
			MessageModel[] notSeen = _msgs
				.Where(m => m.TheMessage is SavedSearchMessage && ((SavedSearchMessage)m.TheMessage).SavedSearchID == searchID)
				.ToArray();
			if (notSeen.Length > 0)
			{
				Logger.LogVerbose("{0} messages for search {1} to mark as seen{2}", notSeen.Length, searchID, markRead ? " and read." : ".");
				await MarkSeen(notSeen, markRead);
			}
			// The notification is raised even when no message matched.
			OnPropertyChanged("");
		}

		#region IEnumerable

		public IEnumerator<MessageModel> GetEnumerator()
		{
			return _msgs.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
