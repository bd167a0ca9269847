// Stand-in for Android's android.util.AttributeSet: the attributes of one element of an inflated layout.
namespace Android.Util {
	public partial interface IAttributeSet {
		string GetAttributeValue (string namespaceURI, string name);
		int GetAttributeResourceValue (string namespaceURI, string attribute, int defaultValue);
		bool GetAttributeBooleanValue (string namespaceURI, string attribute, bool defaultValue);
	}
}
