// Stand-in for Android.Views.SoftInput: the soft keyboard modes an [Activity] may declare (no keyboard here).
using System;

namespace Android.Views {
	[Flags]
	public enum SoftInput {
		StateUnspecified = 0,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		AdjustResize = 0x10,
		AdjustPan = 0x20
	}
}
