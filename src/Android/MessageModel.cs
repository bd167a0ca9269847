/*
 * Combines a Message with an optional local MessageLog: read comes from the message's ReadUTC,
 * seen from a nonzero log Seen value, and new means neither of the two.
 */
using LanvoTo.API;
using static com.lanvoto.app.SQLiteData;

namespace com.lanvoto.app
{
	public class MessageModel
	{
		readonly Message _msg;
		MessageLog _log;

		public Message TheMessage {
			get {
				return _msg;
			}
		}

		public bool IsNew {
			get {
				return !_msg.ReadUTC.HasValue && !IsSeen;
			}
		}

		public bool IsRead {
			get {
				return _msg.ReadUTC.HasValue;
			}
		}

		public bool IsSeen {
			get {
				return _log != null && _log.Seen != 0;
			}
		}

		internal MessageModel(Message msg, MessageLog log) {
			_msg = msg;
			_log = log;
		}

		internal void SetLog(MessageLog log) {
			_log = log;
		}
	}
}
