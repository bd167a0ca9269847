// Stand-in for Android's android.view.LayoutInflater: builds view trees from the app's layout XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views {
	public partial class LayoutInflater : Java.Lang.Object {
		public interface IFactory {
			View OnCreateView (string name, Context context, IAttributeSet attrs);
		}

		static readonly Dictionary<string, XElement> cache = new Dictionary<string, XElement> ();
		/// <summary>
		/// Class names match here whatever their case, unlike Android's inflater, which needs the
		/// exact name.
		/// </summary>
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type> (StringComparer.OrdinalIgnoreCase);

		readonly Context context;

		LayoutInflater (Context context) {
			this.context = context;
		}

		public Context Context {
			get { return context; }
		}

		public static LayoutInflater From (Context context) {
			return new LayoutInflater (context);
		}

		public View Inflate (int resource, ViewGroup root) {
			return Inflate (resource, root, root != null);
		}

		public View Inflate (int resource, ViewGroup root, bool attachToRoot) {
			string name = ResourceTable.GetName (resource);
			if (name == null || !name.StartsWith ("layout/"))
				throw new InvalidOperationException ("Resource ID #0x" + resource.ToString ("x") + " is not a layout");
			name = name.Substring (7);
			if (name.StartsWith ("android:"))
				return InflateFramework (name.Substring (8), root, attachToRoot);
			return Inflate (Load (name), root, attachToRoot);
		}

		static XElement Load (string name) {
			lock (cache) {
				XElement element;
				if (!cache.TryGetValue (name, out element)) {
					string path = Path.Combine (ResourceTable.ResourcesDirectory, "layout", name + ".xml");
					if (!File.Exists (path))
						throw new InvalidOperationException ("Layout file not found: " + path);
					element = XDocument.Load (path).Root;
					cache [name] = element;
				}
				return element;
			}
		}

		View Inflate (XElement element, ViewGroup root, bool attachToRoot) {
			if (element.Name.LocalName == "merge") {
				if (root == null || !attachToRoot)
					throw new InvalidOperationException ("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				InflateChildren (element, root);
				return root;
			}
			var view = CreateView (element, root);
			if (view is ViewGroup)
				InflateChildren (element, (ViewGroup)view);
			view.FinishInflate ();
			if (root != null && attachToRoot) {
				root.AddView (view);
				return root;
			}
			return view;
		}

		void InflateChildren (XElement parent, ViewGroup group) {
			foreach (var element in parent.Elements ()) {
				string tag = element.Name.LocalName;
				// The tag is skipped here; Android makes the parent view request focus.
				if (tag == "requestFocus")
					continue;
				if (tag == "include") {
					var layout = (string)element.Attribute ("layout");
					var included = Load (layout.Substring (layout.IndexOf ('/') + 1));
					int before = group.ChildCount;
					Inflate (included, group, true);
					// Only the include's id and visibility are copied onto the included root here;
					// Android also applies the include's layout_* attributes.
					if (included.Name.LocalName != "merge" && group.ChildCount > before) {
						var view = group.GetChildAt (group.ChildCount - 1);
						var attrs = new XmlAttributeSet (element, context);
						var id = attrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "id");
						if (id != null)
							view.Id = XmlAttributeSet.ParseId (id);
						var visibility = attrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "visibility");
						if (visibility != null)
							view.Visibility = XmlAttributeSet.ParseVisibility (visibility);
					}
					continue;
				}
				Inflate (element, group, true);
			}
		}

		View CreateView (XElement element, ViewGroup parent) {
			var attrs = new XmlAttributeSet (element, context);
			string name = element.Name.LocalName;
			if (name == "view")
				name = attrs.GetAttributeValue (null, "class");
			var factory = context as IFactory;
			if (factory != null) {
				var created = factory.OnCreateView (name, context, attrs);
				if (created != null) {
					ApplyLayoutParams (created, attrs);
					return created;
				}
			}
			var type = FindViewType (name);
			if (type == null)
				throw new InvalidOperationException ("Binary XML file: Error inflating class " + name);
			var ctor = type.GetConstructor (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new [] { typeof (Context), typeof (IAttributeSet) }, null);
			if (ctor == null)
				throw new InvalidOperationException ("Binary XML file: class " + name + " has no (Context, IAttributeSet) constructor");
			View view;
			try {
				view = (View)ctor.Invoke (new object [] { context, attrs });
			} catch (TargetInvocationException e) {
				throw new InvalidOperationException ("Binary XML file: Error inflating class " + name, e.InnerException);
			}
			ApplyLayoutParams (view, attrs);
			return view;
		}

		static void ApplyLayoutParams (View view, XmlAttributeSet attrs) {
			if (view.LayoutParameters != null)
				return;
			// This always makes plain ViewGroup.LayoutParams, and a size such as "16dp" is read as
			// its leading digits, 16. Android asks the parent for its own LayoutParams type and
			// converts the units to pixels.
			view.LayoutParameters = new ViewGroup.LayoutParams (
				XmlAttributeSet.ParseSize (attrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "layout_width")),
				XmlAttributeSet.ParseSize (attrs.GetAttributeValue (XmlAttributeSet.AndroidNamespace, "layout_height")));
		}

		static Type FindViewType (string name) {
			lock (types) {
				Type type;
				if (types.TryGetValue (name, out type))
					return type;
				if (name.IndexOf ('.') < 0) {
					var own = typeof (View).Assembly;
					foreach (var ns in new [] { "Android.Widget.", "Android.Views.", "Android.Webkit." }) {
						type = own.GetType (ns + name);
						if (type != null)
							break;
					}
				} else {
					foreach (var asm in AppDomain.CurrentDomain.GetAssemblies ()) {
						if (asm.IsDynamic)
							continue;
						Type[] all;
						try {
							all = asm.GetTypes ();
						} catch (ReflectionTypeLoadException e) {
							all = e.Types.Where (t => t != null).ToArray ();
						}
						type = all.FirstOrDefault (t => typeof (View).IsAssignableFrom (t) && string.Equals (t.FullName, name, StringComparison.OrdinalIgnoreCase));
						if (type != null)
							break;
					}
				}
				if (type != null)
					types [name] = type;
				return type;
			}
		}

		// The framework's own layouts (android.R.layout.*) that the app uses.
		View InflateFramework (string name, ViewGroup root, bool attachToRoot) {
			View view;
			switch (name) {
			case "simple_spinner_item":
			case "simple_spinner_dropdown_item":
			case "simple_spinner_drop_down_item":
			case "simple_list_item_1":
				view = new TextView (context) { Id = Android.Resource.Id.Text1 };
				break;
			default:
				// Any other framework layout throws here, while Android provides them all.
				throw new InvalidOperationException ("Framework layout not available: " + name);
			}
			if (root != null && attachToRoot) {
				root.AddView (view);
				return root;
			}
			return view;
		}
	}

	// The attributes of one layout XML element.
	internal class XmlAttributeSet : IAttributeSet {
		public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		readonly List<XAttribute> attributes;
		public readonly Context Context;

		public XmlAttributeSet (XElement element, Context context) {
			attributes = element.Attributes ().Where (a => !a.IsNamespaceDeclaration).ToList ();
			Context = context;
		}

		// A null namespace matches the name in any namespace.
		public string GetAttributeValue (string namespaceURI, string name) {
			foreach (var a in attributes) {
				if (a.Name.LocalName == name && (namespaceURI == null || a.Name.NamespaceName == namespaceURI))
					return a.Value;
			}
			return null;
		}

		public int GetAttributeResourceValue (string namespaceURI, string attribute, int defaultValue) {
			int id = ResourceTable.ParseReference (GetAttributeValue (namespaceURI, attribute));
			return id != 0 ? id : defaultValue;
		}

		public bool GetAttributeBooleanValue (string namespaceURI, string attribute, bool defaultValue) {
			string value = GetAttributeValue (namespaceURI, attribute);
			if (value == null)
				return defaultValue;
			if (value.StartsWith ("@")) {
				int id = ResourceTable.ParseReference (value);
				return id != 0 ? Context.Resources.GetBoolean (id) : defaultValue;
			}
			return string.Equals (value, "true", StringComparison.OrdinalIgnoreCase);
		}

		public string GetText (string name) {
			string value = GetAttributeValue (AndroidNamespace, name);
			return value == null ? null : ResourceTable.ResolveText (Context, value);
		}

		public static int ParseId (string value) {
			if (!value.StartsWith ("@"))
				return -1;
			int id = ResourceTable.ParseReference (value);
			return id != 0 ? id : -1;
		}

		public static ViewStates ParseVisibility (string value) {
			return value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
		}

		public static int ParseSize (string value) {
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			if (value == null || value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			int size;
			string digits = new string (value.TakeWhile (c => char.IsDigit (c)).ToArray ());
			return int.TryParse (digits, out size) ? size : ViewGroup.LayoutParams.WrapContent;
		}
	}
}
