// Stand-in for Android's android.view.MotionEvent and KeyEvent: plain records of a touch or a key press.
namespace Android.Views {
	public enum MotionEventActions {
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		PointerDown = 5,
		PointerUp = 6,
		Mask = 255
	}

	public sealed partial class MotionEvent : Java.Lang.Object {
		MotionEvent () {
		}

		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) {
			// metaState is dropped here; Android's obtain keeps it, and MetaState returns it.
			return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, X = x, Y = y };
		}

		public long DownTime { get; private set; }
		public long EventTime { get; private set; }
		public MotionEventActions Action { get; private set; }
		public float X { get; private set; }
		public float Y { get; private set; }

		public MotionEventActions ActionMasked {
			get { return Action & MotionEventActions.Mask; }
		}
	}

	public enum KeyEventActions {
		Down = 0,
		Up = 1
	}

	public enum Keycode {
		Back = 4,
		Enter = 66
	}

	public partial class KeyEvent : Java.Lang.Object {
		public KeyEvent (KeyEventActions action, Keycode code) {
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; private set; }
		public Keycode KeyCode { get; private set; }
	}
}
