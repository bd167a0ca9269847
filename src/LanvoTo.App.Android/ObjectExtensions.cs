/*
 * Extension helpers for passing .NET objects through Java-typed slots, for argument checks and for
 * API XML conversion. ToJavaObject wraps a value in a JavaHolder, and ToNetObject unwraps only
 * such holders, so the two work as a pair. Null maps to null, or to the type's default, in both
 * directions.
 */
using LanvoTo.API;
using System;
using Android.Runtime;

namespace com.lanvoto.app
{
    public static class ObjectExtension
    {
        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
                return default(TObject);
            // Any other Java object is refused, since only a JavaHolder carries a .NET instance.
            if (!(value is JavaHolder))
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
            // The cast throws InvalidCastException if the held instance is not a TObject.
            return (TObject)((JavaHolder)value).Instance;
        }

        public static Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            if (value == null)
                return null;
            return new JavaHolder(value);
        }

        public static void ThrowIfNull<TObject>(this TObject value, string paramName, string message = null)
        {
            if (value == null)
                throw message == null ? new ArgumentNullException(paramName) : new ArgumentNullException(paramName, message);
        }

        public static void ThrowIf<TObject>(this TObject value, Func<TObject, bool> predicate, string paramName, string message = null)
        {
            // Throws when the predicate returns true, with a default message if none is given.
            if (predicate(value))
                throw new ArgumentException(message ?? "argument is not valid", paramName);
        }

        /// <summary>
        /// Reads an API object from its XML string (see APITypes)
        /// </summary>
        public static TObject FromString<TObject>(this string value, bool verifyObjectName = true)
        {
            return APITypes.FromString<TObject>(value, verifyObjectName);
        }

        /// <summary>
        /// Writes an API object as its XML string (see APITypes)
        /// </summary>
        public static string ToString<TObject>(this TObject value, bool xmlDeclaration) where TObject : class
        {
            return APITypes.ToString(value, xmlDeclaration);
        }
    }
    /// <summary>
    /// Keeps a .NET object reference inside a Java.Lang.Object so it can be stored where Android
    /// expects a Java object, such as a view Tag.
    /// </summary>
    internal class JavaHolder : Java.Lang.Object
    {
        public readonly object Instance;
        public JavaHolder(object instance)
        {
            Instance = instance;
        }
    }
}
