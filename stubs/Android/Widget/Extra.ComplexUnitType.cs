// Stand-in for Android's android.util.TypedValue COMPLEX_UNIT_* values (Xamarin's ComplexUnitType): units of a dimension.
namespace Android.Util {
	public enum ComplexUnitType {
		Px = 0,
		Dip = 1,
		Sp = 2
	}
}
