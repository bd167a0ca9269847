// Stand-in for the PagerSlidingTabStrip component's generated Resource ids: set by the app's Resource.UpdateIdValues().
namespace PagerSlidingTabStrip {
	/// <summary>
	/// Fields here have no initializers, so ids read 0 and the Styleable array null unless assigned
	/// later; Xamarin's generated Resource class gives each field the library's own value.
	/// </summary>
	public class Resource {
		public class Attribute {
			static Attribute () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int dividerColor;
			public static int dividerPadding;
			public static int indicatorColor;
			public static int indicatorHeight;
			public static int scrollOffset;
			public static int shouldExpand;
			public static int tabBackground;
			public static int tabPaddingLeftRight;
			public static int textAllCaps;
			public static int underlineColor;
			public static int underlineHeight;
		}

		public class Color {
			static Color () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int background_tab_pressed;
		}

		public class Drawable {
			static Drawable () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int pagerslidingtabstrip_background_tab;
		}

		public class Layout {
			static Layout () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int pagerslidingtabstrip_texttab;
		}

		public class String {
			static String () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int ApplicationName;
			public static int Hello;
		}

		public class Styleable {
			static Styleable () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			public static int[] PagerSlidingTabStrip;
			public static int PagerSlidingTabStrip_dividerColor;
			public static int PagerSlidingTabStrip_dividerPadding;
			public static int PagerSlidingTabStrip_indicatorColor;
			public static int PagerSlidingTabStrip_indicatorHeight;
			public static int PagerSlidingTabStrip_scrollOffset;
			public static int PagerSlidingTabStrip_shouldExpand;
			public static int PagerSlidingTabStrip_tabBackground;
			public static int PagerSlidingTabStrip_tabPaddingLeftRight;
			public static int PagerSlidingTabStrip_textAllCaps;
			public static int PagerSlidingTabStrip_underlineColor;
			public static int PagerSlidingTabStrip_underlineHeight;
		}
	}
}
