/*
 * Null-tolerant sequence helpers: NotNullAndAny is false for null or empty input, and EmptyIfNull
 * turns null into an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.lanvoto.app
{
	public static class EnumerableExtensions
	{
		public static bool NotNullAndAny<T>(this IEnumerable<T> source)
		{
			return source != null && source.Any();
		}

		public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}
	}
}
