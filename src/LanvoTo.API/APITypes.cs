/*
 * Converts data-contract objects to and from XML text, and deep-copies them by serializing and
 * reading back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace LanvoTo.API {
	public static class APITypes {
		/// <summary>
		/// This namespace is written into every serialized object, including answers the client
		/// keeps in its repository; changing it stops earlier XML from matching the types.
		/// </summary>
		public const string Namespace = "http://schemas.lanvoto.com/api/2014";

		public static string ToString(object obj, bool xmlDeclaration = true) {
			return ToString(obj, null, xmlDeclaration);
		}

		public static string ToString(object obj, XmlWriterSettings settings, bool xmlDeclaration = true) {
			if (obj == null)
				return null;
			// The caller's settings are cloned, so setting OmitXmlDeclaration does not change
			// them.
			settings = settings != null ? settings.Clone() : new XmlWriterSettings();
			settings.OmitXmlDeclaration = !xmlDeclaration;
			// The runtime type is used, so a derived object serializes with its own members.
			var serializer = new DataContractSerializer(obj.GetType());
			var sb = new StringBuilder();
			using (var writer = XmlWriter.Create(new StringWriter(sb), settings)) {
				serializer.WriteObject(writer, obj);
			}
			return sb.ToString();
		}

		public static T FromString<T>(string xml, bool verifyObjectName = true) {
			return (T)FromString(typeof(T), xml, verifyObjectName);
		}

		public static object FromString(Type type, string xml, bool verifyObjectName = true) {
			// Null or empty XML gives null rather than a read error.
			if (string.IsNullOrEmpty(xml))
				return null;
			var serializer = new DataContractSerializer(type);
			using (var reader = XmlReader.Create(new StringReader(xml))) {
				return serializer.ReadObject(reader, verifyObjectName);
			}
		}

		public static T CloneAPIObject<T>(this T obj) {
			if (obj == null)
				return default(T);
			var serializer = new DataContractSerializer(obj.GetType());
			using (var stream = new MemoryStream()) {
				serializer.WriteObject(stream, obj);
				// Writing leaves the stream at its end, so it must be rewound before reading.
				stream.Position = 0;
				return (T)serializer.ReadObject(stream);
			}
		}
	}
}
