/*
 * Stores two kinds of records in a local SQLite file: a history of checked web service versions,
 * and a key-to-string object cache whose rows point to one of those versions by ID. Each public
 * call first waits for a table creation that runs once and starts lazily. It then opens a fresh
 * async connection and passes it to a protected virtual method that runs the actual query, insert
 * or update. Cache writes look up the key first, then insert or update.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using LanvoTo.API;
using LanvoTo.API.Data;
using System.IO;

namespace com.lanvoto.app
{
	public class SQLiteAPIRepository : IAPIRepository
	{
		/// <summary>
		/// Key has a unique index, so each key maps to at most one row, and SQLite rejects a second
		/// insert with the same key.
		/// </summary>
		[Table("ObjectCache")]
		public class ObjectCache : IObjectCache
		{
			public ObjectCache ()
			{
			}

			[PrimaryKey, Unique, AutoIncrement]
			public int ID { get; set; }

			[Indexed(Unique=true)]
			public string Key { get; set; }
			/// <summary>
			/// Holds the ID of a CheckedWebServiceVersion row; no foreign key is declared, so only
			/// callers keep this link consistent.
			/// </summary>
			public int CheckedWebServiceVersionID { get; set; }
			public string Data { get; set; }
		}
		
		[Table("CheckedWebServiceVersion")]
		public class CheckedWebServiceVersion : ICheckedWebServiceVersion
		{
			public CheckedWebServiceVersion ()
			{
			}
			
			[PrimaryKey, Unique, AutoIncrement]
			public int ID { get; set; }
			
			/// <summary>
			/// Holds DateTime.UtcNow ticks and is indexed because the latest version is found by
			/// sorting on this column.
			/// </summary>
			[Indexed]
			public long DateTicks { get; set; }
			public string CodeVersion { get; set; }
			public string CodeTimestamp { get; set; }
			public string ConfigTimestamp { get; set; }
		}

		public const string DEFAULT_DBNAME = "db.sqlite";
		public string DBName { get; private set; }

		public SQLiteAPIRepository (string dbName = DEFAULT_DBNAME)
		{
			DBName = dbName;
			// Lazy puts off creating the file and tables until the first GetConnection call, and
			// all later calls share the same task.
			InitialiseDBTask = new Lazy<Task> (() => InitialiseDB ());
		}
		
		/// <summary>
		/// By default this is DBName in the user's documents folder, for example db.sqlite there.
		/// </summary>
		public virtual string DBPath {
			get {

				var docPath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyDocuments);
				return Path.Combine (docPath, DBName);
			}
		}

		Lazy<Task> InitialiseDBTask;

		Task InitialiseDB ()
		{
			var connection = new SQLiteAsyncConnection (DBPath);
			return InitialiseDB (connection);
		}

		protected virtual Task InitialiseDB (SQLiteAsyncConnection connection)
		{
			// Create the tables we need
			return connection.CreateTablesAsync<ObjectCache, CheckedWebServiceVersion> ();
		}

		// Pattern to abstract the connection to the DB as
		// all connections to the Sqlite DB must wait for the DB to be created.
		protected Task<SQLiteAsyncConnection> GetConnection ()
		{
			// A failed initialisation rethrows its AggregateException, and a cancelled one throws
			// InvalidOperationException. Because Lazy keeps the failed task, every later call
			// fails the same way.
			return InitialiseDBTask.Value
				.ContinueWith<SQLiteAsyncConnection> ((t) => {
				// Create a new connection that can then do things safely.
				// We need a new one each time to allow for parallel connections in case they're long running
				// SQLite will transactionize each parallel set of instructions, thus ensuring thread-safety
				if (t.Status == TaskStatus.RanToCompletion)
					return new SQLiteAsyncConnection (DBPath);
				else if (t.Exception != null)
					throw t.Exception;
				else
					throw new InvalidOperationException ("The database initialisation task didn't complete successfully, but didn't throw an exception either.");
			});
		}

		public async Task<ICheckedWebServiceVersion> GetLatestCheckedWebServiceVersion ()
		{
			return await GetLatestCheckedWebServiceVersion (await GetConnection ());
		}

		public async Task<ICheckedWebServiceVersion> AddCheckedWebServiceVersion (WebServiceVersion version)
		{
			return await Insert (await GetConnection (), new CheckedWebServiceVersion {
				DateTicks = DateTime.UtcNow.Ticks,
				CodeVersion = version.CodeVersion,
				CodeTimestamp = version.CodeTimestamp,
				ConfigTimestamp = version.ConfigTimestamp
			});
		}

		public async Task<IObjectCache> GetObjectCache (string key)
		{
			return await GetObjectCache (await GetConnection (), key);
		}

		public async Task SetObjectCache (string key, int checkedWebServiceVersionID, string data)
		{
			var connection = await GetConnection ();
			// Reuses this connection so the lookup and the write below go to the same file without
			// another initialisation wait.
			var obj = (ObjectCache)await GetObjectCache (connection, key);
			if (obj == null) {
				await Insert (connection, new ObjectCache { Key = key, CheckedWebServiceVersionID = checkedWebServiceVersionID, Data = data });
				return;
			}
			obj.CheckedWebServiceVersionID = checkedWebServiceVersionID;
			obj.Data = data;
			await Update (connection, obj);
		}

		protected virtual Task<ICheckedWebServiceVersion> GetLatestCheckedWebServiceVersion (SQLiteAsyncConnection connection)
		{
			// Sorts newest DateTicks first and keeps one row; an empty table gives an empty list,
			// which becomes null below.
			var query = connection.QueryAsync<CheckedWebServiceVersion> ("SELECT * FROM CheckedWebServiceVersion ORDER BY DateTicks DESC LIMIT 1");
			return query.ContinueWith<ICheckedWebServiceVersion> ((t) => {
				if (t.Result != null && t.Result.Count > 0)
					return t.Result [0];
				else
					return null;
			});
		}
		
		protected virtual Task<ICheckedWebServiceVersion> Insert (SQLiteAsyncConnection connection, CheckedWebServiceVersion version)
		{
			// Hands back the same object that was passed in once the insert completes, without
			// reading it back.
			return connection.InsertAsync (version).ContinueWith<ICheckedWebServiceVersion > ((t) => version);
		}
		
		protected virtual Task<IObjectCache> GetObjectCache (SQLiteAsyncConnection connection, string key)
		{
			// FindAsync gives null when no row matches, and SetObjectCache relies on that to
			// choose insert over update.
			return connection.FindAsync<ObjectCache> ((o) => o.Key == key ).ContinueWith<IObjectCache> ((t) => {
				return t.Result;
			});
		}
		
		protected virtual Task Update (SQLiteAsyncConnection connection, ObjectCache obj)
		{
			return connection.UpdateAsync (obj);
		}
		
		protected virtual Task<IObjectCache> Insert (SQLiteAsyncConnection connection, ObjectCache obj)
		{
			return connection.InsertAsync (obj).ContinueWith<IObjectCache > ((t) => obj);
		}
	}
}
