using System;
using System.Linq.Expressions;
using System.Reflection;


#if !USE_NEW_REFLECTION_API
using System.Reflection;
using IntrospectionExtensions = SQLite.Extra.IntrospectionExtensions;
using TypeInfo = SQLite.Extra.TypeInfo;
#else
using System.Reflection;
#endif


namespace SQLite
{
	public class SQLiteException : Exception
	{
		public SQLite3.Result Result { get; private set; }

		protected SQLiteException (SQLite3.Result r,string message) : base(message)
		{
			Result = r;
		}

		public static SQLiteException New (SQLite3.Result r, string message)
		{
			return new SQLiteException (r, message);
		}
	}
}
