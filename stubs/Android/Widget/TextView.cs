// Stand-in for Android's android.widget.TextView, EditText and Button: a view showing (or editing) a text, with its change events.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget {
	public partial class TextView : View {
		public enum BufferType {
			Normal = 0,
			Spannable = 1,
			Editable = 2
		}

		public class EditorActionEventArgs : EventArgs {
			public EditorActionEventArgs (bool handled, ImeAction actionId, KeyEvent e) {
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; private set; }
			public KeyEvent Event { get; private set; }
		}

		Java.Lang.ICharSequence text = new Java.Lang.String ("");
		int textColor = unchecked ((int)0xde000000);

		public TextView (Context context) : base (context) {
		}

		public TextView (Context context, IAttributeSet attrs) : base (context, attrs) {
			ApplyTextAttributes (attrs);
		}

		public TextView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			ApplyTextAttributes (attrs);
		}

		protected TextView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}

		void ApplyTextAttributes (IAttributeSet attrs) {
			var xattrs = attrs as XmlAttributeSet;
			if (xattrs == null)
				return;
			var value = xattrs.GetText ("text");
			if (value != null)
				text = new Java.Lang.String (value);
			Hint = xattrs.GetText ("hint");
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public string Text {
			get { return text.ToString (); }
			set { SetText (new Java.Lang.String (value), BufferType.Normal); }
		}

		public void SetText (int resid) {
			SetText (new Java.Lang.String (Context.Resources.GetString (resid)), BufferType.Normal);
		}

		public void SetText (string text, BufferType type) {
			SetText (new Java.Lang.String (text), type);
		}

		/// <summary>
		/// The BufferType is ignored here, while Android uses it to decide whether the stored text
		/// is spannable or editable.
		/// </summary>
		public void SetText (Java.Lang.ICharSequence text, BufferType type) {
			string before = this.text.ToString ();
			var newText = text ?? new Java.Lang.String ("");
			string after = newText.ToString ();
			var handler = BeforeTextChanged;
			if (handler != null)
				handler (this, new TextChangedEventArgs (before, 0, before.Length, after.Length));
			this.text = newText;
			handler = TextChanged;
			if (handler != null)
				handler (this, new TextChangedEventArgs (after, 0, before.Length, after.Length));
			var afterHandler = AfterTextChanged;
			if (afterHandler != null)
				afterHandler (this, new AfterTextChangedEventArgs (after));
		}

		public string Hint { get; set; }

		public IMovementMethod MovementMethod { get; set; }

		public int CurrentTextColor {
			get { return textColor; }
		}

		public void SetTextColor (Color color) {
			textColor = color;
		}

		public float TextSize { get; private set; }

		/// <summary>
		/// The unit is ignored here, while Android converts the size to pixels, the unit TextSize
		/// returns.
		/// </summary>
		public void SetTextSize (ComplexUnitType unit, float size) {
			TextSize = size;
		}

		public Typeface Typeface { get; private set; }

		/// <summary>
		/// The style is ignored here, while Android applies it, faking bold or italic when the
		/// typeface lacks them.
		/// </summary>
		public void SetTypeface (Typeface tf, TypefaceStyle style) {
			Typeface = tf;
		}

		internal override string DumpText () {
			string value = text.ToString ();
			if (value.Length == 0 && !string.IsNullOrEmpty (Hint))
				return "[" + Hint + "]";
			return Quote (value);
		}
	}

	public partial class EditText : TextView {
		public EditText (Context context) : base (context) {
		}

		public EditText (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public EditText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected EditText (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}

	public partial class Button : TextView {
		public Button (Context context) : base (context) {
		}

		public Button (Context context, IAttributeSet attrs) : base (context, attrs) {
		}

		public Button (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
		}

		protected Button (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {
		}
	}
}
