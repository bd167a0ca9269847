// Stand-in for Android's android.util.SparseBooleanArray: int keys kept in order, each mapped to a bool.
using System.Collections.Generic;

namespace Android.Util {
	public partial class SparseBooleanArray : Java.Lang.Object {
		readonly SortedList<int, bool> values = new SortedList<int, bool> ();

		public bool Get (int key) {
			bool value;
			return values.TryGetValue (key, out value) && value;
		}

		public void Put (int key, bool value) {
			values [key] = value;
		}

		public void Delete (int key) {
			values.Remove (key);
		}

		public void Clear () {
			values.Clear ();
		}

		public int Size () {
			return values.Count;
		}

		public int KeyAt (int index) {
			return values.Keys [index];
		}

		public bool ValueAt (int index) {
			return values.Values [index];
		}
	}
}
