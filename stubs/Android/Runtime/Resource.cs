// Stand-in for Android.Resource (android.R): the framework's own resource ids.
namespace Android {
	public sealed partial class Resource {
		public sealed partial class Id {
			public const int Button1 = 0x01020019;
			public const int Button2 = 0x0102001a;
			public const int Button3 = 0x0102001b;
			public const int Edit = 0x01020003;
			public const int Empty = 0x01020004;
			public const int Home = 0x0102002c;
			public const int List = 0x0102000a;
			public const int Text1 = 0x01020014;
		}

		public sealed partial class Integer {
			public const int ConfigShortAnimTime = 0x010e0000;
		}

		public sealed partial class Layout {
			public const int SimpleListItem1 = 0x01090003;
			public const int SimpleSpinnerDropDownItem = 0x01090009;
			public const int SimpleSpinnerItem = 0x01090008;
		}

		public sealed partial class String {
			public const int Cancel = 0x01040000;
			public const int No = 0x01040009;
			public const int Ok = 0x0104000a;
			public const int Yes = 0x01040013;
		}
	}
}
