// Stand-in for Android's android.util.AttributeSet: the attributes of one element of an inflated layout.
namespace Android.Util {
	public partial interface IAttributeSet {
		int AttributeCount { get; }
		string GetAttributeName (int index);
		string GetAttributeValue (int index);
		string GetAttributeValue (string namespaceURI, string name);
		int GetAttributeResourceValue (string namespaceURI, string attribute, int defaultValue);
		bool GetAttributeBooleanValue (string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue (string namespaceURI, string attribute, int defaultValue);
		float GetAttributeFloatValue (string namespaceURI, string attribute, float defaultValue);
	}
}
